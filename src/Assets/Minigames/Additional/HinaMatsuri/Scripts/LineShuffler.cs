using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Assets.Minigames.Additional.HinaMatsuri.Scripts
{
    /// <summary>
    /// This class is responsible for creation of random sequences of containers in given game object.
    /// </summary>
    public class LineShuffler : MonoBehaviour
    {
        private static readonly System.Random RandomGenerator = new System.Random();

        /// <summary>
        /// Contains containers with portraits.
        /// </summary>
        private List<PortraitsContainer> _portraitContainers = new List<PortraitsContainer>();

        /// <summary>
        /// Swapping time in seconds.
        /// </summary>
        public float SwapTime = 0.3f;

        protected void Awake()
        {
	        // The list is filled once in Awake. Only containers that exist under this object at
	        // that time take part in shuffling.
	        GetComponentsInChildren(_portraitContainers);
        }

        /// <summary>
        /// Starts the shuffling process.
        /// </summary>
        /// <param name="swapsCount">How many times portraits will be shuffled.</param>
        /// <param name="delay">A delay before shuffling will start. Works like WaitForSecond function.</param>
        public void Shuffle(int swapsCount, float delay)
        {
            // A swap needs two distinct containers; with one or none, the shuffle is skipped and a
            // warning is logged.
            if (_portraitContainers == null || _portraitContainers.Count <= 1)
            {
                Debug.LogWarning(string.Format("Line shuffler in game object {0}, has too few children to perform shuffle action. Aborting", gameObject.name));
                return;
            }

            StartCoroutine(ShuffleCoroutine(swapsCount, delay));
        }

        #region Coroutines
        private IEnumerator ShuffleCoroutine(int swapsCount, float delay)
        {
            // Wait before starting shuffling.
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            var queue = new Queue<PortraitsContainer>();
            int currentSwapIndex = 0;

            // Start shuffling. Loop while there is at least two portrait to be swapped and current iteration doesn't reached max swaps value.
            while (currentSwapIndex < swapsCount && _portraitContainers.Count > 1)
            {
                currentSwapIndex++;

                // The first pick is removed before the second is drawn, so the two picks are
                // always different containers.
                PortraitsContainer firstObj = _portraitContainers[RandomGenerator.Next(_portraitContainers.Count)];
                _portraitContainers.Remove(firstObj);
                queue.Enqueue(firstObj);

                PortraitsContainer secondObj = _portraitContainers[RandomGenerator.Next(_portraitContainers.Count)];
                _portraitContainers.Remove(secondObj);
                queue.Enqueue(secondObj);

                // Start swapping two random portraits.
                firstObj.transform.DOMoveX(secondObj.transform.position.x, SwapTime);
                // Both tweens read the start positions before either one moves, so the two x
                // positions are exchanged.
                secondObj.transform.DOMoveX(firstObj.transform.position.x, SwapTime);

                // Wait for swapping to finish.
                yield return new WaitForSeconds(SwapTime);

                // Add back swapped portraits.
                while (queue.Count > 1)
                {
                    // This loop leaves one container in the queue after each swap. That container
                    // stays out of the draw for the next swap and is restored by the final loop.
                    _portraitContainers.Add(queue.Dequeue());
                }
            }

            // If there is any portrait left in queue -> add it back to collection of portraits.
            while (queue.Count > 0)
            {
                _portraitContainers.Add(queue.Dequeue());
            }
        }
        #endregion
    }
}
