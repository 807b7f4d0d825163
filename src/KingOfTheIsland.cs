/*
 * Drives a per-island "king" popup that shows whether the signed-in player holds the top score,
 * another player does, no one does, or the player is signed out. Show records the island and
 * enables the object, whose OnEnable runs UpdateStatus; that reads SocialManager's king scores,
 * waiting a frame at a time while a download runs, and picks a KingOfIslandState. SetState then
 * toggles the object groups and content panel for that state and fills in its texts, avatars,
 * reward button and sync controls. Sync sends high scores, reloads king scores and calls
 * UpdateStatus again, and currentIsland and kingScores are shared by all of these steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using ServerSDK;
using UnityEngine;
using UnityQuery;
using UnityEngine.UI;

public class KingOfTheIsland : MonoBehaviour
{
    [Header("There is no King")]
    public ParametrizedTranslateText NoKingProgressText;
    public GameObject NoKingSyncContent;
    public Button NoKingSyncButton;
    public Animator NoKingSyncIdicator;
    
    [Header("Player is King")]
    public Text rewardText;
    public ParametrizedTranslateText durationText;
    public ParametrizedTranslateText competitorsText;
    public ParametrizedTranslateText totalKingTime;
    public TranslateText kingRewardText;
    public Button kingRewardButton;

    public Text PlayerNameText;
    public Image PlayerAvatar;
    public GameObject CollectObject;
    public GameObject SyncObject;
    public Button SyncButtonKing;
    public Animator KingSyncIndicator;
    
    [Header("Other King")]
    public Text OtherKingRankText;
    public Text OtherKingScoreDiffText;
    public Text OtherKingNameText;
    public Text OtherKingPlayerNameText;
    public ParametrizedTranslateText OtherKingPlayerNotRankedText;
    public GameObject OtherKingSyncContent;
    public Button OtherKingSyncButton;
    public Animator OtherKingSyncIndicator;
    public Image OtherKingPlayerAvatar;
    public Image OtherKingAvatar;
    
    public GameObject infoText;
    public GameObject[] kingObjects;
    public GameObject[] otherKingObjects;
    public GameObject[] notLoggedObjects;
    public GameObject[] noKingObjects;
    public GameObject[] downloadingKingObjets;
    public GameObject otherKingPlayerRanked;
    public GameObject otherKingPlayerNotRanked;
    public Sprite[] defaultAvatars;
    public GameObject[] popupContents;
    public FriendsScores friendsScores;

    /// <summary>
    /// Maps each state to the objects shown only in that state; SetState reads it, so it must be
    /// built in Awake before any state is applied.
    /// </summary>
    Dictionary<KingOfIslandState, GameObject[]> mPopupObjects;

    /// <summary>
    /// Last state applied, starting at the enum's default value; it selects which sync button and
    /// indicator Sync uses and which popupContents entry SetState hides.
    /// </summary>
    KingOfIslandState mState;
    GameObject mContent;

    string currentIsland;
    SocialManager.KingScores kingScores;

    void Awake()
    {
        mPopupObjects = new Dictionary<KingOfIslandState, GameObject[]>
        {
            {KingOfIslandState.NotLogged, notLoggedObjects},
            {KingOfIslandState.OtherKing, otherKingObjects},
            {KingOfIslandState.King, kingObjects},
            {KingOfIslandState.NoKing, noKingObjects},
            {KingOfIslandState.DownloadingResults, downloadingKingObjets}
        };

        // The first child is the panel that ShowPopupWithAnim and HidePopupWithAnim animate in and
        // out.
        mContent = transform.GetChild(0).gameObject;
    }

    void Start()
    {
        // Unity runs this after the first OnEnable, so it reapplies whatever state mState holds,
        // which UpdateStatus may already have set.
        SetState(mState);
    }
    
    public void OnEnable()
    {
        AnimationHelper.ShowPopupWithAnim(GetComponent<Image>(), new[] {mContent});
        UpdateStatus();
    }
    
    public void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Show(string island)
    {
        // Scores are only requested when online, and the null callback means this method does not
        // wait for them; UpdateStatus handles a download still in progress.
        var social = SocialManager.Instance;
        if (social.CurrentLoginStatus == SocialManager.LoginStatus.Online)
        {
            social.LoadKingScoresIfNecessary(island, null);
        }
        
        friendsScores.gameData = null;
        friendsScores.islandName = island;
        friendsScores.gameObject.SetActive(true);
        // currentIsland must be set before the SetActive below, because activating the object runs
        // OnEnable and UpdateStatus, which read it.
        currentIsland= island;

        gameObject.SetActive(true);
    }

    public void ClosePopup()
    {
        // Stops any download wait or sync coroutine before hiding, so none of them calls
        // UpdateStatus on the closing popup.
        StopAllCoroutines();
        AnimationHelper.HidePopupWithAnim(GetComponent<Image>(), new[] {mContent})
            .OnComplete(() =>
            {
                friendsScores.gameObject.SetActive(false);
                gameObject.SetActive(false);
            });
    }

    public void FBStatusChanged()
    {
        friendsScores.FBStatusChanged();
        UpdateStatus();
        UpdateMainUI();
    }

    public void UpdateStatus()
    {
        var social = SocialManager.Instance;

        // Any login status other than NotLoggedIn counts as signed in here and goes on to read
        // king scores.
        if (social.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn)
        {
            if (social.IsKingScoresDownloading)
            {
                // Returns without setting a state; the coroutine polls each frame and calls this
                // method again once the download ends.
                StartCoroutine(WaitForKingScoresDownload());
                return;
            }
            
            kingScores = social.GetIslandKingScores(currentIsland);
            // A null result and an empty score list both lead to the NoKing state.
            if (kingScores != null && kingScores.scores.Count > 0)
            {
                // Entry 0 of the score list is treated as the king and compared with the current
                // user.
                var kingUser = kingScores.scores[0].user;
                if (kingUser == social.CurrentUser)
                {
                    SetState(KingOfIslandState.King);
                }
                else
                {
                    SetState(KingOfIslandState.OtherKing);
                }
            }
            else
            {
                SetState(KingOfIslandState.NoKing);
            }
        }
        else
        {
            SetState(KingOfIslandState.NotLogged);
        }
    }

    public void ToggleInfo()
    {
        // Flips the info panel between shown and hidden on each call.
        infoText.SetActive(!infoText.activeSelf);
    }
    
    #region private

    void SetState(KingOfIslandState newState)
    {
        // Keys are ordered so the new state's group comes last; an object listed under both the
        // old and new state is turned off and then back on, ending active. OrderBy is stable, so
        // the other groups keep dictionary order.
        foreach (var s in mPopupObjects.Keys.OrderBy(s => s == newState ? 1 : 0))
        {
            foreach (var items in mPopupObjects[s])
            {
                items.SetActive(s == newState);
            }
        }

        // popupContents is indexed by the enum's integer value, so it needs an entry for every
        // state; when two states share the same panel, nothing is toggled.
        var oldContent = popupContents[(int)mState];
        var newContent = popupContents[(int)newState];
        if (oldContent != newContent)
        {
            oldContent.SetActive(false);
            newContent.SetActive(true);
        }
        
        var social = SocialManager.Instance;
        var user = social.CurrentUser;
        
        switch (newState)
        {
            case KingOfIslandState.King:
                var now = PlayerManager.Instance.UtcNow;
                // The king is counted in totalPlayers, so 5 players give 4 rivals, and that count
                // drives both the competitors text and the reward value.
                var totalRivals = kingScores.totalPlayers - 1;

                var kingData = social.GetIslandKingStats(currentIsland);
                competitorsText.parameters = new[] {totalRivals.ToString()};
                competitorsText.TranslationChanged();
                // TimeSpan.Days counts whole days only: 2 days 23 hours between kingSince and
                // lastKingValidation shows as 2.
                totalKingTime.parameters = new[] {((kingData.lastKingValidation - kingData.kingSince).Days).ToString()};
                totalKingTime.TranslationChanged();
                PlayerNameText.SetTextSafe(user.name);
                StartCoroutine(SetAvatar(PlayerAvatar, user));

                // This flag comes from Utils.HasDayChanged between now and the last king
                // validation; when it is set, the collect area is hidden and the sync area is
                // shown instead.
                var madeKingToday = Utils.HasDayChanged(now, kingData.lastKingValidation);
                var reward = social.GetKingRewardValue(totalRivals);
                // The reward can be collected only when it is positive, the day has changed since
                // the last collection, and the validation flag above is not set.
                if (reward > 0 && Utils.HasDayChanged(now, kingData.lastRewardCollected) && !madeKingToday)
                {
                    SetKingRewardButtonActive(true);
                    // Old listeners are cleared first so that repeated SetState calls do not stack
                    // handlers, each of which would add the gold again on a single click.
                    kingRewardButton.onClick.RemoveAllListeners();
                    kingRewardButton.onClick.AddListener(() =>
                    {
                        GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("Gold gift").SetEventAction("King").SetEventLabel(currentIsland).SetEventValue(reward));
                        UberManager.Instance.PlayUISound("clickDefault");
                        PlayerManager.Instance.AddGold(reward);
                        // Recording the collection time and saving makes the day check above fail
                        // until the day changes again; the button is disabled at once, while the
                        // reward text stays visible.
                        kingData.lastRewardCollected = PlayerManager.Instance.UtcNow;
                        SocialManager.Instance.SaveData();
                        SetKingRewardButtonActive(false, reward > 0);
                        kingRewardText.entry = "comeback";
                        kingRewardText.TranslationChanged();
                        UpdateMainUI();
                    });
                    kingRewardText.entry = "collectreward";
                }
                else
                {
                    SetKingRewardButtonActive(false, reward > 0);
                    // A zero or negative reward selects the morefriends text; a positive reward
                    // that cannot be collected yet selects comeback.
                    kingRewardText.entry = reward > 0 ? "comeback" : "morefriends";
                    if (madeKingToday)
                    {
                        // Whenever the sync area is shown, the king sync button is re-enabled and
                        // its indicator stops animating.
                        SyncButtonKing.interactable = true;
                        KingSyncIndicator.SetBool("syncing", false);
                    }
                }
                
                CollectObject.SetActive(!madeKingToday);
                SyncObject.SetActive(madeKingToday);
                // A reward of 50 displays as "+50".
                rewardText.text = string.Format("+{0}", reward);
                kingRewardText.TranslationChanged();
                break;
            
            case KingOfIslandState.OtherKing:
                // UpdateStatus only selects OtherKing when the score list has at least one entry,
                // so index 0 exists here.
                var kingScore = kingScores.scores[0];
                var king = kingScores.scores[0].user;
                
                // A null king user shows the translated deleted-friend text instead of a name and
                // score.
                if (king != null)
                {
                    OtherKingNameText.SetTextSafe(string.Format("{0}\n{1}", king.name, kingScore.score));
                }
                else
                {
                    OtherKingNameText.SetTextSafe(TranslationManager.Instance.GetTranslation("facebook", "deleted_friend"));
                }

                // The player's avatar and the king's avatar load in separate coroutines; SetAvatar
                // uses a default sprite when the user is null.
                StartCoroutine(SetAvatar(OtherKingPlayerAvatar, user));
                StartCoroutine(SetAvatar(OtherKingAvatar, kingScore.user));
                
                var playerRanked = false;
                // Finds the current player's entry by id; with the player at 800 and the king at
                // 1000, the difference shows as -200 next to the player's rank.
                foreach (var score in kingScores.scores)
                {
                    if (score.userId == user.id)
                    {
                        var diff = score.score - kingScore.score;
                        OtherKingScoreDiffText.text = diff.ToString();
                        OtherKingRankText.text = string.Format("{0}.", score.rank);
                        OtherKingPlayerNameText.SetTextSafe(string.Format("{0}\n{1}", user.name, score.score));

                        playerRanked = true;
                        break;
                    }
                }

                if (!playerRanked)
                {
                    // An unranked player sees how many of the island's games still have no high
                    // score; when that count is 0, the sync content is shown instead so scores can
                    // be sent.
                    var gamesToBeat = GetGameToPlay();
                    OtherKingRankText.text = "#";
                    if (gamesToBeat > 0)
                    {
                        OtherKingPlayerNotRankedText.parameters = new []{gamesToBeat.ToString()};
                        OtherKingPlayerNotRankedText.TranslationChanged();
                    }
                    else
                    {
                        OtherKingSyncButton.interactable = true;
                        OtherKingSyncIndicator.SetBool("syncing", false);
                    }
                    OtherKingPlayerNotRankedText.gameObject.SetActive(gamesToBeat > 0);
                    OtherKingSyncContent.SetActive(gamesToBeat == 0);
                }

                otherKingPlayerRanked.SetActive(playerRanked);
                otherKingPlayerNotRanked.SetActive(!playerRanked);

                break;

            case KingOfIslandState.NoKing:
                // Same rule as the unranked case: a positive count of unplayed games is shown as
                // progress text, and a count of 0 shows the enabled sync button.
                var showProgress = GetGameToPlay();
                if (showProgress > 0)
                {
                    NoKingProgressText.parameters = new []{showProgress.ToString()};
                    NoKingProgressText.TranslationChanged();
                }
                else
                {
                    NoKingSyncButton.interactable = true;
                    NoKingSyncIdicator.SetBool("syncing", false);
                }
                
                NoKingProgressText.gameObject.SetActive(showProgress > 0);
                NoKingSyncContent.SetActive(showProgress == 0);
                break;
        }

        // Stored last so that the popupContents lookup above still sees the previous state.
        mState = newState;
    }
    
    /// <summary>
    /// When rewardTextActive is null, the reward text follows the button; passing false and true
    /// disables the button but keeps the parent of rewardText visible.
    /// </summary>
    void SetKingRewardButtonActive(bool active, bool? rewardTextActive = null)
    {
        kingRewardButton.interactable = active;
        rewardText.gameObject.GetParent().SetActive(rewardTextActive ?? active);
    }
    
    /// <summary>
    /// Asks the MainMap on the object tagged MainUI to refresh its UI; does nothing when no such
    /// object or component is found.
    /// </summary>
    static void UpdateMainUI()
    {
        var mainUI = GameObject.FindGameObjectWithTag("MainUI");
        if (mainUI != null)
        {
            var mainMap = mainUI.GetComponent<MainMap>();
            if (mainMap != null)
            {
                mainMap.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Counts the island's games whose high score is 0 or below; high scores of 0, 120 and 0 give
    /// 2.
    /// </summary>
    int GetGameToPlay()
    {
        var result = 0;
        var islandData = IslandsManager.Instance.GetIslandData(currentIsland);
        foreach (var targetGameData in islandData.games.Values)
        {
            if (targetGameData.highScore <= 0)
                result++;
        }
        return result;
    }
    
    /// <summary>
    /// Sets a default sprite at once, indexed by the user's gender, then replaces it with the real
    /// avatar if one exists or can be loaded; a null user gets defaultAvatars[2].
    /// </summary>
    IEnumerator SetAvatar(Image targetImage, SocialUser user)
    {
        if (user == null)
        {
            targetImage.sprite = defaultAvatars[2];
            yield break;
        }
        
        targetImage.sprite = defaultAvatars[(int)user.gender];
        if (user.HasAvatar)
        {
            var avatar = user.Avatar;
            if (avatar == null)
            {
                // The loader is stepped one frame at a time inside this coroutine rather than
                // started separately, so stopping this popup's coroutines also stops the load.
                var loadingAction = user.LoadAvatar();
                while (loadingAction.MoveNext())
                {
                    yield return null;
                }
                avatar = user.Avatar;
            }
            
            if (avatar != null)
            {
                // Pixels per unit is width/175, so the sprite is always 175 units wide; a
                // 350-pixel texture gets 2 pixels per unit.
                var avatarSprite = Sprite.Create(avatar, new Rect(0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f), avatar.width / 175f);
                targetImage.sprite = avatarSprite;
            }
        }
    }

    public void InviteFriends()
    {
        SocialManager.Instance.InviteFriends(null);
    }
    
    IEnumerator WaitForKingScoresDownload()
    {
        var social = SocialManager.Instance;
        while (social.IsKingScoresDownloading)
        {
            yield return null;
        }
        UpdateStatus();
    }
    
    /// <summary>
    /// UsedImplicitly tells JetBrains analysis that the method is referenced from outside code,
    /// such as a UI event.
    /// </summary>
    [UsedImplicitly]
    public void Sync()
    {
        StartCoroutine(SyncKingScores());
    }

    /// <summary>
    /// NotLogged, NoKing and DownloadingResults all fall through to the default and use the no-king
    /// controls.
    /// </summary>
    Button GetCurrentSyncButton()
    {
        switch (mState)
        {
            case KingOfIslandState.OtherKing:
                return OtherKingSyncButton;
            case KingOfIslandState.King:
                return SyncButtonKing;
            default:
                return NoKingSyncButton;
        }
    }
    
    Animator GetCurrentSyncIndicator()
    {
        switch (mState)
        {
            case KingOfIslandState.OtherKing:
                return OtherKingSyncIndicator;
            case KingOfIslandState.King:
                return KingSyncIndicator;
            default:
                return NoKingSyncIdicator;
        }
    }

    /// <summary>
    /// The button and indicator are captured once at the start, so the same ones are restored at
    /// the end even if mState changes in the meantime.
    /// </summary>
    IEnumerator SyncKingScores()
    {
        var syncButton = GetCurrentSyncButton();
        var loadingIndicator = GetCurrentSyncIndicator();
        syncButton.interactable = false;
        loadingIndicator.SetBool("syncing", true);
        
        var socialManager = SocialManager.Instance;
        var working = true;
        // The return value says whether a send was started; only then does the coroutine wait for
        // the callback to clear working.
        if (socialManager.SendAllHighScores(response => { working = false; }))
        {
            while (working)
            {
                yield return null;
            }
        }

        // A new load is started only when none is running, so a download already under way is
        // waited on instead of being duplicated.
        if (!socialManager.IsKingScoresDownloading)
        {
            socialManager.LoadKingScores((result, error) => { }, null); 
        }

        while (socialManager.IsKingScoresDownloading)
        {
            yield return null;
        }

        syncButton.interactable = true;
        loadingIndicator.SetBool("syncing", false);
        // Re-evaluates the state with the fresh scores, which may move the player between King,
        // OtherKing and NoKing.
        UpdateStatus();
    }
    
    #endregion
}
