// Stand-in for the Unity UI Extensions package (namespace UnityEngine.UI.Extensions): only the RectTransform.SetSize extension that the game calls.
namespace UnityEngine.UI.Extensions
{
    public static class RectTransformExtension
    {
        /// <summary>Gives the rect the new size around its pivot: the pivot stays in place and the edges move.</summary>
        public static void SetSize(this RectTransform trans, Vector2 newSize)
        {
            Vector2 oldSize = trans.rect.size;
            trans.sizeDelta = trans.sizeDelta + (newSize - oldSize);
        }
    }
}
