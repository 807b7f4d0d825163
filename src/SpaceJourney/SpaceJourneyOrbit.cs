using UnityEngine;

namespace SpaceJourney {
    /// <summary>
    /// A planet and its orbit: the astronaut caught in the orbit's trigger circles the planet at the
    /// distance where it was caught until a tap ejects it along its path. Planets are numbered on
    /// from 0, the one the first thrust aims at.
    /// </summary>
    public class SpaceJourneyOrbit : MonoBehaviour {

        public int planetIndex;
        /// <summary>Degrees a second that the astronaut goes round.</summary>
        public float orbitSpeed = 180f;
        /// <summary>An eject within this many seconds of the catch is quick.</summary>
        public float quickEjectTime = 1f;

        private Rigidbody2D astronaut;
        private float radius;
        private float angle;
        private float direction;
        private float caughtAt;

        public bool QuickEject {
            get { return Time.time - caughtAt <= quickEjectTime; }
        }

        void Start() {
            if (planetIndex == 0) {
                foreach (SpaceJourneyPlayer player in FindObjectsOfType<SpaceJourneyPlayer>())
                    player.firstPlanetPosition = transform.position;
            }
        }

        /// <summary>
        /// The astronaut goes round the way it flew in, from where it was caught.
        /// </summary>
        public void AttractAstronaut(GameObject astronaut) {
            this.astronaut = astronaut.GetComponent<Rigidbody2D>();
            Vector2 offset = astronaut.transform.position - transform.position;
            Vector2 velocity = this.astronaut.velocity;
            radius = offset.magnitude;
            angle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
            direction = offset.x * velocity.y - offset.y * velocity.x >= 0 ? 1f : -1f;
            caughtAt = Time.time;
            this.astronaut.velocity = Vector2.zero;
            this.astronaut.isKinematic = true;
        }

        void Update() {
            if (astronaut == null || !IslandsManager.Instance.currentGameObject.isRunning)
                return;
            angle += direction * orbitSpeed * Time.deltaTime;
            float rad = angle * Mathf.Deg2Rad;
            astronaut.transform.position = transform.position + new Vector3(Mathf.Cos(rad), Mathf.Sin(rad)) * radius;
            astronaut.transform.rotation = Quaternion.Euler(0, 0, angle + direction * 90f);
        }

        /// <summary>
        /// Lets the astronaut go on along its path around the planet at that speed.
        /// </summary>
        public void EjectAstronaut(float speed) {
            float rad = angle * Mathf.Deg2Rad;
            astronaut.isKinematic = false;
            astronaut.velocity = new Vector2(-Mathf.Sin(rad), Mathf.Cos(rad)) * direction * speed;
            astronaut = null;
        }
    }
}
