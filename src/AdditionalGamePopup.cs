/*
 * Runs a popup for one additional game chosen from a button, showing its purchase state, a dated
 * title, a free-play countdown, play buttons and a list of other players who scored in it.
 * SelectGame stores the chosen button in activeGame and calls RefreshState, which rebuilds the UI
 * from that game's data. Every later action reads activeGame, so a successful SelectGame must come
 * first. Play, PlayDemo and Purchase lead to StartGame or to the BuyGame coroutine, which step
 * nested message-box and shop coroutines by hand with MoveNext, one step per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityQuery;

public class AdditionalGamePopup : MonoBehaviour
{
    [Header("Game info")]
    public Text gameTitle;
    public TranslateText gameDescription;
    public GameObject iconPlace;

    [Header("Buy data")]
    public GameObject buyObject;
    public Text priceText;

    [Header("Play data")]
    public GameObject playObject;
    public GameObject demoPlayObject;
    public GameObject disabledPlay;
    public TextTimer timer;

    [Header("Played by")]
    public GameObject loginObject;
    public GameObject beFirstObject;
    public GameObject inviteObject;
    public GameObject playersListObject;
    public GameObject playerPrefab;
    public Sprite[] defaultAvatars;

    /// <summary>
    /// Caps how many player entries RefreshState spawns through Take; a value of 0 spawns none
    /// while the list object is still turned on.
    /// </summary>
    public int maxPlayedUsers = 5;

    /// <summary>
    /// Set only by SelectGame and dereferenced without a null check by the other methods.
    /// </summary>
    private AdditionalGameButton activeGame;

    /// <summary>
    /// Filled by AddPlayedUser; RefreshState destroys these entries and clears the list before it
    /// builds new ones, so a refresh never stacks duplicates.
    /// </summary>
    private readonly List<GameObject> playedUserObjects = new List<GameObject>();

    #region State methods
    /// <summary>
    /// Returns true only when a different, active game becomes selected. Selecting the same game
    /// again just refreshes and returns false, and an inactive game keeps the previous selection
    /// and UI unchanged.
    /// </summary>
    public bool SelectGame(AdditionalGameButton game)
    {
        if (activeGame != game)
        {
            if (!game.IsGameActive)
            {
                return false;
            }

            activeGame = game;
            //CLEAR ICON
            foreach (GameObject child in iconPlace.GetChildren())
            {
                // Destroy takes effect at the end of the frame, so the old icon still exists while
                // the new one is added below.
                Destroy(child);
            }
            //INSERT NEW ICON
            GameObject icon = Instantiate(activeGame.iconObject);
            icon.SetParent(iconPlace, false);
            RefreshState();
            return true;
        }
        RefreshState();
        return false;
    }

    /// <summary>
    /// Hides the countdown's parent, the same object RefreshState shows when free time remains.
    /// </summary>
    public void TimerEnded()
    {
        timer.gameObject.GetParent().SetActive(false);
    }

    /// <summary>
    /// Takes the same path as Play: whether a game starts depends only on lives and CanPlay in
    /// StartGame.
    /// </summary>
    public void PlayDemo()
    {
        StartGame();
    }

    public void Play()
    {
        StartGame();
    }

    public void Purchase()
    {
        ShopManager.GameProduct purchase = activeGame.GameData.Purchase;
        // A game with no product has nothing to buy, so the click does nothing.
        if (purchase == null)
        {
            return;
        }

        StartCoroutine(BuyGame(purchase));
    }
    #endregion

    /// <summary>
    /// Confirmation keeps the last MessageBox.Buttons value the box yields, so closing without one
    /// counts as No. Succeed and ErrorAlreadyBought both report success; ErrorNotEnoughGold leaves
    /// resultAction null and hands off to ShowShop, so no refresh happens here.
    /// </summary>
    IEnumerator BuyGame(ShopManager.GameProduct purchase)
    {
        MainUI mainUI = GetMainUI();

        IEnumerator msgBox = mainUI.messageBox.ShowMessageBox("shop",
                                "want_to_buy", MessageBox.Buttons.Yes | MessageBox.Buttons.No);
        bool confirmed = false;
        // Each MoveNext advances the message box one step, and yielding null spreads the steps
        // over frames.
        while (msgBox.MoveNext())
        {
            if (msgBox.Current is MessageBox.Buttons)
            {
                confirmed = (MessageBox.Buttons) msgBox.Current == MessageBox.Buttons.Yes;
            }
            yield return null;
        }
        if (confirmed)
        {
            IEnumerator resultAction = null;
            ShopManager.GameProduct.BuyResult result = purchase.Buy();
            switch (result)
            {
                case ShopManager.GameProduct.BuyResult.Succeed:
                case ShopManager.GameProduct.BuyResult.ErrorAlreadyBought:
                    resultAction = mainUI.messageBox.ShowMessageBox("shop",
                        "buy_ok", MessageBox.Buttons.OK);
                    break;
                case ShopManager.GameProduct.BuyResult.Error:
                case ShopManager.GameProduct.BuyResult.ErrorProductInactive:
                    resultAction = mainUI.messageBox.ShowMessageBox("shop",
                        "buy_error", MessageBox.Buttons.OK);
                    break;
                case ShopManager.GameProduct.BuyResult.ErrorNotEnoughGold:
                    // ShowShop may start BuyGame again, which asks for confirmation anew.
                    StartCoroutine(ShowShop(purchase));
                    break;

            }
            if (resultAction != null)
            {
                while (resultAction.MoveNext())
                {
                    yield return null;
                }
                // Refreshing after the result box closes hides the buy area once the game is
                // owned.
                RefreshState();
            }
        }
    }

    /// <summary>
    /// Runs the gold shop to completion, then retries the purchase only if the product can now be
    /// bought; otherwise it ends without a message.
    /// </summary>
    IEnumerator ShowShop(ShopManager.GameProduct purchase)
    {
        MainMap mainMap = GetMainUI().mainMap;

        IEnumerator shop = mainMap.shop.BuyGold();
        while (shop.MoveNext())
        {
            yield return null;
        }
        if (purchase.CanBuy())
        {
            StartCoroutine(BuyGame(purchase));
        }
    }


    #region State methods

    private void RefreshState()
    {
        IslandsManagerTypes.AdditionalGameData gameData = activeGame.GameData;

        ShopManager.GameProduct purchase = gameData.Purchase;
        //CHECK BUY STATE
        buyObject.SetActive(purchase == null || !purchase.IsBought());

        // Without a product the price text keeps whatever it held before.
        if (purchase != null)
        {
            priceText.text = purchase.price.ToString();
        }

        //SET TITLE
        System.Globalization.DateTimeFormatInfo dateInfo = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
        // Only the culture's month-day order is kept, in numeric form. For example, "MMMM d" becomes
        // "MM.dd", so 3 July shows as "07.03".
        gameTitle.text = string.Format("{0} - {1}",
            gameData.specialDate.ToString(dateInfo.MonthDayPattern.IndexOf('d') < dateInfo.MonthDayPattern.IndexOf('M') ? "dd.MM" : "MM.dd"),
            TranslationManager.Instance.GetTranslation(TranslationManager.DefinedTranslationGropus.GameNames, activeGame.name));
        // The description uses the button name as its key, the same key as the title translation.
        gameDescription.entry = activeGame.name;
        gameDescription.TranslationChanged();

        //SET PLAY STATE
        DateTime nowDate = PlayerManager.Instance.UtcNow;

        bool canPlay = false;
        bool cannotAccessInternetTime = false;

        if (buyObject.activeSelf)
        {
            //DEMO PLAY
            canPlay = true;
            //COUNTDOWN
            TimeSpan freeTime = gameData.RemainingFreeTime(nowDate);
            // The internet-time check happens only here, so an owned game, or one with no free
            // time left, never gets the disabled-play state.
            if (freeTime.TotalMilliseconds > 0)
            {
                timer.StartTimer(freeTime);
                timer.gameObject.GetParent().SetActive(true);
                cannotAccessInternetTime = !PlayerManager.Instance.HasInternetTime;
            }
            else
            {
                timer.gameObject.GetParent().SetActive(false);
            }
        }
        // Outcomes: owned shows playObject with a clickable button; unowned with free time but no
        // internet time hides play and demo and shows disabledPlay; any other unowned case shows
        // only the demo button.
        playObject.SetActive(!canPlay);
        playObject.GetComponentInChildren<Button>(true).interactable = !cannotAccessInternetTime;
        demoPlayObject.SetActive(canPlay && !cannotAccessInternetTime);
        disabledPlay.SetActive(cannotAccessInternetTime);

        //SET PLAYED BY STATE
        SocialManager socialManager = SocialManager.Instance;

        // Any status other than NotLoggedIn counts as logged in.
        bool isLoggedIn = socialManager.CurrentLoginStatus != SocialManager.LoginStatus.NotLoggedIn;

        bool showPlayersList = false;
        bool showInviteButton = false;
        bool showGameFirstThought = true;

        foreach (GameObject playedUserObject in playedUserObjects)
        {
            Destroy(playedUserObject);
        }
        playedUserObjects.Clear();

        if (isLoggedIn)
        {
            List<SocialManager.Score> scores = socialManager.GetGameScores(gameData, true);
            if (scores == null)
            {
                scores = new List<SocialManager.Score>();
            }

            // The played-by section is filled only when someone has a score or the local high
            // score is above zero; otherwise "be first" stays.
            if (scores.Count > 0 || gameData.highScore > 0)
            {
                string currentUserId = socialManager.CurrentUser.id;
                // Players other than the current user are kept, and if any of them has an avatar
                // only those are shown. Example: three other scorers with one avatar shows that
                // single entry.
                var playedBy = scores.Select(score => score.user).Where(user => user != null && user.id != currentUserId).ToArray();
                var playedByWithAvatar = playedBy.Where(user => user.HasAvatar).ToArray();

                var usersToShow = playedByWithAvatar.Length > 0 ? playedByWithAvatar : playedBy;

                if (usersToShow.Length > 0)
                {
                    foreach (var playedByUser in usersToShow.Take(maxPlayedUsers))
                    {
                        AddPlayedUser(playedByUser);
                    }
                    showGameFirstThought = false;
                    showPlayersList = true;
                }
                else
                {
                    // With no other players, the invite button replaces "be first" when the
                    // current user has a score entry or a local high score exists.
                    bool hasNameUser = scores.Select(score => score.user).Where(user => user != null && user.id == currentUserId).Count() != 0;
                    if (hasNameUser || gameData.highScore > 0)
                    {
                        showGameFirstThought = false;
                        showInviteButton = true;
                    }
                }
            }
        }

        // When logged out only the login prompt shows, since each other panel also requires
        // isLoggedIn.
        loginObject.SetActive(!isLoggedIn);
        beFirstObject.SetActive(isLoggedIn && showGameFirstThought);
        playersListObject.SetActive(isLoggedIn && showPlayersList);
        inviteObject.SetActive(isLoggedIn && showInviteButton);
    }

    private void AddPlayedUser(SocialUser user)
    {
        // The entry is tracked in playedUserObjects right away so the next refresh destroys it.
        GameObject playerObject = Instantiate(playerPrefab);
        playerObject.SetParent(playersListObject, false);
        playedUserObjects.Add(playerObject);
        FriendEntry friendEntry = playerObject.GetComponent<FriendEntry>();
        friendEntry.Setup(user, defaultAvatars);
    }

    #endregion

    private void LaunchGame()
    {
        MainUI mainUI = GetMainUI();
        // Hands the scene and game data to the pre-game popup instead of loading the scene here.
        mainUI.preGamePopup.GetComponent<PreGamePopup>().ShowPopup(activeGame.sceneToLoad, activeGame.GameData);
    }

    /// <summary>
    /// Calls StartGame again only if lives now suffice after the no-lives popup finishes, so this
    /// cannot start another wait.
    /// </summary>
    private IEnumerator WaitForLifes()
    {
        MainUI mainUI = GetMainUI();

        IEnumerator result = mainUI.noLifesPopup.NoMoreLifes();
        while (result.MoveNext())
        {
            yield return null;
        }
        //Check if can play
        if (PlayerManager.Instance.HasLifesToStartGame(activeGame.GameData))
        {
            StartGame();
        }
    }

    private void StartGame()
    {
        IslandsManagerTypes.AdditionalGameData gameData = activeGame.GameData;
        if (gameData == null)
        {
            return;
        }

        // Missing lives opens the waiting flow; with lives but CanPlay false, nothing happens.
        if (!PlayerManager.Instance.HasLifesToStartGame(gameData))
        {
            StartCoroutine(WaitForLifes());
        }
        else if (gameData.CanPlay)
        {
            LaunchGame();
        }
    }

    private MainUI GetMainUI()
    {
        // Looks the object up by tag on each call and expects one tagged MainUI to exist.
        return GameObject.FindGameObjectWithTag("MainUI").GetComponent<MainUI>();
    }

    /// <summary>
    /// Its name matches the message FBButton's NotifyChange sends to its notifyObject, so a login
    /// change redraws the played-by section.
    /// </summary>
    public void FBStatusChanged()
    {
        RefreshState();
    }

    public void Invite()
    {
        SocialManager.Instance.InviteFriends(null);
    }
}
