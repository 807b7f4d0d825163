// Stand-in for Unity's UnityEngine.BoxCollider2D: a box of the given size around the offset, turned and scaled with its transform.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Shape2D WorldShape()
        {
            float hx = size.x / 2, hy = size.y / 2;
            return Shape2D.Polygon(new[]
            {
                WorldPoint(new Vector2(-hx, -hy)), WorldPoint(new Vector2(hx, -hy)),
                WorldPoint(new Vector2(hx, hy)), WorldPoint(new Vector2(-hx, hy)),
            });
        }
    }
}
