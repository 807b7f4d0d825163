// Stand-in for StompyRobot's SRF library: its Transform extension methods (only GetChildren is called).
using System.Collections.Generic;
using UnityEngine;

namespace SRF
{
    public static class SRFTransformExtensions
    {
        /// <summary>The direct children of a transform, in sibling order.</summary>
        public static IEnumerable<Transform> GetChildren(this Transform t)
        {
            for (var i = 0; i < t.childCount; i++)
                yield return t.GetChild(i);
        }
    }
}
