// Stand-in for Unity's UnityEngine.EdgeCollider2D: an open chain of segments through its points (in its own space, shifted by the offset).
namespace UnityEngine
{
    public sealed class EdgeCollider2D : Collider2D
    {
        Vector2[] chain = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        public Vector2[] points
        {
            get { return (Vector2[])chain.Clone(); }
            set { chain = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int pointCount { get { return chain.Length; } }

        internal override Shape2D WorldShape()
        {
            var world = new Vector2[chain.Length];
            for (int i = 0; i < chain.Length; i++) world[i] = WorldPoint(chain[i]);
            return Shape2D.Chain(world);
        }
    }
}
