using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(CircleCollider2D))]
[DisallowMultipleComponent]
public abstract class FruitSnakePickup : MonoBehaviour {
        protected SpriteRenderer renderer;
        protected Bounds gameArea;
        public LayerMask collisionMask;

        private static int max_tries = 10;

        public virtual void Awake() {
            renderer = GetComponent<SpriteRenderer>();
            // The parent must carry a BoxCollider2D; its size gives the spawn area, centred on its
            // offset.
            BoxCollider2D parent = transform.parent.GetComponent<BoxCollider2D>();
            gameArea = new Bounds(parent.offset, new Vector3(parent.size.x, parent.size.y, 10));
        }

        public virtual void Start() {
            RandomizePosition();
        }

        protected abstract void OnEaten(GameObject target);

        public void OnCollisionEnter2D(Collision2D collision) {
            if (collision.gameObject.CompareTag("Player")) {
                OnEaten(collision.gameObject);
                RandomizePosition();
            }
        }

        protected virtual void RandomizePosition() {
            bool hitPlayer;
            int tries = 0;

            // Spawn range is shrunk by the full sprite size so pickups stay inside the area.
            float xExtent = gameArea.extents.x - renderer.bounds.size.x;
            float yExtent = gameArea.extents.y - renderer.bounds.size.y;

            // Pick at random until we find an available spot
            while (tries < max_tries) {
                tries++;

                RandomizePosition(xExtent, yExtent);
                if (IsPositionValid(out hitPlayer)) {
                    return;
                }
                // Tries that land on the player are not counted, so only blocking by other
                // colliders uses up the 10 tries.
                if (hitPlayer) {
                    tries--;
                }
            }

            // We have not found any random place, let's try and bruteforce it
            tries = 0;
            RandomizePosition(xExtent, yExtent);

            while (!IsPositionValid(out hitPlayer)) {
                // Manual iteration
                transform.localPosition += new Vector3(renderer.bounds.extents.x, 0);

                if (transform.localPosition.x > xExtent) {
                    transform.localPosition = new Vector3(-xExtent, transform.localPosition.y + renderer.bounds.extents.y, 0);
                    if (transform.localPosition.y > yExtent) {
                        //If we haven't found a legit spot until now, lets wraparound the field a few times until we do find a possible spot
                        //program sometimes crashed with too apples and too tight play field so we should protect against that here.
                        //we really would need to move fruits out of the way to protect that but using a second wraparound this might be "good enough"
                        transform.localPosition = new Vector3(-xExtent, -yExtent, 0);
                        // After the second full wrap the scan gives up and picks randomly. It
                        // returns at the first spot that hits nothing tagged Player, even if
                        // another collider overlaps there.
                        if (++tries > 1) {
                            while (!IsPositionValid(out hitPlayer)) {
                                if (hitPlayer == false)
                                    return;
                                RandomizePosition(xExtent, yExtent);
                            }
                            return;
                        }
                    }
                }
            }
        }

        private bool IsPositionValid(out bool hitPlayer) {
            bool valid = true;
            hitPlayer = false;

            // Check if we overlap anything
            Collider2D[] overlaps = Physics2D.OverlapCircleAll(transform.position, GetComponent<CircleCollider2D>().radius * 1.5f, collisionMask);
            foreach (Collider2D overlap in overlaps) {
                if (overlap.gameObject != gameObject) {
                    if (overlap.gameObject.CompareTag("Player")) {
                        hitPlayer = true;
                    }
                    valid = false;
                }
            }

            return valid;
        }

        private void RandomizePosition(float xExtent, float yExtent) {
            // Randomize a position
            float x = Random.Range(-xExtent, xExtent);
            float y = Random.Range(-yExtent, yExtent);
            transform.localPosition = new Vector3(x, y, 0);
        }

        protected virtual void RestartGame() {
            RandomizePosition();
        }
    }
