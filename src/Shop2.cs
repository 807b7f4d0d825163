/*
 * Runs a two-tab shop popup: the gold tab lists real-money products from ShopManager, and the
 * lives tab lists gold-priced life products. Opening a tab calls OnSetupTab, which starts
 * FillEntries. FillEntries loads the products, builds one Shop2Entry per offer and wires each buy
 * button to a ConfirmBuy coroutine. ConfirmBuy and the rewarded-video flow show lockObject and
 * loading while they run, report through messageBox and analytics, and then refresh the gold
 * counter. CurrentState is a flag set shared by these paths: SetupHeaders toggles NoMoreLifes,
 * which drives the countdown in OnUpdate, and purchases add Bought flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using serverSDK = ServerSDK.SDK;

public class Shop2 : TabbedPopup {
    public Text timerText;

    public GameObject noMoreLifeHeader;
    public GameObject normalHeader;

    public RectTransform entriesContainer;
    public GameObject goldEntryPrefab;
    public GameObject lifeEntryPrefab;
    public GameObject rewardedPrefab;

    public GameObject loading;
    public GameObject lockObject;

    public MessageBox messageBox;
    public GameObject rewardPopup;
    public ParametrizedTranslateText rewardText;

    public Text goldText;

    public Sprite[] icons;

    private Animator goldAnimator;

    private MainMap map;

    /// <summary>
    /// Bit flags whose values start at 1 &lt;&lt; 1. ClearState is every bit except the two Bought
    /// flags, so NoMoreLifes stays set within it.
    /// </summary>
    [Flags]
    public enum ShopState {
        None = 0,
        ClearState = ~(BoughtGameProduct | BoughtSystemProduct),

        BoughtGameProduct = 1 << 1,
        BoughtSystemProduct = 1 << 2,
        NoMoreLifes = 1 << 3,
    }
    /// <summary>
    /// Flags accumulate: SetupHeaders sets or clears NoMoreLifes, and successful purchases add
    /// BoughtGameProduct or BoughtSystemProduct.
    /// </summary>
    public ShopState CurrentState { get; private set; }

    /// <summary>
    /// SetContentSize applies these heights to the scroll viewport when the gold or lives tab is
    /// filled.
    /// </summary>
    public float goldContentHeight = 602.4f;
    public float lifeContentHeight = 270.0f;

    #region TabbedPopup Implementation
    public enum ShopTab {
        Default = -1,
        Gold = 0,
        Lifes = 1,
    }

    protected override void OnStart() {
        // The animator sits on a parent of the gold label and plays the no-gold animation when a
        // lives purchase lacks gold.
        goldAnimator = goldText.GetComponentInParent<Animator>();

        // This can be null when the scene has no MainMap; UpdateGold checks for that.
        map = FindObjectOfType<MainMap>();
    }

    protected override void OnUpdate() {
        // Acts only while the no-more-lives header is shown. Once a life has regenerated, the
        // normal header returns and the flag clears; until then the countdown updates every frame.
        if ((CurrentState & ShopState.NoMoreLifes) > 0) {
            var player = PlayerManager.Instance;
            if (player.GetLifes() > 0) {
                SetupHeaders(noMoreLifes: false);
            } else {
                var time = player.TimeToRegenerateNextLife();
                var min = time.Minutes;
                var sec = time.Seconds;
                // Shows two-digit minutes and seconds, e.g. 3 min 7 s shows as 03:07; the
                // TimeSpan's hours component is not shown.
                timerText.text = string.Format("{0:D2}:{1:D2}", min, sec);
            }
        }
    }

    protected override void OnClose() {
        DestroyEntries();
    }

    protected override void OnOpen() {
        UpdateGold();

        // The shop opens unlocked; the purchase and video flows set lockObject only while they
        // run.
        lockObject.SetActive(false);
    }

    private void UpdateGold() {
        goldText.text = PlayerManager.Instance.GetGold().ToString();
        if (map) {
            map.SetGold();
        }
    }
    #endregion

    /// <summary>
    /// BuyGold, BuyLifes and NoMoreLifes differ only in header mode and starting tab; each returns
    /// the Show coroutine for the caller to run.
    /// </summary>
    public IEnumerator BuyGold() {
        SetupHeaders(noMoreLifes: false);

        return Show((int)ShopTab.Gold);
    }

    public IEnumerator BuyLifes() {
        SetupHeaders(noMoreLifes: false);

        return Show((int)ShopTab.Lifes);
    }

    public IEnumerator NoMoreLifes() {
        // Sets NoMoreLifes so that OnUpdate shows the life countdown and a successful lives
        // purchase closes the shop.
        SetupHeaders(noMoreLifes: true);

        return Show((int)ShopTab.Lifes);
    }

    public void BegForLifes() {
        StartCoroutine(BegForLifesCoroutine());
    }

    public IEnumerator BegForLifesCoroutine() {
        CoroutineStarted();

        // The SocialManager callback only clears the flag, and its result is ignored; the loop
        // polls the flag once per frame.
        var processing = true;
        SocialManager.Instance.BegForLifes((result) => { processing = false; });

        while (processing) {
            yield return null;
        }

        CoroutineEnded();
    }

    /// <summary>
    /// Keeps the visible header and the NoMoreLifes flag in agreement, because OnUpdate relies on
    /// the flag to know the countdown header is showing.
    /// </summary>
    private void SetupHeaders(bool noMoreLifes) {
        noMoreLifeHeader.SetActive(noMoreLifes);
        normalHeader.SetActive(!noMoreLifes);

        if (noMoreLifes) {
            CurrentState |= ShopState.NoMoreLifes;
        } else {
            CurrentState &= ~ShopState.NoMoreLifes;
        }
    }

    public void ActivateGoldTab() {
        NextTab = (int)ShopTab.Gold;
    }

    public void ActivateLifesTab() {
        NextTab = (int)ShopTab.Lifes;
    }

    protected override void OnSetupTab() {
        // The loading indicator stays on until FillEntries finishes. Coroutines cannot start on an
        // inactive object, so filling is skipped in that case.
        loading.SetActive(true);

        if (gameObject.activeSelf) {
            DestroyEntries();
            StartCoroutine("FillEntries");
        }
    }

    private void DestroyEntries() {
        // Destroy takes effect at the end of the frame, so childCount stays fixed while the loop
        // walks the children.
        for (var i = 0; i < entriesContainer.childCount; ++i) {
            Destroy(entriesContainer.GetChild(i).gameObject);
        }
    }

    private IEnumerator FillEntries() {
        var shopManager = ShopManager.Instance;

        // The gold tab needs store-backed system products and the lives tab needs gold-priced game
        // products. The loader is stepped by hand, one MoveNext per frame.
        var loadProducts = ((ActiveTab == (int)ShopTab.Gold)
            ? shopManager.LoadSystemProducts()
            : shopManager.LoadGameProducts());
        while (loadProducts.MoveNext()) {
            yield return null;
        }

        // Entries are cleared again after the load wait, right before the new ones are added.
        DestroyEntries();

        var now = DateTime.UtcNow;
        PrepareWatchButton();

        if (ActiveTab == (int)ShopTab.Gold) {
            SetContentSize(goldContentHeight);
            // Prefers products that have a store price string; if none has one, all system
            // products are used so the tab is not left empty. Each kept product must also be
            // active at now and valid.
            var filteredProducts = shopManager.SystemProducts.Values
                .Where(product => !String.IsNullOrEmpty(product.storePrice)).ToArray();
            if (filteredProducts.Length == 0) {
                filteredProducts = shopManager.SystemProducts.Values.ToArray();
            }
            foreach (var product in filteredProducts) {
                if (product.IsActive(now) && product.IsValid()) {
                    var entry = Instantiate(goldEntryPrefab);
                    entry.transform.SetParent(entriesContainer, false);
                    var entryComponent = entry.GetComponent<Shop2Entry>();
                    entryComponent.Initialize(product, icons);
                    ConnectListener(entryComponent, product);
                }
            }
        } else {
            SetContentSize(lifeContentHeight);
            var player = PlayerManager.Instance;
            var regenProduct = shopManager.GameProducts.Values.First(p => p.item == "regen");
            // A life product is listed only when it is active at now, not yet bought, and allowed
            // by isGameProductCurrentAvailable.
            foreach (var product in shopManager.GameProducts.Values) {
                if (product.IsActive(now) && !product.IsBought() && isGameProductCurrentAvailable(product, regenProduct)) {
                    var entry = Instantiate(lifeEntryPrefab);
                    entry.transform.SetParent(entriesContainer, false);
                    var entryComponent = entry.GetComponent<Shop2Entry>();
                    entryComponent.Initialize(product, icons);
                    ConnectListener(entryComponent, product);
                }
            }
        }

        loading.SetActive(false);
    }

    private void PrepareWatchButton() {
        // rewardedPrefab is toggled in place, not instantiated. Parameter 0 of its text receives
        // the gold reward amount.
        var canShowRewardVideo = AdManager.Instance.CanShowRewardVideo();
        rewardedPrefab.SetActive(canShowRewardVideo);
        if (canShowRewardVideo) {
            var param = rewardedPrefab.GetComponentInChildren<ParametrizedTranslateText>();
            param.parameters[0] = AdManager.Instance.RewardVideoReward.ToString();
            param.TranslationChanged();
        }
    }

    /// <summary>
    /// regen is offered only at zero lives and maxLifes always; refill and any other item are never
    /// offered.
    /// </summary>
    private bool isGameProductCurrentAvailable(ShopManager.GameProduct product, ShopManager.GameProduct regenProduct) {
        switch (product.item) {
            case "regen":
                var playerLifes = PlayerManager.Instance.GetLifes();
                return playerLifes == 0;
            case "refill":
                return false;
            case "maxLifes":
                return true;
            default:
                return false;
        }
    }

    private void SetContentSize(float height) {
        // The container's parent is treated as the viewport and resized vertically with its
        // current anchors. A parent that is not a RectTransform is left alone.
        var viewPort = entriesContainer.transform.parent as RectTransform;
        if (viewPort != null) {
            viewPort.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }

    public void ShowRewardVideo() {
        lockObject.SetActive(true);

        StartCoroutine(WaitForRewardVideo());
    }

    private IEnumerator WaitForRewardVideo() {
        bool finished = false;
        // Starts as Failed, so only a Finished result reported through the callback counts as
        // success; Skipped also leads to the error branch.
        ShowResult actionResult = ShowResult.Failed;

        AdManager.Instance.ShowRewardVideo((result) => {
            actionResult = result;
            finished = true;
        });

        while (!finished) {
            yield return null;
        }

        GoogleAnalyticsV4 analytics = GoogleAnalyticsV4.instance;
        bool success = actionResult == ShowResult.Finished;
        if (success) {
            // Gold is granted before the popup appears, but the label is refreshed only after the
            // popup has been dismissed.
            PlayerManager.Instance.AddGold(AdManager.Instance.RewardVideoReward);

            rewardText.parameters[0] = AdManager.Instance.RewardVideoReward.ToString();
            rewardText.TranslationChanged();

            if (analytics != null) {
                analytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("Gold gift")
                    .SetEventAction("Reward Video")
                    .SetEventValue(AdManager.Instance.RewardVideoReward));
            }

            rewardPopup.SetActive(true);

            while (rewardPopup.activeSelf) {
                yield return null;
            }

            UpdateGold();

        } else {
            var msgBox = messageBox.ShowMessageBox("shop", "reward_error", MessageBox.Buttons.OK, true);
            while (msgBox.MoveNext()) {
                yield return null;
            }
        }

        if (analytics != null) {
            analytics.LogEvent("Reward Video", "Shop", actionResult.ToString(), AdManager.Instance.RewardVideoReward);
        }

        // Availability may change after a video has been watched, so the button is re-evaluated.
        PrepareWatchButton();

        lockObject.SetActive(false);
    }

    #region Handling buying of products
    private void ConnectListener(Shop2Entry entry, ShopManager.SystemProduct product) {
        Button button = entry.buy;
        // Clearing first keeps one handler per button, so a reused button does not start several
        // ConfirmBuy coroutines per click.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate { StartCoroutine(ConfirmBuy(entry, product)); });
    }

    private void ConnectListener(Shop2Entry entry, ShopManager.GameProduct product) {
        Button button = entry.buy;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate { StartCoroutine(ConfirmBuy(entry, product)); });
    }
	#endregion

	#region Buy handling code
    private IEnumerator ConfirmBuy(Shop2Entry entry, ShopManager.SystemProduct product) {
        CoroutineStarted();

        IEnumerator msgBox = null;

        lockObject.SetActive(true);
        loading.SetActive(true);

        var serverIsDown = false;
        // No lag means the last successful server connection is no older than
        // MinServerResponseDelay. For example, with a 5 s delay and a last contact 8 s ago, the
        // check below runs.
        var noLag = DateTime.UtcNow - serverSDK.LastSuccessfulConnection <= ShopManager.Instance.MinServerResponseDelay;
        if (!noLag || serverSDK.IsServerDown) {
            var serverDownPeriod = DateTime.UtcNow - serverSDK.ServerDownSince;
            // A server marked down less than 30 minutes ago is assumed to be still down, and no
            // ping is sent. After that a ping decides, and only a non-Ok response marks the server
            // down.
            if (serverDownPeriod < TimeSpan.FromMinutes(30.0)) {
                serverIsDown = true;
            } else {
                var pingRequest = serverSDK.Ping((response) => {
                    if (response.ErrorCode != ServerSDK.ResponseErrorCode.Ok) {
                        serverIsDown = true;
                    }
                });

                while (pingRequest.MoveNext()) {
                    yield return null;
                }
            }
        }

        ShopManager.AsyncBuyResult buyFlow = null;
        // CanBuy receives the server state. If it refuses, or the product is already bought,
        // buyFlow stays null and the error message follows.
        if (ShopManager.Instance.CanBuy(serverIsDown) && !product.IsBought()) {
            buyFlow = product.Buy();
            while (buyFlow.MoveNext()) {
                yield return null;
            }
        }

        if (buyFlow == null || !buyFlow.IsSuccess) {
            // The message key follows the server check: server_down_error when the server was
            // judged down, buy_error otherwise.
            msgBox = messageBox.ShowMessageBox("shop", serverIsDown ? "server_down_error" : "buy_error");
        } else {
            msgBox = messageBox.ShowMessageBox("shop", "buy_ok");
            CurrentState |= CurrentState | ShopState.BoughtSystemProduct;

            GoogleAnalyticsV4 analytics = GoogleAnalyticsV4.instance;
            if (analytics != null) {
                // Analytics prefers the store price value when it is positive and falls back to
                // the configured price. The store transaction id links the item record to the
                // transaction record.
                var price = product.storePriceValue > 0.0f ? product.storePriceValue : product.price;
                var transaction = buyFlow.purchase.transactionID;
                analytics.LogItem(transaction, String.Format("{0} {1}", product.quantity, product.item), product.sku, product.item, price, 1, product.currencyCode);

                const string Store = "Google store";
                analytics.LogTransaction(transaction, Store, price, 0.0, 0.0, product.currencyCode);

                analytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("In-Game Store")
                    .SetEventAction("Real Purchases")
                    .SetEventLabel(product.item)
                    .SetEventValue(product.quantity));
            }
        }

        // The lock and spinner are released before the message box is stepped, so the shop is
        // unlocked while the box waits for the user.
        loading.SetActive(false);
        lockObject.SetActive(false);

        if (msgBox != null) {
            while (msgBox.MoveNext()) {
                yield return null;
            }
        }

        UpdateGold();

        CoroutineEnded();
    }

    private string RandomTransaction() {
        // get random binary from datetime
        long timestamp = DateTime.UtcNow.ToBinary();
        byte[] tsBytes = BitConverter.GetBytes(timestamp);
        // add some random bytes
        var secureRandom = new Org.BouncyCastle.Security.SecureRandom();
        byte[] randomBytes = new byte[tsBytes.Length];
        secureRandom.NextBytes(randomBytes);
        // concatenate
        byte[] randomTransaction = new byte[tsBytes.Length + randomBytes.Length];
        Array.Copy(tsBytes, randomTransaction, tsBytes.Length);
        Array.Copy(randomBytes, 0, randomTransaction, tsBytes.Length, randomBytes.Length);
        return Convert.ToBase64String(randomTransaction);
    }

    /// <summary>
    /// Asks for confirmation, checks the life-specific rules, spends gold through product.Buy,
    /// applies the effect and reports the result. Its last yielded value is the bought flag, before
    /// CoroutineEnded.
    /// </summary>
    private IEnumerator ConfirmBuy(Shop2Entry entry, ShopManager.GameProduct product) {
        CoroutineStarted();

		var msgBox = messageBox.ShowMessageBox("lifes", "want_to_buy", MessageBox.Buttons.Yes | MessageBox.Buttons.No);
        bool buyProduct = false;
        // A Buttons value yielded by the message box is the user's choice. It is read here and not
        // passed on; every other step becomes a one-frame wait.
        while (msgBox.MoveNext()) {
            if (msgBox.Current is MessageBox.Buttons) {
                buyProduct = (((MessageBox.Buttons)msgBox.Current) == MessageBox.Buttons.Yes);
            } else {
                yield return null;
            }
        }

        if (buyProduct) {
            var player = PlayerManager.Instance;
            bool bought = false;
            // regen is refused while the player has any lives, and refill while no life can be
            // accepted. Each shows its own error without buying.
            if (player.GetLifes() > 0 && product.item == "regen") {
                msgBox = messageBox.ShowMessageBox("lifes", "regen_error");
            } else if (player.CanAcceptLife == false && product.item == "refill") {
                msgBox = messageBox.ShowMessageBox("lifes", "refill_error");
			} else {
                var buyresult = product.Buy();
                bought = (buyresult == ShopManager.GameProduct.BuyResult.Succeed);
                if (bought) {
                    if (product.item == "regen") {
                        OnlineAchievements.Instance.UnlockAchievement(11);

                        player.RegenerateAllLifes();
                    } else if (product.item == "maxLifes") {
                        player.ExpandMaxLifes();
                    } else if (product.item == "refill") {
                        player.AcceptLife();
                    }

                    // The entry is removed once the product counts as bought, after any regen, or
                    // after a refill that leaves no room for another life. Otherwise it stays for
                    // further purchases.
                    if (product.IsBought() || product.item == "regen" || player.CanAcceptLife == false && product.item == "refill") {
                        Destroy(entry.gameObject);
                    }

                    CurrentState |= ShopState.BoughtGameProduct;
                    // When the shop was opened through the no-more-lives entry point, a purchase
                    // closes it.
                    if ((CurrentState & ShopState.NoMoreLifes) > 0) {
                        Close();
                    }

                    CloudSaveManager.Instance.SaveCloudIfSafe();

                    GoogleAnalyticsV4 analytics = GoogleAnalyticsV4.instance;
                    if (analytics != null) {
                        analytics.LogEvent("In-Game Store", "Gold Purchases", product.item, product.price);
                    }

                    msgBox = messageBox.ShowMessageBox("lifes", "bought");
                } else {
                    switch (buyresult) {
                    // Not having enough gold plays the gold label animation and switches to the
                    // gold tab; no error message is shown.
                    case ShopManager.GameProduct.BuyResult.ErrorNotEnoughGold:
                        goldAnimator.Play("nogoldanim");
                        ChangeTab((int)ShopTab.Gold);
                        break;
                    default:
                        msgBox = messageBox.ShowMessageBox("lifes", "buy_error");
                        break;
                    }
                }
            }

            if (msgBox != null) {
                while (msgBox.MoveNext()) {
                    yield return null;
                }
            }

            UpdateGold();

            // The outcome is yielded to whatever steps this coroutine; a declined confirmation
            // yields false.
            yield return bought;
        } else {
            yield return false;
        }

        CoroutineEnded();
    }
    #endregion
}
