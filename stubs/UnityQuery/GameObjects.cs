// Stand-in for the UnityQuery helper library: a game object's direct children and parent, and
// adding or moving a child.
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

        /// <summary>Makes a copy of the prefab as the last child of the game object.</summary>
        public static GameObject AddChild(this GameObject parent, GameObject prefab)
        {
            var child = Object.Instantiate(prefab, parent.transform, false);
            child.name = prefab.name;
            return child;
        }

        /// <summary>Moves the game object under another one.</summary>
        public static void SetParent(this GameObject child, GameObject parent, bool worldPositionStays)
        {
            child.transform.SetParent(parent == null ? null : parent.transform, worldPositionStays);
        }

        /// <summary>The game object's parent, or null at the root.</summary>
        public static GameObject GetParent(this GameObject gameObject)
        {
            var parent = gameObject.transform.parent;
            return parent == null ? null : parent.gameObject;
        }
    }
}
