// Stand-in for the UnityQuery helper library: a game object's direct children and its parent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityQuery
{
    public static class GameObjects
    {
        /// <summary>The direct children of a game object, in order.</summary>
        public static IEnumerable<GameObject> GetChildren(this GameObject gameObject)
        {
            return gameObject.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
        }

        /// <summary>The game object's parent, or null at the root.</summary>
        public static GameObject GetParent(this GameObject gameObject)
        {
            var parent = gameObject.transform.parent;
            return parent == null ? null : parent.gameObject;
        }
    }
}
