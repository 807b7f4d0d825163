/*
 * Destroys children of this object that have fallen below PositionLimit, starting in Awake and
 * repeating every CleanInterval seconds. Anything at or under IndestructibleObjects is left alone.
 * CleanAll removes the same set at once regardless of height.
 */
using System.Collections;
using System.Collections.Generic;
using SRF;
using UnityEngine;

namespace Assets.Minigames.Dinosaurs.TowerBuilder2.Scripts
{
    public class Cleaner : MonoBehaviour
    {
        public Transform IndestructibleObjects;
        public Transform PositionLimit;
        public float CleanInterval = 5f;

        protected void Awake()
        {
            // The first pass runs at once, before the first wait.
            StartCoroutine(Clean());
        }

        private IEnumerator Clean()
        {
            while (true)
            {
                foreach (var child in GetDestroyableObjects())
                {
                    // Only height is checked, so a child exactly at the limit stays.
                    if (child.transform.position.y < PositionLimit.position.y)
                    {
                        // Destroy takes effect at the end of the frame.
                        Destroy(child.gameObject);
                    }
                }
                yield return new WaitForSeconds(CleanInterval);
            }
        }

        /// <summary>
        /// Returns a list of child objects that do not have a parent equal to the <see cref="IndestructibleObjects"/> object
        /// </summary>
        private List<Transform> GetDestroyableObjects()
        {
            var children = transform.GetChildren();
            var allowedToBeDestroyed = new List<Transform>();
            foreach (var child in children)
            {
                var destroy = true;
                // With no IndestructibleObjects set, every child is destroyable.
                if (IndestructibleObjects != null)
                {
                    // The walk starts at the child itself, so IndestructibleObjects and anything
                    // below it are kept. If it is an ancestor of this object, nothing is ever
                    // destroyed.
                    for (var currentParent = child; currentParent != null; currentParent = currentParent.parent)
                    {
                        if (currentParent == IndestructibleObjects)
                        {
                            destroy = false;
                            break;
                        }
                    }

                }
                if (destroy)
                    allowedToBeDestroyed.Add(child);
            }
            return allowedToBeDestroyed;
        }

        public void CleanAll()
        {
            // Ignores PositionLimit and destroys everything that is not protected.
            foreach (var child in GetDestroyableObjects())
            {
                Destroy(child.gameObject);
            }

        }
    }
}
