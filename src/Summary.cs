/*
 * Drives the end-of-game summary screen. OnEnable reads the score, high score and stars from the
 * current game when there is one. It then sets up the title, rate button, rank progress,
 * leaderboard and next goal. Finally it starts the score count-up and, on a win, the star
 * sequence, both running in parallel. The high score badge fades in once the count passes
 * oldHighScore. OnDisable stops the coroutines and star tweens and hides the leaderboard.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Summary : MonoBehaviour
{
    /// <summary>
    /// Divided by singleStarAnimLength to give the Animator's AnimationSpeed: 2 / 1 = 2x with the
    /// defaults.
    /// </summary>
    private const float baseSingleStarAnimLength = 2f;

    #region public members
    public Text scoreText;
    public Text gameNameText;
    public Image newHighscoreBadge;
    public Text newHighscoreText;
    /// <summary>
    /// Preview values, replaced in OnEnable when a current game exists.
    /// </summary>
    public int starsCount = 2;
    public int score = 6400;
    public int highscore = 8000;
    /// <summary>
    /// Not read from the game in OnEnable; AnimateScore compares against whatever value it holds.
    /// </summary>
    public int oldHighScore = 8000;
    public string gameName = "Space journey";
	public GameObject[] goalStars = new GameObject[3];
	public ParametrizedTranslateText nextGoalText;
	public GameObject[] lostObjects;
	public GameObject[] wonObjects;
	public Button playButton;
	public FriendsScores scores;
    public RateScreen rateScreen;
    public Transform[] starsFill;
    public GameObject rateButtonObject;
    public RankProgress rankProgress;
    public GameOfTheDay gameOfTheDayBadge;
    public float oldRankProgress = 0f;
    /// <summary>
    /// With zero stars and lifeLost set, the lost objects show and no stars animate.
    /// </summary>
    public bool lifeLost = false;
    public Button CloseButton;
    public ShareCamera shareCamera;
    #endregion

    #region private members
    private Animator anim;
    /// <summary>
    /// Seconds per star in the score count-up, and the divisor for the animation speed.
    /// </summary>
    private float singleStarAnimLength = 1f;
    #endregion
	
    #region Mono
    public void OnEnable() 
    {
        anim = GetComponent<Animator>();
        anim.SetFloat("AnimationSpeed", baseSingleStarAnimLength / singleStarAnimLength);

        var game = IslandsManager.Instance.currentGame;
        if (game != null) 
		{
			score = game.score;
			highscore = game.highScore;
			starsCount = game.stars;
			gameName = TranslationManager.Instance.GetTranslation("games_names", game.name);
		}

        // The badge is shown even when game is null, and the play button follows the badge's
        // CanPlayGame.
        gameOfTheDayBadge.ShowBadge(game);
        playButton.interactable = gameOfTheDayBadge.CanPlayGame;

        newHighscoreBadge.gameObject.SetActive(false);

        // display title
        gameNameText.GetComponent<CustomBestFit>().SetText(gameName);
        // game may still be null here, so each use of it below is guarded.
        rateButtonObject.SetActive(game != null && !game.rated);

        // aktualizacja pozycji w rankingu - obsluga blendowania pozycji
        if (game != null)
        {
            rankProgress.Setup(game, oldRankProgress);

            scores.gameData = game;
            scores.gameObject.SetActive(true);
        }
        GetComponent<UberManagerWrapper>().PlaySound("starFirst");

        // show goal info
        bool gotThreeStars = game != null && game.stars < 3; //only display target when user got less then 3 stars
        if (gotThreeStars) 
        {
            // The current star count indexes the requirements. For example, with 1 star it shows
            // starsRequirements[1] and activates goal stars 0 and 1.
            nextGoalText.parameters = new string[]{game.starsRequirements[game.stars].ToString()};
            nextGoalText.TranslationChanged();

            for(int i = 0; i < goalStars.Length; ++i)
                goalStars[i].SetActive(i <= game.stars);
        }

        // The whole goal block is hidden when there is no next goal.
        UnityQuery.GameObjects.GetParent(nextGoalText.gameObject).SetActive(gotThreeStars);

        StartCoroutine(AnimateScore(starsCount, score));

        // Counts as a win whenever any star was earned or no life was lost.
        if (starsCount > 0 || !lifeLost)
        {
            SetObjectsActive(wonObjects, true);
            SetObjectsActive(lostObjects, false);
            StartCoroutine(AnimateStars(starsCount));
        }
        else
        {
            SetObjectsActive(wonObjects, false);
            SetObjectsActive(lostObjects, true);
        }
    }
	
	private void SetObjectsActive(GameObject[] objects, bool active)
	{
		foreach(GameObject go in objects)
            go.SetActive(active);
	}

    public void RateGame()
    {
        StartCoroutine(ShowRating());
    }

    /// <summary>The share button's call: the share camera's picture of this game's score.</summary>
    public void ShareScore()
    {
        shareCamera.ShareScore(scores.gameData, score);
    }

    /// <summary>
    /// Steps the rate screen's enumerator once per frame, then hides the rate button if the game is
    /// now rated.
    /// </summary>
    private IEnumerator ShowRating()
    {
        var action = rateScreen.Show(IslandsManager.Instance.currentGame);
        while (action.MoveNext())
            yield return null;

        rateButtonObject.SetActive(!IslandsManager.Instance.currentGame.rated);
    }

    private IEnumerator AnimateScore(int _starsCount, int _achievedScore)
    {
        float t = 0f;
        // For example, 2 stars and 6400 points last max(2, 1.5) = 2 s, while 0 stars and 50 points
        // last max(0, 0.1) = 0.1 s.
        float animTime = Mathf.Max(_starsCount*singleStarAnimLength, (_achievedScore) > 100 ? singleStarAnimLength*1.5f : 0.1f);
        bool highScoreInvoked = false;

        int currentScore = 0;
        scoreText.DOKill();
        scoreText.color = Color.black;
        // The text turns red for no stars, dark green otherwise, during the last 20%: at 2 s, that
        // is a 0.4 s fade after 1.6 s.
        scoreText.DOColor(_starsCount == 0 ? Color.red : new Color(0, 0.2f, 0), animTime * 0.2f).SetDelay(animTime * 0.8f);
        while (t <= animTime)
        {
            t += Time.deltaTime;
            currentScore = Mathf.RoundToInt(Utils.Interpolate(0, _achievedScore, t / animTime, Utils.InterpolationFunction.InverseQuadratic));
            SetScoreText(currentScore);

            // Starts the badge once, on the first frame where the displayed count exceeds
            // oldHighScore.
            if (!highScoreInvoked && (currentScore > oldHighScore))
            {
                highScoreInvoked = true;
                StartCoroutine(AnimateHighscoreBadge());
            }
            yield return new WaitForEndOfFrame();
        }

        // The loop's last value is interpolated, so the exact score is written at the end.
        SetScoreText(_achievedScore);
    }

    private void SetScoreText(int score)
    {
        // Zero is special-cased because '#' placeholders print nothing for it; 6400 becomes "6
        // 400".
        scoreText.text = TranslationManager.Instance.GetTranslationFormat("minigames", "score", score == 0 ? "0" : score.ToString("### ###"));
    }

    private IEnumerator AnimateHighscoreBadge()
    {
        newHighscoreText.text = TranslationManager.Instance.GetTranslation("summary", "highscore");
        newHighscoreBadge.gameObject.SetActive(true);
        var c = newHighscoreBadge.color;
        c.a = 0f;
        newHighscoreBadge.color = c;

        float t = 0f;
        float animTime = 0.6f;
        // Alpha is set from the time before each increment, so it rises from 0 towards 1 over 0.6
        // s.
        while (t < animTime)
        {
            c.a = Mathf.Lerp(0f, 1f, t / animTime);
            newHighscoreBadge.color = c;
            t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Resets every fill to zero scale, then handles stars 1 to count. Each star plays the "starN"
    /// animator state and a sound, and scales its fill up over 1/singleStarAnimLength s. count must
    /// not exceed starsFill.Length.
    /// </summary>
    private IEnumerator AnimateStars(int count)
    {
        foreach (var starfill in starsFill)
            starfill.localScale = Vector3.zero;

        for (int i = 1; i < count + 1; ++i)
        {
            string animName = "star" + i;
            var fill = starsFill[i - 1];

            int layerIndex = anim.GetLayerIndex(animName);

            GetComponent<UberManagerWrapper>().StopSound();
            // The first and second stars get their own sound; every later star uses starThird.
            if (i == 1)
                UberManager.Instance.PlayUISound("starFirst");
            else if (i == 2)
                UberManager.Instance.PlayUISound("starSecond");
            else
                UberManager.Instance.PlayUISound("starThird");

            anim.Play(animName);

            fill.DOScale(1f, 1f / singleStarAnimLength).SetEase(Ease.OutSine);

            // Waits a frame so the state just started is current before its length is read.
            yield return new WaitForEndOfFrame();

            AnimatorStateInfo animInfo = anim.GetCurrentAnimatorStateInfo(layerIndex);
            yield return new WaitForSeconds(animInfo.length);
        }
    }

    /// <summary>
    /// Computes t(2 - t); for example, 0.5 gives 0.75.
    /// </summary>
    private float easeOutQuad(float t)
    {
        return -1f * t * (t - 2);
    }

    private float easeOutCubic(float t)
    {
        // Computes (t - 1)^3 + 1; for example, 0.5 gives 0.875.
        t--;
        return 1f * (t * t * t + 1f);
    }

    private void SetObjectsState(GameObject[] objects, bool active)
    {
        foreach (var o in objects)
            o.SetActive(active);
    }

    /// <summary>
    /// Stopping the coroutines means a re-enable restarts every animation from scratch.
    /// </summary>
    public void OnDisable()
    {
        StopAllCoroutines();
        foreach (var starfill in starsFill)
        {
            starfill.DOKill();
        }
        scores.gameObject.SetActive(false);
    }
    #endregion
}
