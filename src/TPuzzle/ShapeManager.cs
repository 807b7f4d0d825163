/*
 * Runs the shape-puzzle rounds. Once MinigameConfig allows the first pick, it resets every shape
 * and element and shows a random shape of the current difficulty. Update watches that shape; when
 * it is cleared, Update computes a time-based score, marks whether this is the last round and
 * starts RandomNextShape. That coroutine animates the elements onto the solved layout, pauses the
 * game timer and later picks the next shape. Update counts the score up over one second and, after
 * the final round, calls EndGame half a second later. The fields timer, once, addScore and
 * shouldFinish are shared between Update and the coroutines.
 */
using UnityEngine;
using System;
using System.Collections;

namespace TPuzzle {

    public class ShapeManager : MonoBehaviour {

        /// <summary>
        /// Multiplier on the snap animation's progress; OnEnable replaces it with MinigameConfig's
        /// FinishSetSpeed.
        /// </summary>
        private float lerpRate = 1f;

        // Shapes
        public ShapeParent[] EasyShapes;
        public ShapeParent[] MediumShapes;
        public ShapeParent[] HardShapes;

        // Random
        private System.Random rnd;
        /// <summary>
        /// -1 means no shape has been picked yet, so the redraw loop in NextShape always exits
        /// after its first draw.
        /// </summary>
        private int currentShapeIndex = -1;

        // Current shape
        private ShapeParent currentShape;
        /// <summary>
        /// Stays true until NextShape has run; Reset uses it to skip hiding a shape when none has
        /// been shown yet.
        /// </summary>
        private bool firstRandom = true;

        /// <summary>
        /// Set when a cleared shape has been handled, so Update does not score it again on later
        /// frames; NextShape clears it.
        /// </summary>
        private bool once = false;
        /// <summary>
        /// addScore, addScoreTimer, scoreBefore and scoreAfter drive the one-second count-up of the
        /// displayed score in Update.
        /// </summary>
        private bool addScore = false;
        private float addScoreTimer = 0f;
        private int scoreBefore;
        private int scoreAfter;

        /// <summary>
        /// True when the cleared shape belongs to the last round. It stops NextShape from running
        /// and triggers EndGame after the count-up.
        /// </summary>
        private bool shouldFinish = false;

        /// <summary>
        /// Seconds spent on the current shape, counted only while the game timer is not paused; it
        /// feeds the score formula.
        /// </summary>
        float timer = 0;

        int currentStar = 0;

        void OnEnable() {
            this.timer = 0f;

            shouldFinish = false;
            rnd = new System.Random();

            // Positions are remembered before any reset, so that ResetPosition can return the
            // elements to them.
            foreach (MovableElement element in MinigameConfig.Instance.Elements) {
                element.RememberPosition();
            }
            firstRandom = true;
            currentShape = null;
            lerpRate = MinigameConfig.Instance.FinishSetSpeed;
            // The first shape is chosen only after MinigameConfig allows it.
            StartCoroutine (WaitForMinigameEvaluating ());
        }

        IEnumerator WaitForMinigameEvaluating() {
            timer = 0;
            while (!MinigameConfig.Instance.CanRandomNextShape) {
                yield return null;
            }
            Reset ();
        }

        void Reset() {
            currentShapeIndex = -1;
            
            // reset shape before applying difficulty
            foreach (ShapeParent shape in this.EasyShapes) {
                shape.Reset ();
            }
            
            foreach (ShapeParent shape in this.MediumShapes) { 
                shape.Reset (); 
            }

            foreach (ShapeParent shape in this.HardShapes) {
                shape.Reset ();
            }

            // currentShape is still null while firstRandom is true, so a shape is hidden only
            // after one has been picked.
            if (!firstRandom) {
                this.currentShape.gameObject.SetActive (false);
            }

            foreach (MovableElement e in MinigameConfig.Instance.Elements) {
                e.ResetPosition (false);
            }

            firstRandom = true;
            shouldFinish = false;
            currentShape = null;
            NextShape ();
        }

        void Update() {
            if (!IslandsManager.Instance.currentGameObject.isTimerPaused) {
                timer += Time.deltaTime;
            }

            // Cleared stays true until the next shape is shown, so the once flag limits this block
            // to a single frame per shape.
            if (this.currentShape != null && !once  && this.currentShape.Cleared) {
                MinigameConfig.Instance.PlayMoveShapeSound ();
                once = true;

                scoreBefore = IslandsManager.Instance.currentGameObject.GetScore ();

                // The bonus decays with time. The factor t = (1 - timer/120)^3 is passed to
                // Mathf.Lerp, which clamps t to [0,1]. In round 1, a solve at 0 s gives 300*4 =
                // 1200. At 60 s, t = 0.125 and 300*1.375 gives 412. At 120 s or later the bonus
                // stays at 300.
                float x = (1f - (timer / 120f));
                x = Mathf.Pow (x, 3);
                float reducer = 4;
                int scoreAdd = Mathf.FloorToInt(300f * MinigameConfig.Instance.Round * Mathf.Lerp (1f, reducer, x));

                scoreAfter = scoreBefore + scoreAdd;

                shouldFinish = (MinigameConfig.Instance.Round == MinigameConfig.Rounds);

                MinigameConfig.Instance.ShapeCleared = true;
                StartCoroutine (RandomNextShape ());
            }

            if (addScore) {
                addScoreTimer += Time.deltaTime;
                // Mathf.Lerp clamps at 1, so the shown score stops at scoreAfter, and the count-up
                // ends on the first frame past one second.
                int currentScore = (int) Mathf.Lerp ((float)scoreBefore, (float)scoreAfter, addScoreTimer);
                IslandsManager.Instance.currentGameObject.SetScore (currentScore);
                if (addScoreTimer > 1f) {
                    addScoreTimer = 0f;
                    addScore = false;
                    if (shouldFinish) {
                        StartCoroutine (EndGame ());
                    }
                }
            }
        }

