/*
 * Fruit pickup that adds points, multiplied by comboMultiplier when the fruit is eaten within
 * comboTime of its previous eating, then sends "Grow" to the eater and plays a sound. With 10
 * points and a multiplier of 2, a combo gives 20.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Animator))]
public class FruitSnakeApple : FruitSnakePickup {

        public int points = 10;
        public float comboTime = 5.0f;
        public float comboMultiplier = 2.0f;
        private float lastEatenTime = -1;

        private Animator animator;

        public override void Awake() {
            base.Awake();
            animator = GetComponent<Animator>();
        }

        public override void Start() {
            // Starting the timer at twice comboTime means the first bite is never a combo.
            lastEatenTime = 2 * comboTime;
            base.Start();
        }

        protected override void OnEaten(GameObject target) {
            int newPoints = points;
            if (lastEatenTime < comboTime) {
                newPoints = (int)(newPoints * comboMultiplier);
            }
            lastEatenTime = 0;
            IslandsManager.Instance.currentGameObject.ChangeScore(newPoints);

            target.SendMessage("Grow");

            GetComponent<AudioSource>().Play();
        }

        public void Update()
        {
            // The combo timer advances only while the game runs, so pauses do not expire a combo.
            if (IslandsManager.Instance.currentGameObject.isRunning) 
            {
                lastEatenTime += Time.deltaTime;
            }
        }

        protected override void RandomizePosition() {
            // Picks one of the controller's clips by index with an exclusive integer upper bound,
            // so each clip index is reachable.
            animator.SetInteger("fruit", Random.Range(0, animator.runtimeAnimatorController.animationClips.Length));
            base.RandomizePosition();
        }

        protected override void RestartGame() {
            Start();
            base.RestartGame();
        }
    }
