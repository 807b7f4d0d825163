/*
 * Tracks one target shape. It fades in when enabled, marks itself cleared when any of its possible
 * sets reports cleared, and fades out and disables itself after Vanish. Disabling it resets the
 * shape and all its sets.
 */
using UnityEngine;

namespace TPuzzle {
    public class ShapeParent : MonoBehaviour {

        /// <summary>
        /// Holds the first set in PossibleSets found cleared; ShapeManager reads its
        /// ElementsFinalTransform.
        /// </summary>
        public Shape SetCleared { get; protected set; }
        public bool Cleared { get; protected set; }
        public Shape[] PossibleSets;

        private bool vanishing = false;
        private float vanishTimer = 0f;
        private Color myVanishedColor;
        private SpriteRenderer myRenderer;

        private bool showUp = false;
        private float showTimer = 0f;
        private Color myShowColor;

        private void Start() {
            if (PossibleSets == null || PossibleSets.Length < 1) {
                Debug.LogError (string.Format ("Possible sets of shape named {0} is null or empty", name));
            }

            this.myRenderer = GetComponent<SpriteRenderer> ();
        }

        private void Update() {
            if (showUp) {
                showTimer += Time.deltaTime;
                // Color.Lerp clamps t, so alpha reaches 1 and the fade-in ends after one second.
                Color currentColor = Color.Lerp (myVanishedColor, myShowColor, showTimer);
                myRenderer.color = currentColor;
                if (currentColor.a >= 1f) {
                    showUp = false;
                }
            } else {
                // Clear detection and vanishing run only once the fade-in has finished.
                if (this.Cleared) {
                    if (vanishing) {
                        // Lerping from the current color on each frame makes the fade approach
                        // transparency. At a third of real time, vanishTimer passes 3 after about
                        // nine seconds, and the object is then disabled.
                        vanishTimer += Time.deltaTime * 0.3333f;
                        var currentColor = Color.Lerp (myRenderer.color, myVanishedColor, vanishTimer);
                        myRenderer.color = currentColor;
                        if (vanishTimer > 3f) {
                            vanishing = false;
                            gameObject.SetActive (false);
                        }
                    }
                } else {
                    foreach (Shape shape in PossibleSets) {
                        if (shape.Cleared) {
                            SetCleared = shape;
                            this.Cleared = true;
                            break;
                        }
                    }
                }
            }
        }

        void OnDisable() {
            this.Reset();
        }

        void OnEnable() {
            if (myRenderer == null) {
                myRenderer = GetComponent<SpriteRenderer> ();
            }
            // The color at enable time is the transparent starting point. A fully opaque color is
            // made transparent first, so the shape can fade in.
            myVanishedColor = myRenderer.color;
            if (myVanishedColor.a == 1f) {
                myVanishedColor.a = 0f;
                myRenderer.color = myVanishedColor;
            }
            myShowColor = myVanishedColor;
            myShowColor.a = 1f;

            showTimer = 0f;
            showUp = true;
        }

        public void Reset() {
            this.Cleared = false;
            this.SetCleared = null;

            foreach (Shape shape in PossibleSets) {
                shape.Reset ();
            }
        }

        /// <summary>
        /// Fades from the current color to the same color with zero alpha. The fade runs in Update
        /// only while Cleared is true.
        /// </summary>
        public void Vanish() {
            this.vanishTimer = 0f;
            myVanishedColor = myRenderer.color;
            myVanishedColor.a = 0f;
            vanishing = true;
        }
    }
}
