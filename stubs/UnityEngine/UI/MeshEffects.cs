// Stand-in for Unity's UI mesh effects (UIVertex, VertexHelper, BaseMeshEffect, Shadow): they work on a vertex list that a test fills; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.UI
{
    /// <summary>A graphic's mesh as a triangle list.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> triangles = new List<UIVertex>();

        public void Clear() { triangles.Clear(); }

        /// <summary>Fills the stream with the mesh's triangles, three vertices each.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            stream.AddRange(triangles);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts != null) triangles.AddRange(verts);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        /// <summary>Unity calls this when the graphic's mesh is rebuilt; the stand-in builds no mesh, so a test calls it.</summary>
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);

        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);

        public bool useGraphicAlpha { get; set; } = true;

        /// <summary>Unity's shadow: a copy of the mesh, moved by effectDistance and coloured effectColor, drawn under it.</summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            int count = verts.Count;
            for (int i = 0; i < count; i++)
            {
                var original = verts[i];
                verts.Add(original);
                var shadow = original;
                shadow.position = new Vector3(original.position.x + effectDistance.x, original.position.y + effectDistance.y, original.position.z);
                Color32 c = effectColor;
                if (useGraphicAlpha) c.a = (byte)(c.a * original.color.a / 255);
                shadow.color = c;
                verts[i] = shadow;
            }
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
