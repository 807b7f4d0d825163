// Stand-in for Unity's UnityEngine.UI.Image: holds its sprite and fill amount; draws nothing.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        float fillAmountValue = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount { get { return fillAmountValue; } set { fillAmountValue = Mathf.Clamp01(value); } }

        /// <summary>Sizes the rect to the sprite's pixels: its bounds times the canvas's 100 reference pixels a unit.</summary>
        public void SetNativeSize()
        {
            if (sprite == null) return;
            var size = sprite.bounds.size;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(size.x * 100f, size.y * 100f);
        }
    }
}
