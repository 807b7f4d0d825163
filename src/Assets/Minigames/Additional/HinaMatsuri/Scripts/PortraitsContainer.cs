/*
 * Shows one clickable portrait sprite. While the current game is running it passes mouse clicks on
 * to OnClick listeners, and it can play click feedback, fade the portrait in or out, and swap in a
 * random different sprite. A good click plays a child Animator and turns it off again when the
 * clip ends. A bad click briefly tints and enlarges the sprite, then returns it to its starting
 * look. The length of the good-click clip is measured on the first good click and stored in a
 * static that every instance shares. Show and Hide use that length as their fade time, so any fade
 * before the first good click happens at once.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Assets.Minigames.Additional.HinaMatsuri.Scripts {   
    /// <summary>
    /// Awake fetches these two components without checking them, and this attribute makes sure they
    /// are there.
    /// </summary>
    [RequireComponent(typeof (SpriteRenderer), typeof (Collider2D))]
    public class PortraitsContainer: MonoBehaviour {
       public delegate void OnClickDelegate(GameObject sender, EventArgs e);
       /// <summary>
       /// One static generator is shared by every container, so each Shuffle draws from the same
       /// sequence.
       /// </summary>
       private static readonly System.Random RandomGenerator = new System.Random();

       public Sprite[] PossibleSprites;
       public Color ClickAnimationColor;
       /// <summary>
       /// This is the time the pulse takes to rise or fall. The curve reaches its peak at half of
       /// it, so the whole bad-click pulse lasts about twice this value.
       /// </summary>
       public float ClickAnimationTime = 0.1f;

       private Collider2D _collider;
       private SpriteRenderer _renderer;

       private Coroutine _animationCoroutine;
       private Color _badClickStartColor;
       private Vector3 _badClickStartScale;
       private Animator _goodClickAnimator;

       private Coroutine _showHideCoroutine;

       public event OnClickDelegate OnClick;
       public Sprite ActivePortrait {
         get { return _renderer.sprite; }
         private set { _renderer.sprite = value; }
       }

       /// <summary>
       /// This stays 0 until some instance measures it in DisableObjectOnAnimationFinish. From then
       /// on every container uses that first measured value for its show and hide fades.
       /// </summary>
       public static float GoodClickAnimationLength { get; private set; }

       protected void Awake() {
         // Passing true also finds an Animator on a child that starts inactive, which AnimateClick
         // then switches on.
         _goodClickAnimator = GetComponentsInChildren<Animator> (true).FirstOrDefault ();
         _collider = GetComponent<Collider2D>();
         _renderer = GetComponent<SpriteRenderer>();
       }

       protected void OnMouseDown() {
          // Clicks that arrive while the current island game is not running are ignored.
          if (!IslandsManager.Instance.currentGameObject.isRunning) {
              return;
          }

          if (OnClick != null) {
             OnClick(gameObject, EventArgs.Empty);
          }
       }
       
       public void AnimateClick(bool goodClick) {
         if (goodClick) {
            _goodClickAnimator.gameObject.SetActive(true);
            _goodClickAnimator.Play("NewAnimation");
            StartCoroutine (DisableObjectOnAnimationFinish ());
         } else {
            // If a pulse is still running, the saved starting colour and scale are put back first.
            // Otherwise the new pulse would take the enlarged, tinted values as its starting point
            // and never return to the real base.
            if (_animationCoroutine != null) {
               StopCoroutine(_animationCoroutine);
               _renderer.color = _badClickStartColor;
               transform.localScale = _badClickStartScale;
            }
            // The target scale is 1.2 on every axis, not 1.2 times the current scale.
            _animationCoroutine = StartCoroutine(AnimateBadClick(ClickAnimationColor, Vector3.one * 1.2f, ClickAnimationTime));
         }
       }

       private IEnumerator DisableObjectOnAnimationFinish() {
          // The length is only computed while it is still unset, so later good clicks reuse it.
          if (GoodClickAnimationLength <= 0) {
            // Update(0) makes the animator evaluate the state just started by Play, so that its
            // clip info can be read in the same frame.
            _goodClickAnimator.Update(0);
            var baselayer = _goodClickAnimator.GetLayerIndex ("Base Layer");
            var info = _goodClickAnimator.GetCurrentAnimatorClipInfo (baselayer);
            AnimationClip clip = info.FirstOrDefault().clip;
            // Dividing by the state's speed gives real seconds. For example, a 1.2 s clip at speed
            // 2 lasts 0.6 s.
            GoodClickAnimationLength = clip.length / _goodClickAnimator.GetCurrentAnimatorStateInfo (baselayer).speed;
          }
          yield return new WaitForSeconds (GoodClickAnimationLength);
          _goodClickAnimator.gameObject.SetActive(false);
       }

       private IEnumerator AnimateBadClick(Color targetColor, Vector3 targetScale, float animationTime) {
         float time = 0;
         Color startColor = _renderer.color;
         Vector3 startScale = transform.localScale;
         // These copies let AnimateClick restore the starting look if this pulse is cut short.
         _badClickStartColor = startColor;
         _badClickStartScale = startScale;

         while (time < animationTime) {
            time += Time.deltaTime;

            // The value reaches 1 at half of animationTime. With 0.1 s it rises over 0.05 s and
            // then stays at its peak until time reaches 0.1.
            float lerpValue = Mathf.Clamp01(time / (animationTime / 2));

            _renderer.color = Color.Lerp(startColor, targetColor, lerpValue);
            transform.localScale = Vector3.Lerp(startScale, targetScale, lerpValue);

            yield return null;
         }

         // Counting time back down mirrors the rise. The value stays at 1 until time drops below
         // half of animationTime, then eases back to the starting colour and scale.
         while (time > 0) {
            time -= Time.deltaTime;

            float lerpValue = Mathf.Clamp01(time / (animationTime / 2));

            _renderer.color = Color.Lerp(startColor, targetColor, lerpValue);
            transform.localScale = Vector3.Lerp(startScale, targetScale, lerpValue);

            yield return null;
         }
         // A null value tells AnimateClick that no pulse needs to be cancelled.
         _animationCoroutine = null;
       }

       public void Show() {
         // The collider comes back at once, so the portrait can be clicked while it is still
         // fading in. Stopping the old coroutine cancels a hide that has not finished.
         _collider.enabled = true;
         if (_showHideCoroutine != null) {
            StopCoroutine(_showHideCoroutine);
         }

         _showHideCoroutine = StartCoroutine(ShowCoroutine(GoodClickAnimationLength));
       }

       private IEnumerator ShowCoroutine(float time, float delay = 0) {
         if (delay > 0) {
            yield return new WaitForSeconds(delay);
         }
          // The fade starts from the current alpha, so a half-finished hide continues smoothly
          // into a show.
          float startAlpha = _renderer.color.a;
          float currentTime = 0;
         while (currentTime < time) {
            currentTime += Time.deltaTime;
            Color c = _renderer.color;
            c.a = Mathf.Lerp(startAlpha, 1, currentTime / time);
            _renderer.color = c;
            yield return null;
         }

         // Alpha is set to exactly 1 at the end, because the last frame may stop short of it and a
         // zero duration skips the loop entirely.
         var col = _renderer.color;
         col.a = 1;
         _renderer.color = col;
       }

       public void Hide(bool waitForClickAnimation) {
         // The collider is switched off right away, so clicks stop before the fade begins.
         _collider.enabled = false;
         var delay = 0f;
         var time = GoodClickAnimationLength;
         if (waitForClickAnimation) {
            // The delay is 60% of the clip and the fade takes the remaining 40%. For a 0.5 s clip
            // that is 0.3 s of waiting and then 0.2 s of fading.
            delay = 0.6f * time;
            time -= delay;
         }
         if (_showHideCoroutine != null) {
            StopCoroutine(_showHideCoroutine);
         }
         _showHideCoroutine = StartCoroutine(HideCoroutine(time, delay));
       }

       private IEnumerator HideCoroutine(float time, float delay = 0) {
         if (delay > 0) {
            yield return new WaitForSeconds(delay);
         }
         float currentTime = time;
         var startAlpha = _renderer.color.a;
         while (currentTime > 0) {
            currentTime -= Time.deltaTime;
            Color c = _renderer.color;
            // currentTime counts down from time to 0, so alpha goes from startAlpha to 0.
            // Mathf.Lerp clamps t once the value goes negative.
            c.a = Mathf.Lerp(0, startAlpha, currentTime / time);
            _renderer.color = c;
            yield return null;
         }
         var col = _renderer.color;
         col.a = 0;
         _renderer.color = col;
       }


       public void Shuffle() {
        // With one sprite or none there is nothing to choose between. A single sprite is still
        // shown, and an empty array leaves the current sprite as it is.
        if (PossibleSprites.Length <= 1) {
            Debug.LogWarning(string.Format("There's too few portraits asigned to container {0} ({1} portraits) to shuffle them. Fix it.", gameObject.name, PossibleSprites.Length));
            if (PossibleSprites.Length > 0) {
                ActivePortrait = PossibleSprites[0];
            }
            return;
        }

        int newIndex;
         // The draw repeats until it lands on a sprite different from the one currently shown, so
         // a shuffle always changes the visible portrait.
         do {
             newIndex = RandomGenerator.Next(PossibleSprites.Length);
         } while (PossibleSprites[newIndex] == ActivePortrait);

         ActivePortrait = PossibleSprites[newIndex];
       }
   }
}
