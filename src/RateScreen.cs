/*
 * Runs a rating screen for one game with fun and difficulty scrollbars. Show is a coroutine that
 * finishes once the object is deactivated, which Close does. Scrollbar handlers play a sound and
 * swap a translated label when a value moves, and the first rating reveals the rate button. Rate
 * logs both scores as analytics events, records the rating and closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;



public class RateScreen : MonoBehaviour {

    public Scrollbar funScrollbar;
    public Scrollbar difficultyScrollbar;
    public GameObject disabledObject;
    public GameObject rateButton;
    public GameObject challengeHandle;
    public GameObject funHandle;
    public TranslateText translationsChallenge;
    public TranslateText translationsFun;
    public string audioName;

    IslandsManager.GameData game;
    float lastChallengeValue;
    float lastFunValue;

    /// <summary>
    /// Keeps the game for Rate and stores the difficulty value so a callback with that same value
    /// stays silent.
    /// </summary>
    public IEnumerator Show(IslandsManager.GameData game) {
        this.game = game;
        lastChallengeValue = difficultyScrollbar.value;
        disabledObject.SetActive(true);
        rateButton.SetActive(false);
        gameObject.SetActive(true);

        //wait for screen to be hidden
        while (gameObject.activeSelf) {
            yield return null;
        }
    }

    public void Close() {
        gameObject.SetActive(false);
    }

    public void RatingChanged() {
        disabledObject.SetActive(false);
        rateButton.SetActive(true);
    }

    /// <summary>
    /// Id 0 is the difficulty scrollbar and 1 the fun one; a callback without a change in value
    /// plays nothing.
    /// </summary>
    public void RatingCheckerHandle(int id) {
        if (id == 0) {
            if (difficultyScrollbar.value != lastChallengeValue) {
                UberManager.Instance.PlayUISound(audioName);
                lastChallengeValue = difficultyScrollbar.value;
                // The value maps back to a step index: with five steps, 0.5 times 4 gives 2 and
                // the key difficulty2.
                translationsChallenge.entry = "difficulty" + (difficultyScrollbar.value * (difficultyScrollbar.numberOfSteps - 1)).ToString(); ;
                translationsChallenge.TranslationChanged();  
            }
        } else if (id == 1) {
            if (funScrollbar.value != lastFunValue) {
                UberManager.Instance.PlayUISound(audioName);
                lastFunValue = funScrollbar.value;
                translationsFun.entry = "fun" + (funScrollbar.value * (funScrollbar.numberOfSteps - 1)).ToString();
                translationsFun.TranslationChanged();
            }
        }
    }

    public void RatingSound(string soundtype) {
        UberManager.Instance.PlayUISound(soundtype);
    }

    public void Rate() {
        var tracker = GoogleAnalyticsV4.instance;
        if (tracker != null) {
            string category = game.island.name;
            string action = game.name;
            // Scores are truncated tenths: with five steps the values 0, 0.25, 0.5, 0.75 and 1
            // give 0, 2, 5, 7 and 10.
            int score = (int)(funScrollbar.value * 10);
            tracker.LogEvent(new EventHitBuilder()
                .SetEventCategory("Fun Rating")
                .SetEventAction(category)
                .SetEventLabel(action)
                .SetCustomDimension(1, score.ToString())
                .SetEventValue(score));

            score = (int)(difficultyScrollbar.value * 10);
            tracker.LogEvent(new EventHitBuilder()
                .SetEventCategory("Challenge Rating")
                .SetEventAction(category)
                .SetEventLabel(action)
                .SetCustomDimension(1, score.ToString())
                .SetEventValue(score));

            // Without an analytics tracker the game is not marked rated or saved and no
            // achievement unlocks, yet Close still runs.
            game.rated = true;
            IslandsManager.Instance.SaveData();

            //Social rate game
            OnlineAchievements.Instance.UnlockAchievement((int)OnlineAchievements.Achievement.MinigameRate);
        }

        Close();
    }
}
