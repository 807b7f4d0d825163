// Stand-in for Unity's UnityEngine.MeshRenderer: a Renderer with its state (enabled, sorting,
// material). The stand-in knows no mesh: its bounds are a point at the object's position, or the
// box of a TextMesh's text beside it (its lines at 0.1 unit a font pixel, characters half as wide
// as high, centred on the object), which is near what Unity's default font gives.
using System.Linq;

namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            var text = owner != null ? owner.GetComponent<TextMesh>() : null;
            if (text == null || string.IsNullOrEmpty(text.text)) return base.LocalBounds();
            var lines = text.text.Split('\n');
            float em = 0.1f * (text.fontSize > 0 ? text.fontSize : 13);
            return new Bounds(Vector3.zero, new Vector3(0.5f * em * lines.Max(l => l.Length), em * lines.Length, 0));
        }
    }
}
