/*
 * Runs the portrait-matching round loop. Each round, a number of portrait containers are drawn at
 * random and pushed on a stack, and the top one's sprite is shown in SelectedPortrait; the player
 * must click the containers in stack order. Clicks arrive through HandleOnClick, which pops the
 * stack and adds score. When the stack empties, it grants a time bonus, advances the round and
 * schedules a new selection after the click animation. CheckTimer drains _timeLeft while the game
 * runs and _timerActive is set, and ManageTimerSound toggles the warning sound from the same
 * value. Containers move between _containers and _selectedContainers on selection and on correct
 * clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Minigames.Additional.HinaMatsuri.Scripts
{
    /// <summary>
    /// This class is responsible for managing whole mini game.
    /// </summary>
    public class MinigameController : MonoBehaviour
    {
        private const string TranslationGroup = "hina_matsuri";

        public float SelectedPortraitSwapTime = 0.3f;

        public Round[] Rounds;
        public Image SelectedPortrait;

        /// <summary>
        /// Range attribute on an int field: the inspector slider limits the points paid per whole
        /// second left to 0–500.
        /// </summary>
        [Range(0f, 500f)]
        public int BonusScorePerSecondsLeft = 50;

        [Range(0f, 200)]
        public int SingleClickScoreBonus = 50;

        [Range(0f, 10f)]
        public float BadClickTimePunishment = 1f;

        public Image ProgressBar;

        public float ScoreChangeAnimationTime = 1f;
        public ParticleSystem[] PortraitSwapParticles;
        public Text ScoreChangeText;
        public AudioSource GoodClickSound;
        public AudioSource BadClickSound;
        public AudioSource TimerSound;
        public AudioSource RoundFinishSound;

        /// <summary>
        /// The warning sound plays while _timeLeft is above zero and below this many seconds.
        /// </summary>
        [Range(1, 50)]
        public float TimerSoundStartValue = 5f;

        /// <summary>
        /// Contain all portraits containers.
        /// </summary>
        private readonly List<PortraitsContainer> _containers = new List<PortraitsContainer>();

        /// <summary>
        /// Contain containers with selected portraits.
        /// </summary>
        private readonly Stack<PortraitsContainer> _selectedContainers = new Stack<PortraitsContainer>();

        /// <summary>
        /// Picks which of the available containers become targets in SelectPortraits.
        /// </summary>
        private readonly System.Random _randomGenerator = new System.Random();

        private LineShuffler[] _lineShufflers;

        private float _timeLeft;

        /// <summary>
        /// Cleared by HoldTimer so CheckTimer skips its countdown during the good-click animation
        /// between rounds.
        /// </summary>
        private bool _timerActive = true;

        private int _currentRound = 0;

        private Queue<ParticleSystem[]> _poofParticles = new Queue<ParticleSystem[]>();

        private bool _timerSoundPlaying = false;

        /// <summary>
        /// Tweens of the score label. ShowScoreCoroutine kills them before starting a new label, so
        /// overlapping messages do not fight over scale and alpha.
        /// </summary>
        private List<Tween> _tweens = new List<Tween>();

        /// <summary>
        /// Represents left time of the round in seconds.
        /// </summary>
        public float TimeLeft
        {
            // Read-only outside; changed by CheckTimer, bad clicks, round changes and
            // ContinueGame.
            get { return _timeLeft; }
        }

        protected void Awake()
        {
            _poofParticles.Enqueue(PortraitSwapParticles);

            // Get all references.
            GetComponentsInChildren(true, _containers);
            // Inactive children are included, so shufflers and containers that start disabled are
            // still found and subscribed.
            _lineShufflers = GetComponentsInChildren<LineShuffler>(true);

            // Subscribe for click event.
            foreach (PortraitsContainer container in _containers)
            {
                container.OnClick += HandleOnClick;
            }
        }

        /// <summary>
        /// Also rerun by RestartGame after it has stopped all coroutines, so the coroutines started
        /// here never run twice at once.
        /// </summary>
        protected void Start()
        {
            foreach (PortraitsContainer container in _containers)
            {
                // Every container starts hidden; SelectPortraits shows only the chosen ones.
                container.Hide(false);
            }

            // Init everything.
            _timeLeft = Rounds[_currentRound].RoundTime;
            ShuffleContainersSprites();

            // Zero delay: the first selection skips the wait.
            StartCoroutine(SelectPortraits(Rounds[_currentRound].PortraitsToClick, 0));
            StartCoroutine(CheckTimer());
            StartCoroutine(ManageTimerSound());
            _timerActive = true;
        }

        /// <summary>
        /// Shrinks every child of every line shuffler to zero scale over a quarter second;
        /// ResumeGame is the inverse and restores scale one.
        /// </summary>
        private void PauseGame()
        {
            foreach (var shuffler in _lineShufflers)
            {
                for (int i = 0; i < shuffler.transform.childCount; i++)
                {
                    shuffler.transform.GetChild(i).transform.DOScale(0f, 0.25f);
                }
            }
        }

        private void ResumeGame()
        {
            foreach (var shuffler in _lineShufflers)
            {
                for (int i = 0; i < shuffler.transform.childCount; i++)
                {
                    shuffler.transform.GetChild(i).transform.DOScale(1f, 0.25f);
                }
            }
        }

        /// <summary>
        /// Counts down only while the game object reports running and _timerActive is set, so
        /// pauses and HoldTimer freeze the time. The loop condition is tested every frame.
        /// </summary>
        private IEnumerator CheckTimer()
        {
            while (_timeLeft > 0)
            {
                if (IslandsManager.Instance.currentGameObject.isRunning && _timerActive)
                {
                    _timeLeft -= Time.deltaTime;
                    // The fill is the fraction of the current round's time left, e.g. 6 of 20
                    // seconds gives 0.3. Clamping keeps penalties from pushing it below zero.
                    ProgressBar.fillAmount = Mathf.Clamp01(_timeLeft / Rounds[_currentRound].RoundTime);
                }
                yield return null;
            }

            // Reached once time has run out; the game is ended and the coroutine finishes.
            IslandsManager.Instance.currentGameObject.EndGame(false);
        }

        #region Coroutines
        private IEnumerator SelectPortraits(int count, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            RoundFinishSound.Play();

            // Add all already selected containers back to collection of containers.
            while (_selectedContainers.Count > 0)
            {
                var item = _selectedContainers.Pop();
                // The Contains check keeps a container from being listed twice, since a correctly
                // clicked one was already added back in HandleOnClick.
                if (!_containers.Contains(item))
                {
                    _containers.Add(item);
                }
            }

            // Shuffle containers before selecting new one. This gives two layers of randomness.
            foreach (PortraitsContainer container in _containers)
            {
                // Each container re-randomizes its own portrait, and the choice of which
                // containers become targets is random too.
                container.Shuffle();
            }

            // Restrict min/max and select random containers.
            if (count > _containers.Count)
            {
                // Asking for more targets than exist selects every available container.
                count = _containers.Count;
            }

            for (int i = 0; i < count; i++)
            {
                // Removing the chosen container right after pushing it means none is picked twice
                // in a round. Example: a count of 3 from 10 containers pushes three distinct ones
                // and leaves seven.
                int selectedIndex = _randomGenerator.Next(_containers.Count);
                _selectedContainers.Push(_containers[selectedIndex]);
                _containers[selectedIndex].Show();
                _containers.RemoveAt(selectedIndex);
            }

            // The last pushed container is on top of the stack, so it is the first the player must
            // click.
            SwapHighlightedPortrait(_selectedContainers.Peek().ActivePortrait);
        }

        /// <summary>
        /// Loops forever. It waits while time is inside the warning window, stops the sound when
        /// time leaves it, waits while time is outside, and plays again when time re-enters. If a
        /// round starts above the window, the first pass stops the sound at once and then waits.
        /// </summary>
        private IEnumerator ManageTimerSound()
        {
            while (true)
            {
                while ((_timeLeft > 0f) && (_timeLeft < TimerSoundStartValue))
                {
                    yield return null;
                }
                TimerSound.Stop();

                while ((_timeLeft <= 0f) || (_timeLeft >= TimerSoundStartValue))
                {

                    yield return null;
                }
                TimerSound.Play();
            }
        }

        private void SwapHighlightedPortrait(Sprite target)
        {
            StartCoroutine(SwapHighlightedPortraitCoroutine(target));
        }

        /// <summary>
        /// Cross-fades the highlighted portrait. Particle clones burst, alpha falls to zero over
        /// half the first particle system's duration, the sprite is swapped, then alpha rises back
        /// over the same half. Example: a 1 second duration gives 0.5 s out and 0.5 s in.
        /// </summary>
        private IEnumerator SwapHighlightedPortraitCoroutine(Sprite target)
        {
            var obj = new GameObject[PortraitSwapParticles.Length];
            for (int i = 0; i < obj.Length; i++)
            {
                // Clones are spawned so the template particle systems stay untouched for the next
                // swap; the clones are destroyed after the fade.
                obj[i] = Instantiate(PortraitSwapParticles[i].gameObject, PortraitSwapParticles[i].transform.position, Quaternion.identity);
                obj[i].SetActive(true);
            }

            float halfTime = PortraitSwapParticles.FirstOrDefault().duration / 2;
            float time = halfTime;

            // Make alpha component of current portrait go from 1 to 0 in interpolated time.
            while (time > 0f)
            {
                time -= Time.deltaTime;
                Color c = SelectedPortrait.color;
                c.a = time / halfTime;
                SelectedPortrait.color = c;
                yield return null;
            }

            // Change the sprite value.
            SelectedPortrait.sprite = target;

            // Make alpha component of current portrait go from 0 to 1 in interpolated time.
            time = 0f;
            while (time < halfTime)
            {
                time += Time.deltaTime;
                Color c = SelectedPortrait.color;
                c.a = time / halfTime;
                SelectedPortrait.color = c;
                yield return null;
            }

            foreach (GameObject particle in obj)
            {
                Destroy(particle);
            }
        }

        /// <summary>
        /// Freezes the countdown for the given seconds; zero or a negative duration does nothing.
        /// </summary>
        private IEnumerator HoldTimer(float duration)
        {
            if (duration > 0f)
            {
                _timerActive = false;
                yield return new WaitForSeconds(duration);
                _timerActive = true;
            }
        }

        #endregion
        #region
        private void ShuffleContainersSprites()
        {
            foreach (PortraitsContainer container in _containers)
            {
                container.Shuffle();
            }
        }

        private void HandleOnClick(GameObject sender, EventArgs e)
        {
            PortraitsContainer selectedContainer = sender.GetComponent<PortraitsContainer>();

            // If clicked container is the selected one...
            if (_selectedContainers.Peek() == selectedContainer)
            {
                // A correct click is a click on the container at the top of the stack.
                selectedContainer.AnimateClick(true);
                GoodClickSound.Play();
                selectedContainer.Hide(true);

                int scorePerClick = SingleClickScoreBonus;

                // Remove selected container, and put it back to collection from where it will be shuffled.
                _containers.Add(_selectedContainers.Pop());

                // If all portraits has been correctly selected.
                if (_selectedContainers.Count == 0)
                {
                    Debug.Log("Finished round " + _currentRound);

                    // If it is last click in current round -> add bonus points.
                    var bonusScore = Mathf.FloorToInt(_timeLeft) * BonusScorePerSecondsLeft;
                    // The bonus counts only whole seconds: 7.8 s left at 50 points per second
                    // gives 7 × 50 = 350.
                    IslandsManager.Instance.currentGameObject.ChangeScore(bonusScore);

                    // Shown after half the animation time. Because a new label kills running
                    // tweens, it replaces the +points label started below.
                    ShowScore(string.Format("{0} {1}{2}", TranslationManager.Instance.GetTranslation(TranslationGroup, "bonus"), bonusScore, TranslationManager.Instance.GetTranslation(TranslationGroup, "points")), Color.green, ScoreChangeAnimationTime / 2f);

                    // Go to next round.
                    _currentRound = Mathf.Clamp(_currentRound += 1, 0, Rounds.Length - 1);

                    // Start timer and swap portrait back after portrait container explosion effect.
                    _timeLeft = Rounds[_currentRound].RoundTime;

                    // Each line shuffler makes one swap after the good-click animation. This is
                    // the same delay used for the new selection and the timer hold, so all three
                    // start together.
                    for (int i = 0; i < _lineShufflers.Length; i++)
                    {
                        _lineShufflers[i].Shuffle(1, PortraitsContainer.GoodClickAnimationLength);
                    }

                    // Select new portraits to be clicked.
                    StartCoroutine(SelectPortraits(Rounds[_currentRound].PortraitsToClick, PortraitsContainer.GoodClickAnimationLength));

                    // Hold timer during PortraitsContainer.GoodClick animation.
                    StartCoroutine(HoldTimer(PortraitsContainer.GoodClickAnimationLength));
                }
                else
                {
                    // Swap current portrait for next one.
                    SwapHighlightedPortrait(_selectedContainers.Peek().ActivePortrait);
                }

                // Update score.
                ShowScore(string.Format("+{0}{1}", scorePerClick, TranslationManager.Instance.GetTranslation(TranslationGroup, "points")), Color.green);
                // Score is added after the round logic, so the final click of a round earns both
                // the per-click points and the time bonus.
                IslandsManager.Instance.currentGameObject.ChangeScore(scorePerClick);
            }
            else
            {
                // If any other portrait has been clicked -> punish player with time.
                selectedContainer.AnimateClick(false);
                BadClickSound.Play();
                // The penalty can push _timeLeft to zero or below, which makes CheckTimer end the
                // game on its next frame.
                _timeLeft -= BadClickTimePunishment;
                // Invariant culture keeps the decimal separator a dot regardless of device locale,
                // e.g. 1.5.
                ShowScore(string.Format("-{0}{1}", BadClickTimePunishment.ToString(CultureInfo.InvariantCulture), TranslationManager.Instance.GetTranslation(TranslationGroup, "seconds")), Color.red);
            }
        }
        #endregion

        private void ShowScore(string value, Color color, float delay = 0f)
        {
            StartCoroutine(ShowScoreCoroutine(value, color, delay));
        }

        #region Coroutines
        /// <summary>
        /// Scales the label in over the first half of ScoreChangeAnimationTime, fades it over the
        /// second half, then deactivates it.
        /// </summary>
        private IEnumerator ShowScoreCoroutine(string value, Color color, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            // Kill all tweens.
            foreach (Tween tween in _tweens)
            {
                tween.Kill();
            }
            _tweens.Clear();

            // Show text, change its color and value.
            ScoreChangeText.gameObject.SetActive(true);
            // Setting the color also restores the alpha that a previous label's fade left at zero.
            ScoreChangeText.color = color;
            ScoreChangeText.text = value;

            // Make it scale from 0 to 1.
            ScoreChangeText.transform.localScale = Vector3.zero;
            var time = ScoreChangeAnimationTime / 2;
            // Longer texts are shrunk: 9 characters give 4.5/9 = 0.5, while 4 or fewer stay at
            // full scale.
            var targetScale = Vector2.one*Mathf.Clamp01(4.5f/value.Length);
            _tweens.Add(ScoreChangeText.transform.DOScale(targetScale, time));

            // Make it fade out.
            _tweens.Add(ScoreChangeText.DOFade(0, time).SetDelay(time).OnComplete(() =>
            {
                ScoreChangeText.gameObject.SetActive(false);
            }));
        }
        #endregion

        /// <summary>
        /// Coroutines are stopped first so Start does not leave a second timer, sound loop or
        /// selection running.
        /// </summary>
        protected void RestartGame()
        {
            StopAllCoroutines();

            // Set round counter.
            _currentRound = 0;

            // Add back all selected portrait containers.
            while (_selectedContainers.Count > 0)
            {
                var item = _selectedContainers.Pop();
                if (!_containers.Contains(item))
                {
                    _containers.Add(item);
                }
            }

            // Reuses Start, which rehides every container, resets the time for round 0 and starts
            // fresh coroutines.
            Start();
        }

        protected void ContinueGame()
        {
            // Resumes the current round with half its time and restarts the countdown, e.g. a 20
            // second round continues with 10.
            _timeLeft = Rounds[_currentRound].RoundTime/2;
            StartCoroutine(CheckTimer());
        }
    }
}
