/*
 * Trim pickup that stays hidden for a random delay, then asks its animator to show it. The
 * countdown runs only while the pickup is not rendered on screen, the snake can lose parts, and
 * the game is running. The animation state behaviour calls OnAppear and OnDissapear to toggle the
 * renderer, and OnDissapear re-rolls the delay. Eating it counts only while the renderer is
 * enabled; it then sends "Trim" to the eater and resets the animation.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FruitSnakeTrim : FruitSnakePickup {
        public FruitSnake snake;
        [TimeAttribute]
        public float minimumSpawnTime = 60.0f;
        [TimeAttribute]
        public float maximumSpawnTime = 60.0f;

        private Animator animator;
        private float remainingTime;

        private void Init() {
            animator.SetBool("reset", true);

            OnDissapear();
        }

        public override void Awake() {
            base.Awake();
            animator = GetComponent<Animator>();
        }

        public override void Start() {
            base.Start();

            Init();
        }

        public void Update() {
            // isVisible is false while the renderer is disabled, so hiding the pickup lets the
            // countdown resume.
            if (renderer.isVisible || !snake.CanTrim() || !IslandsManager.Instance.currentGame.isRunning) {
                return;
            }

            remainingTime -= Time.deltaTime;
            if (remainingTime <= 0) {
                animator.SetBool("visible", true);
            }
        }

        protected override void OnEaten(GameObject target) {
            // Collisions still happen while the pickup is hidden, so the enabled check stops an
            // invisible pickup from trimming.
            if (renderer.enabled) {
                target.SendMessage("Trim");
                animator.SetBool("reset", true);

                GetComponent<AudioSource>().Play();
            }
        }

        public void OnDissapear() {
            renderer.enabled = false;
            remainingTime = Random.Range(minimumSpawnTime, maximumSpawnTime);
        }

        public void OnAppear() {
            renderer.enabled = true;
        }

        protected override void RestartGame() {
            Init();
            PauseAnimator(false);
            base.RestartGame();
        }

        private void PauseAnimator(bool pause) {
            Animator animator = GetComponent<Animator>();
            if (animator != null) {
                animator.enabled = !pause;
            }
        }

        private void EndGame() {
            PauseAnimator(true);
        }

        private void PauseGame() {
            PauseAnimator(true);
        }

        private void ResumeGame() {
            PauseAnimator(false);
        }
    }
