// Stand-in for Unity's UnityEngine.Canvas, CanvasRenderer and UnityEngine.UI.CanvasScaler: they hold their settings; nothing is drawn or scaled.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>Nothing to update: the stand-in's rects are worked out when they are read.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasRenderer : Component
    {
        /// <summary>The alpha that the rendered graphic is multiplied by; the stand-in renders nothing.</summary>
        public void SetAlpha(float alpha) { }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}
