// Stand-in for Unity's UnityEngine.CircleCollider2D: a circle around the offset, its radius scaled by the larger of the x/y scales.
using System;

namespace UnityEngine
{
    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape2D WorldShape()
        {
            var scale = transform.lossyScale;
            return Shape2D.Circle(WorldPoint(Vector2.zero), radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y)));
        }
    }
}
