/*
 * The popup shown before starting a minigame. ShowPopup stores the game data, fills in the name,
 * high score, stars, rank, friends' scores, bundle status, game-of-the-day badge and next-star
 * goal, then animates in. While enabled, it listens for score synchronization and refreshes the
 * score and stars when this game's island is included. StartGame either loads the scene directly
 * or first requires a finished reward video. The scene loads with the tutorial flag taken from the
 * toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Advertisements;
using System.Linq;
using System.Collections.Generic;
using UnityQuery;

public class PreGamePopup : MonoBehaviour
{
    public Text HighScoreText;
    public Text GameName;
    public Image[] Stars;
    public Button playButton;
    public ParticleSystem StarsParticles;
    public FriendsScores scores;
    public RankProgress rankProgress;
    public BundleStatusDisplay bundleStatus;
    public ToggleObject tutorialToggle;
    public GameOfTheDay gameOfTheDayBadge;
    public ParametrizedTranslateText goalText;

    public GameObject[] goalStars = new GameObject[3];

    private IslandsManager.GameData gamedata;
    private Transform childTransform;
    private string sceneName;

    private void Awake()
    {
        // The first child is the panel passed to the show and hide animations.
        childTransform = transform.GetChild(0);
    }

    public void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so a hidden popup receives no synchronization
        // callbacks.
        SocialManager.Instance.OnPlayerScoresSynchronized += OnPlayerScoresSynchronized;
    }

    public void OnDisable()
    {
        SocialManager.Instance.OnPlayerScoresSynchronized -= OnPlayerScoresSynchronized;
    }

    /// <summary>
    /// Callback method called after succesfull score keys synchronization. If opened game
    /// is same as synchronized then everything will be refreshed.
    /// </summary>
    private void OnPlayerScoresSynchronized(List<string> islands)
    {
        if (gameObject.activeSelf && gamedata != null)
        {
            // Refreshes only when the synchronized islands include this game's island.
            if (islands.Contains(gamedata.island.name))
            {
                SetupContent();
            }
        }
    }

    /// <summary>
    /// Parse gamedata and fill popup with data
    /// </summary>
    private void SetupContent()
    {
        // For example, 12345 is shown as "12 345".
        HighScoreText.text = gamedata.highScore.ToString("### ###");

        StarsParticles.enableEmission = false;
        if (gamedata.totalStars > 0)
        {
            StarsParticles.enableEmission = true;
            // The animator state name is built from the star count; for example, 2 stars plays
            // "stars_23".
            StarsParticles.gameObject.GetComponent<Animator>().Play("stars_" + gamedata.totalStars + "3");
        }
        else
        {
            StarsParticles.enableEmission = false;
        }

        // Star i is shown when more than i stars are earned, so 2 stars show Stars[0] and
        // Stars[1].
        for (int i = 0; i < Stars.Length; i++)
            Stars[i].gameObject.SetActive(gamedata.totalStars > i);
    }

    /// <summary>
    /// Opens popup with animation
    /// </summary>
    public void ShowPopup(string sceneName, IslandsManager.GameData data)
    {
        gameObject.SetActive(true);

        AnimationHelper.ShowPopupWithAnim(GetComponent<Image>(), new[] { childTransform.gameObject });

        // gamedata must be set before SetupContent, which reads it.
        gamedata = data;

        GameName.GetComponent<CustomBestFit>().SetText(TranslationManager.Instance.GetTranslation( TranslationManager.DefinedTranslationGropus.GameNames, data.name) );
        this.sceneName = sceneName;

        SetupContent();

        // The tutorial is preselected on a first play; LoadGame passes this toggle's value to the
        // scene load.
        tutorialToggle.Selected = !data.alreadyPlayed;

        rankProgress.Setup(data, data.RankProgess);

        scores.gameData = data;
        scores.gameObject.SetActive(true);

        bundleStatus.SetStatus(data);

        // if Game of the Day badge is displayed, make sure needed data is present
        gameOfTheDayBadge.ShowBadge(data);

        // if we have to watch video ad to play a game, disable play button until the ad is watched
        playButton.interactable = gameOfTheDayBadge.CanPlayGame;


        var scoresTransform = scores.transform;
        scoresTransform.localScale = Vector3.zero;
        // Friends' scores grow from zero to full size over the popup show duration.
        scoresTransform.DOScale(Vector3.one, PlayerManager.Instance.PopupShowDuration).SetEase(Ease.OutCirc);

        bool notAllStarsGained = data.totalStars < 3;
        if (notAllStarsGained)
        {
            // The requirement for the next star is indexed by the stars already earned; for
            // example, with 1 star, starsRequirements[1] is shown.
            goalText.parameters = new[] { data.starsRequirements[data.totalStars].ToString() };
            goalText.TranslationChanged();

            for (int i = 0; i < goalStars.Length; i++)
            {
                // Shows totalStars + 1 goal stars; for example, 1 earned star activates
                // goalStars[0] and goalStars[1].
                goalStars[i].SetActive(i <= data.totalStars);
            }
        }

        // The goal panel is hidden once all 3 stars are earned.
        goalText.gameObject.GetParent().SetActive(notAllStarsGained);
    }


    /// <summary>
    /// Hides popup with animation
    /// </summary>
    public void ClosePopup()
    {
        AnimationHelper.HidePopupWithAnim(GetComponent<Image>(), new[] { childTransform.gameObject, scores.gameObject }).OnComplete(() =>
        {
            // The objects are deactivated only after the hide animation completes.
            gameObject.SetActive(false);
            scores.gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// Starts game that popup is about.
    /// </summary>
    public void StartGame()
    {
        if (gameOfTheDayBadge.HasToWatchAd)
        {
            AdManager.Instance.ShowRewardVideo(result =>
            {
                // Only a finished video starts the game; any other result leaves the popup open.
                if (result == ShowResult.Finished)
                {
                    LoadGame();
                }
            });

        }
        else
        {
            LoadGame();
        }
    }

    private void LoadGame()
    {
        SceneManager.Instance.LoadMinigame(
            gamedata, this.sceneName, Minigame.GameToScreenOrientation(gamedata.orientation), tutorialToggle.Selected);
    }
}
