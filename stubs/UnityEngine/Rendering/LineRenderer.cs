// Stand-in for Unity's UnityEngine.LineRenderer: holds its points, widths and colours (the old
// Set* calls); its bounds hold its points. It draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        internal readonly List<Vector3> positions = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 1) };
        internal float startWidth = 1, endWidth = 1;
        internal Color startColor = Color.white, endColor = Color.white;

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        public void SetVertexCount(int count)
        {
            if (count < 0) count = 0;
            while (positions.Count > count) positions.RemoveAt(positions.Count - 1);
            while (positions.Count < count) positions.Add(Vector3.zero);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }

        // The points are in world space (Unity's default for a line renderer).
        internal override Bounds WorldBounds()
        {
            if (positions.Count == 0) return new Bounds(transform.position, Vector3.zero);
            var b = new Bounds(positions[0], Vector3.zero);
            foreach (var p in positions) b.Encapsulate(p);
            return b;
        }
    }
}
