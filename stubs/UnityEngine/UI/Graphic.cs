// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: colour, material and rect of a UI element; draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color colorValue = Color.white;

        public virtual Color color { get { return colorValue; } set { colorValue = value; } }

        public virtual Material material { get; set; }

        public RectTransform rectTransform { get { return RectTransform.Of(gameObject); } }
    }

    public abstract class MaskableGraphic : Graphic { }
}
