// Stand-in for Unity's UnityEngine.TrailRenderer: holds its trail time and widths; it records and
// draws no trail.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        /// <summary>Removes the trail's points: the stand-in keeps none.</summary>
        public void Clear() { }
    }
}
