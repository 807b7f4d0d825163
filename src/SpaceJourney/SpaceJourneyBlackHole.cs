using DG.Tweening;
using UnityEngine;

namespace SpaceJourney {
    /// <summary>
    /// A black hole: whatever flies into its trigger is stopped and drawn into its centre, and is
    /// told so by OnSuckedIn.
    /// </summary>
    public class SpaceJourneyBlackHole : MonoBehaviour {

        public float suckInTime = 1f;

        void OnTriggerEnter2D(Collider2D other) {
            if (!IslandsManager.Instance.currentGameObject.isRunning)
                return;
            Rigidbody2D body = other.GetComponent<Rigidbody2D>();
            if (body != null) {
                body.velocity = Vector2.zero;
                body.isKinematic = true;
            }
            other.transform.DOMove(transform.position, suckInTime);
            other.SendMessage("OnSuckedIn", SendMessageOptions.DontRequireReceiver);
        }
    }
}
