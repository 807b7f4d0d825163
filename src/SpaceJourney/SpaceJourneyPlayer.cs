/*
 * Drives the astronaut in the space-jump minigame. It waits in a station, flies toward the first
 * planet on the first tap, is captured by orbits, and is ejected on later taps, scoring planet
 * jumps and combos. Reset, called from Awake and RestartGame, rebuilds state and starts
 * StartAnimation, which plays the station animations and then calls SafeStart; OnTap does nothing
 * until SafeStart sets isStarted. Trigger contacts tagged "Orbit" hand the astronaut to a
 * SpaceJourneyOrbit, and contacts tagged "Deadly" play the hit or crush animation. Die ends the
 * minigame. PauseGame and ResumeGame save and restore the body and animator.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

namespace SpaceJourney {
    [RequireComponent(typeof(Rigidbody2D), typeof(SpriteRenderer))]
    [RequireComponent(typeof(Animator))]
    public class SpaceJourneyPlayer : MonoBehaviour {

        /// <summary>
        /// Group key used for every TranslationManager lookup in this class.
        /// </summary>
        const string translationGroup = "spacejourney";

        public Animator jetpack;
        public GameObject spaceStation;
        public ParticleSystem particles;
        public AudioClip jetpackSound;
        public AudioClip explosion;
        public AudioClip dieInHole;
        public AudioClip orbitSound;

        private Rigidbody2D rig;
        private AudioSource audioSource;
        private bool isStarted = false;

        private Vector3 startingPosition;

        /// <summary>
        /// True from orbit capture until ejection; while set, no other orbit can capture.
        /// </summary>
        private bool orbitting;
        /// <summary>
        /// Set by the first AfterCrush, so the next Deadly hit plays "crush" and the following
        /// AfterCrush calls Die.
        /// </summary>
        private bool hitBefore;
        /// <summary>
        /// The highest planet index reached; Reset sets it to -1 so that planet 0 counts as
        /// progress.
        /// </summary>
        private int visitedPlanetIndex;
        /// <summary>
        /// Count of consecutive quick ejections; a slow ejection or a Deadly hit resets it to 0.
        /// </summary>
        private int combo;
        private bool wasKinematicPrePause;
        private Animator stationAnimator;
        private SpaceJourneyOrbit orbit;

        private CameraHorizontalScroller camScroller;

        [Range(.4f, 1)]
        public float viewportSpaceSpeed = .4f;
        private float speed;
        [HideInInspector]
        public Vector3 firstPlanetPosition;
        public int pointsPerPlanet = 10;
        public Vector3 textEffectPostion = new Vector3(.5f, 0, 10);

        void Awake() {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.clip = jetpackSound;
            rig = GetComponent<Rigidbody2D>();
            stationAnimator = spaceStation.GetComponent<Animator>();

            camScroller = Camera.main.GetComponent<CameraHorizontalScroller>();
            if (camScroller == null) {
                Debug.LogError("Attach CameraHorizontalScroller script to main camera!");
            }

            // The speed scales with screen width, e.g. a 1080-pixel width at 0.4 gives a speed of
            // 432, used directly as velocity magnitude.
            speed = Screen.width * viewportSpaceSpeed;
            // Reset relies on rig and stationAnimator, so it must come after they are assigned.
            Reset();
        }

        /// <summary>
        /// True only from SafeStart until the first tap; Reset clears it.
        /// </summary>
        bool firstThrustPossible = true;
        private Vector2 prePauseVelocity;

        public void OnTap() {
            if (!isStarted)
                return;
            // The first tap launches straight toward firstPlanetPosition. Later taps act only
            // while an orbit holds the astronaut, so taps in free flight do nothing.
            if (firstThrustPossible && !orbitting) {
                // The body stays kinematic until launch, so physics is turned on before the
                // velocity is set.
                rig.isKinematic = false;
                rig.velocity = (firstPlanetPosition - transform.position).normalized * speed;
                Thrust();
                firstThrustPossible = false;
            } else if (orbit != null) {
                orbitting = false;
                if (orbit.QuickEject)
                    combo++;
                else
                    combo = 0;
                orbit.EjectAstronaut(speed);
                orbit = null;
                Thrust();
                firstThrustPossible = false;
            }
        }

        void Thrust() {
            if (jetpack) {
                jetpack.Play("thrust");
            }
            if (jetpackSound != null) {
                audioSource.clip = jetpackSound;
                audioSource.PlayOneShot(jetpackSound);
            }
        }

        void OnSuckedIn() {
            // Dropping the orbit stops taps from ejecting; Die follows after 2 seconds unless
            // something cancels the invokes first.
            orbit = null;
            audioSource.clip = dieInHole;
            audioSource.Play();

            Animator anim = GetComponent<Animator>();
            if (anim) {
                anim.Play("suckin", 0, 0);
            }
            Invoke("Die", 2f);
        }

        void OnHit() {
            audioSource.PlayOneShot(explosion);

            Animator anim = GetComponent<Animator>();
            if (anim) {
                // The second Deadly contact plays "crush" instead of "hit".
                if (hitBefore)
                    anim.Play("crush", 0, 0);
                else
                    anim.Play("hit", 0, 0);
            }
        }

        void OnBecameInvisible() {
            // Leaving the view of every camera ends the game.
            Die();
        }

        protected virtual void OnTriggerEnter2D(Collider2D collider) {
            // Contacts are ignored while the minigame is paused or over.
            if (!IslandsManager.Instance.currentGameObject.isRunning)
                return;
            if (collider.tag.Equals("Deadly")) {
                combo = 0;
                OnHit();
                // The Deadly object is deactivated, so one contact counts only once.
                collider.gameObject.SetActive(false);
            } else if (collider.tag.Equals("Orbit") && !orbitting) {
                audioSource.PlayOneShot(orbitSound);
                SpaceJourneyOrbit orbitScript = collider.GetComponentInParent<SpaceJourneyOrbit>();
                if (!orbitScript)
                    collider.GetComponentInParent<SpaceJourneyBlackHole>();
                if (orbitScript) {
                    orbit = orbitScript;
                    orbitting = true;
                    orbitScript.AttractAstronaut(gameObject);
                    camScroller.AlignTo(orbitScript.gameObject.transform.position);

                    // Points come only when the index rises. Points are planetJump *
                    // pointsPerPlanet plus a combo bonus of combo * 0.25 * pointsPerPlanet capped
                    // at 100. For example, with 10 per planet, a jump of 2 and a combo of 4, the
                    // result is 20 + 10 = 30. Planet 0 gives nothing, and the station hides past
                    // index 2.
                    int i = orbitScript.planetIndex;
                    if (i > visitedPlanetIndex) {
                        if (i > 2)
                            spaceStation.SetActive(false);
                        int planetJump = i - visitedPlanetIndex;
                        if (i > 0)
                            AddPoints(Mathf.RoundToInt(planetJump * pointsPerPlanet + Mathf.Min(combo * .25f * pointsPerPlanet, 100)));
                        visitedPlanetIndex = i;

                        ComboTextEffect(planetJump);
                    }
                }
            }
        }

        /// <summary>
        /// A jump of more than one planet shows a message chosen by the combo: 0, 1, or a formatted
        /// count. A single-step jump shows text only when the combo is 1 or more, in orange at 2
        /// and red above.
        /// </summary>
        void ComboTextEffect(int planetJump) {
            Minigame game = IslandsManager.Instance.currentGameObject;
            if (planetJump > 1) {
                if (combo == 0) {
                    string text = TranslationManager.Instance.GetTranslation(translationGroup, "space_jump");
                    game.ShowText(text, textEffectPostion, 1, new Color(.0f, .7f, 1f), Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade, null);
                } else if (combo == 1) {
                    string text = TranslationManager.Instance.GetTranslation(translationGroup, "space_jump_combo");
                    game.ShowText(text, textEffectPostion, 1, Color.green, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade, null);
                } else {
                    string text = TranslationManager.Instance.GetTranslationFormat(translationGroup, "space_jump_multi_combo", combo);
                    game.ShowText(text, textEffectPostion, 1, Color.green, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade, null);
                }
            } else {
                if (combo == 1) {
                    string text = TranslationManager.Instance.GetTranslation(translationGroup, "combo");
                    game.ShowText(text, textEffectPostion, 1, Color.yellow, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade, null);
                } else if (combo > 0) {
                    string text = TranslationManager.Instance.GetTranslationFormat(translationGroup, "multi_combo", combo);
                    game.ShowText(text, textEffectPostion, 1, combo == 2 ? new Color(1, .5f, 0) : Color.red, Vector3.one, Minigame.TextAnimType.Scale, Minigame.TextAnimType.Fade, null);
                }
            }
        }

        void AddPoints(int points) {
            Minigame game = IslandsManager.Instance.currentGameObject;
            if (game) {
                game.ChangeScore(points);
            }
        }

        void OnCrush() {
            orbit = null;
            audioSource.PlayOneShot(explosion);
            Animator anim = GetComponent<Animator>();
            if (anim) {
                anim.Play("crush", 0, 0);
            }
        }

        void AfterCrush() {
            // The first call only records the hit; the second call ends the run.
            if (!hitBefore)
                hitBefore = true;
            else
                Die();
        }

        void Die() {
            if (!IslandsManager.Instance.currentGameObject.isRunning)
                return;
            // Pending invokes, such as Die from OnSuckedIn or the fallback SafeStart, are
            // cancelled; the body is frozen and taps are disabled.
            CancelInvoke();
            Minigame game = IslandsManager.Instance.currentGameObject;
            rig.velocity = Vector2.zero;
            rig.isKinematic = true;
            rig.Sleep();
            isStarted = false;
            game.EndGame(false);
        }

        /// <summary>
        /// Puts the station back at the middle of the viewport's left edge, depth 10, and the
        /// astronaut at its "Spawn" child, unparented and at rest.
        /// </summary>
        void Reset() {
            StopAllCoroutines();
            CancelInvoke();
            spaceStation.SetActive(true);
            gameObject.SetActive(true);
            spaceStation.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0, .5f, 10));
            transform.parent = null;
            transform.position = spaceStation.transform.Find("Spawn").position;
            transform.rotation = Quaternion.identity;

            visitedPlanetIndex = -1;
            rig.velocity = Vector2.zero;
            rig.angularVelocity = 0f;
            rig.isKinematic = true;
            combo = 0;

            particles.Clear();
            GetComponent<SpriteRenderer>().enabled = true;

            // Taps stay off until SafeStart re-enables the first thrust.
            firstThrustPossible = false;
            // This looks up an object named "SpaceStation" by name.
            GameObject.Find("SpaceStation").GetComponent<AudioSource>().Play();
            StartCoroutine(StartAnimation());
        }

        IEnumerator StartAnimation() {
            // A fallback SafeStart runs after 3 s in case the coroutine does not reach its end;
            // normally the coroutine cancels it and starts sooner, after 1 s plus at most 1 s
            // more.
            Invoke("SafeStart", 3);
            stationAnimator.Play("close");
            yield return new WaitForSeconds(1f);
            Animator anim = GetComponent<Animator>();
            if (anim) {
                anim.Play("astronaut");
            }
            stationAnimator.SetBool("open", true);
            // Waits for the current state on animator layer 1, capped at 1 second.
            float delay = Mathf.Min(1, stationAnimator.GetCurrentAnimatorStateInfo(1).length);
            yield return new WaitForSeconds(delay);

            CancelInvoke("SafeStart");
            SafeStart();
        }

        void SafeStart() {
            firstThrustPossible = true;
            orbitting = false;
            orbit = null;
            hitBefore = false;
            isStarted = true;
            stationAnimator.SetBool("open", true);
        }

        /// <summary>
        /// Velocity and the kinematic flag are saved so ResumeGame can restore them; clearing
        /// isStarted makes OnTap ignore taps.
        /// </summary>
        void PauseGame() {
            prePauseVelocity = rig.velocity;
            wasKinematicPrePause = rig.isKinematic;
            rig.isKinematic = true;
            rig.Sleep();

            particles.Pause();

            GetComponent<Animator>().speed = 0;

            isStarted = false;
        }

        void ResumeGame() {
            rig.isKinematic = wasKinematicPrePause;
            rig.WakeUp();
            rig.velocity = prePauseVelocity;

            GetComponent<Animator>().speed = 1;

            isStarted = true;
        }

        void RestartGame() {
            Reset();
        }

    }
}