        IEnumerator EndGame() {
            yield return new WaitForSeconds (0.5f);
            IslandsManager.Instance.currentGameObject.EndGame (true);
        }

        /// <summary>
        /// Snaps the elements onto the cleared set's final transforms, then restarts the round.
        /// Scoring starts, element positions and the timer reset, the shape fades, and the next
        /// shape appears once MinigameConfig allows it.
        /// </summary>
        IEnumerator RandomNextShape() {
            // This local timer hides the field of the same name; the field itself is reset further
            // down.
            float timer = 0f;
            var oldPositions = new Vector3[4];
            var oldRotations = new Quaternion[4];
            var oldScales = new Vector3[4];
            // Start values are read for the first four elements only.
            for (int i = 0; i < 4; ++i) {
                oldPositions [i] = MinigameConfig.Instance.Elements [i].transform.parent.position;
                oldRotations [i] = MinigameConfig.Instance.Elements [i].transform.rotation;
                oldScales [i] = MinigameConfig.Instance.Elements [i].transform.localScale;
            }

            // The game timer stays paused from here until after the next shape may be shown.
            IslandsManager.Instance.currentGameObject.PauseTimer();
            while (timer < 1f) {
                for (int i = 0; i < MinigameConfig.Instance.Elements.Length; ++i) {
                    // Vector3 and Quaternion Lerp clamp t. With lerpRate 2, the elements arrive
                    // after half a second and stay there for the rest of the loop.
                    MinigameConfig.Instance.Elements [i].transform.parent.position = Vector3.Lerp (oldPositions[i], currentShape.SetCleared.ElementsFinalTransform [i].position, timer * lerpRate);
                    MinigameConfig.Instance.Elements [i].transform.rotation = Quaternion.Lerp (oldRotations[i], currentShape.SetCleared.ElementsFinalTransform [i].rotation, timer * lerpRate);
                    MinigameConfig.Instance.Elements [i].transform.localScale = Vector3.Lerp (oldScales [i], currentShape.SetCleared.ElementsFinalTransform [i].localScale, timer * lerpRate);
                }
                timer += Time.deltaTime;
                yield return null;
            }

            addScore = true;

            IslandsManager.Instance.currentGameObject.ResetTime(true);

            this.timer = 0f;
            foreach (MovableElement me in MinigameConfig.Instance.Elements) {
                me.ResetPosition (true);
            }
            StartCoroutine (MinigameConfig.Instance.ShowRoundText ());

            if (this.currentShape != null) {
                this.currentShape.Vanish ();
            }

            // Waits for MinigameConfig to allow the next shape, then half a second more.
            while (!MinigameConfig .Instance.CanShowNextShape) {
                yield return null;
            }

            yield return new WaitForSeconds (0.5f);

            IslandsManager.Instance.currentGameObject.ResumeTimer();
            // In the last round no new shape is drawn; the count-up in Update then calls EndGame.
            if (!shouldFinish) {
                NextShape ();
            }
        }

        /// <summary>
        /// Picks a random shape from the array for the current difficulty. It redraws until the
        /// index differs from the previous one, unless the array has only one entry. On an empty
        /// array it logs, pauses the editor and returns without changing the shape.
        /// </summary>
        public void NextShape() {
            this.firstRandom = false;

            int oldShapeIndex = this.currentShapeIndex;

            switch (MinigameConfig.Instance.Difficulty) {
            case MinigameDifficultyEnum.EASY:
                if (this.EasyShapes.Length == 0) {
                    Debug.LogException(new System.IndexOutOfRangeException("Easy shapes is empty!"), this.gameObject);
                    Debug.Break ();
                    return;
                }
                while (this.currentShapeIndex == oldShapeIndex) {
                    this.currentShapeIndex = rnd.Next (0, this.EasyShapes.Length);
                    if (this.EasyShapes.Length == 1) break;
                }
                this.currentShape = this.EasyShapes [this.currentShapeIndex];
                break;
            case MinigameDifficultyEnum.MEDIUM:
                if (this.MediumShapes.Length == 0) {
                    Debug.LogException(new System.IndexOutOfRangeException("Medium shapes is empty!"), this.gameObject);
                    Debug.Break ();
                    return;
                }
                while (this.currentShapeIndex == oldShapeIndex) {
                    this.currentShapeIndex = rnd.Next (0, this.MediumShapes.Length);
                    if (this.MediumShapes.Length == 1) break;
                }
                this.currentShape = this.MediumShapes [this.currentShapeIndex];
                break; 
            case MinigameDifficultyEnum.HARD:
                if (this.HardShapes.Length == 0) {
                    Debug.LogException(new System.IndexOutOfRangeException("Hard shapes is empty!"), this.gameObject);
                    Debug.Break ();
                    return;
                }
                while (this.currentShapeIndex == oldShapeIndex) {
                    this.currentShapeIndex = rnd.Next (0, this.HardShapes.Length);
                    if (this.HardShapes.Length == 1) break;
                }
                this.currentShape = this.HardShapes [this.currentShapeIndex];
                break;
            }
            // ShapeCleared and once are cleared only after a shape is chosen, so the next solve
            // can be detected.
            MinigameConfig.Instance.ShapeCleared = false;
            this.once = false;
            this.currentShape.gameObject.SetActive (true);
            MinigameConfig.Instance.PlayOnPlaceSound ();
        }
    }
}
