/*
 * Offers the next island for gold. RefreshPrice reads a base price from the active shop products,
 * and UnlockPrice scales it by a shop multiplier of the player's star ratio. UnlockIsland runs a
 * coroutine that asks for confirmation and charges gold, sending the player to the gold shop once
 * if they are short. It then unlocks and saves the island, logs analytics, starts background
 * bundle downloads and refreshes the map and the price. A looping punch animation runs while the
 * object is enabled, and tinting relies on Start having collected the child renderers and text
 * meshes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using DG.Tweening;

public class IslandUnlock : MonoBehaviour 
{
    public Transform punchObject;
    public Color color = Color.white; 

    /// <summary>
    /// Fallback base price, also restored whenever the shop gives zero or less.
    /// </summary>
    private int baseUnlockPrice = 25;
    private int UnlockPrice
    {
        get
        {
            var currentIsland = IslandsManager.Instance.GetCurrentIsland();
            var island = currentIsland.GetNextIsland();
            // The multiplier's input is current stars over stars needed, e.g. 45 of 60 gives 0.75;
            // the scaled price is rounded to the nearest whole gold.
            var price = Mathf.RoundToInt(baseUnlockPrice * ShopManager.Instance.IslandUnlockMultiplier((float)currentIsland.GetTotalStars() / island.starsToUnlock));
            return price;
        }
    }

    private SpriteRenderer[] childSprites;
    private TextMesh[] childText;
    private Tween punchTween;

    public void Start()
    {
        RefreshPrice();
                // Includes inactive children but skips this object's own renderer, so only
                // children are tinted.
                childSprites = GetComponentsInChildren<SpriteRenderer>(true).Where(sr => sr.gameObject != gameObject).ToArray();
        childText = GetComponentsInChildren<TextMesh>(true);
        ChangeTint(color);
    }

    public void OnEnable()
    {
        // The guard keeps one tween per enable; OnDisable kills it and clears the field, so
        // re-enabling builds a fresh one.
        if (punchTween == null)
        {
            punchTween = AnimationHelper.CreateLoopedPunchAnimWithDelay(punchObject, 0.265f * Vector3.one);
        }
    }

    public void OnDisable()
    {
        if (punchTween != null)
        {
            punchTween.Kill();
            punchTween = null;
        }
    }

    public void RefreshPrice()
    {
        // Get unlock island cost
        string unlockIslandName = IslandsManager.Instance.GetCurrentIsland().GetNextIsland().name;
        var currentTime = DateTime.UtcNow;
        // Only products active at this moment and selling the island-unlock item are candidates.
        var islandPurchases = ShopManager.Instance.GameProducts.Values.Where(p => p.IsActive(currentTime) &&
                                                                                   p.item == "unlock.island");
        // An entry whose icon names the next island wins over a generic entry with an empty icon;
        // with neither, the previous base price stays.
        var baseProduct = islandPurchases.FirstOrDefault(p => p.icon == unlockIslandName);
        if (baseProduct == null)
        {
            baseProduct = islandPurchases.FirstOrDefault(p => string.IsNullOrEmpty(p.icon));
        }

        if (baseProduct != null)
        {
            baseUnlockPrice = baseProduct.price;
        }

        if (baseUnlockPrice <= 0)
        {
            baseUnlockPrice = 25;
        }
    }

    public void UnlockIsland()
    {
        StartCoroutine(UnlockIslandAction());
    }

    public void ChangeTint(Color color)
    {
        this.color = color;

        foreach (var sprite in childSprites)
        {
            sprite.color = color;
        }

        foreach (var textMesh in childText)
        {
            textMesh.color = color;
        }
    }

    private IEnumerator UnlockIslandAction()
    {
        var islandManager = IslandsManager.Instance;
        // Read once, so the price shown in the dialog is the one charged.
        var price = UnlockPrice;
        var currentIsland = islandManager.GetCurrentIsland();
        var island = currentIsland.GetNextIsland();
        // e.g. 60 stars needed and 45 owned shows 15 stars left.
        var levelStarsLeft = island.starsToUnlock - currentIsland.GetTotalStars();

        GameObject mainObject = GameObject.FindGameObjectWithTag("MainUI");
        MainMap map = mainObject.GetComponent<MainMap>();
        MainUI mainUI = mainObject.GetComponent<MainUI>();

        MessageBox.ButtonsDescription btnsDesc = new MessageBox.ButtonsDescription();
        btnsDesc.SetTranslation(MessageBox.ButtonType.Yes, "minigames", "buy");
        btnsDesc.SetTranslation(MessageBox.ButtonType.No, "common", "cancel");
        var msgBox = mainUI.messageBox.ShowMessageBox(TranslationManager.Instance.GetTranslationFormat("shop", "unlock_message", price, levelStarsLeft), MessageBox.Buttons.Yes | MessageBox.Buttons.No, false, btnsDesc);
        var buyProduct = false;
        // The message box is driven step by step: a step that yields a button value records the
        // choice, and any other step waits a frame.
        while (msgBox.MoveNext())
        {
            var buttonClicked = msgBox.Current as MessageBox.Buttons?;
            if (buttonClicked != null)
            {
                buyProduct = (int) buttonClicked == (int) MessageBox.Buttons.Yes;
            }
            else
            {
                yield return null;
            }
        }

        if (buyProduct)
        {
            var player = PlayerManager.Instance;
            // On failure the gold shop coroutine runs to its end and payment is tried once more; a
            // second failure ends without unlocking.
            if (!player.BuyForGold(price))
            {
                var buyGoldAction = map.shop.BuyGold();  // Redirect user to buy more gold
                while (buyGoldAction.MoveNext())
                {
                    yield return null;
                }

                // Try to pay again
                if (!player.BuyForGold(price))
                {
                    yield break;
                }
            }

            // Saves happen only after the gold has been taken, so the unlock and the charge are
            // stored together.
            island.Unlock();
            islandManager.SaveData();
            player.SaveData();

            CloudSaveManager.Instance.SaveCloudIfSafe();

            var analytics = GoogleAnalyticsV4.instance;
            if (analytics != null)
            {
                // Dimensions carry the price, the star completion percentage, the island name and
                // the gold left after the purchase.
                var ev = new EventHitBuilder().SetEventCategory("In-Game Store")
                                              .SetEventAction("Gold Purchases")
                                              .SetEventLabel("unlock.island")
                                              .SetEventValue(price)
                                              .SetCustomDimension(1, price.ToString())
                                              .SetCustomDimension(4, ((float)currentIsland.GetTotalStars() / island.starsToUnlock * 100.0f).ToString())
                                              .SetCustomDimension(3, island.name)
                                              .SetCustomDimension(5, PlayerManager.Instance.GetGold().ToString());

                analytics.LogEvent(ev);
            }

            // Start Asset Bundle download
            AssetBundlesPreloader.DownloadBundlesInBackground();

            // If the island exists in the loaded scene it refreshes in place; otherwise the scene
            // manager returns to the map.
            var islandObject = FindObjectsOfType<Island>().FirstOrDefault(land => land.name == island.name);
            if (islandObject != null)
            {
                islandObject.RefreshState();
            }
            else
            {
                // Update state (this will jump back to the island map)
                SceneManager.Instance.ReturnToMap();
            }

            // Update map
            map.UpdateUI();
            // A different island is now next, so its price is looked up again.
            RefreshPrice();
        }
    }
}
