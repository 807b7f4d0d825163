// The shop, the map's and a minigame's, with the server's stand-in (stubs/GameServer) on a free
// loopback port and the billing stand-in: gold packs paid for through the store and verified by the
// server, lives bought with gold, promo codes and promotions.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A server is created for every test by the field initializer. The constructor installs the
    /// game fresh and points the SDK at that server. Only the SDK address is redirected here, and
    /// Dispose restores it and restarts the host.
    /// </summary>
    public class ShopTests : IDisposable
    {
        /// <summary>
        /// Captured before the constructor body changes the address.
        /// </summary>
        readonly string serverAddress = ServerSDK.SDK.ServerAddress;
        /// <summary>
        /// Field initializers run before the constructor body, so the server exists and has an
        /// address before FreshInstall.
        /// </summary>
        readonly GameServer.Server server = new GameServer.Server();

        public ShopTests()
        {
            GameHost.FreshInstall();
            ServerSDK.SDK.ServerAddress = server.Address;
        }

        public void Dispose()
        {
            server.Dispose();
            ServerSDK.SDK.ServerAddress = serverAddress;
            GameHost.Restart();
        }

        /// <summary>
        /// Looked up again on every access, so it always finds the MainUI of whatever scene is
        /// current.
        /// </summary>
        static MainUI UI { get { return UnityEngine.Object.FindObjectOfType<MainUI>(); } }

        /// <summary>Runs frames until the condition holds, giving the server's answers real time to come.</summary>
        static bool Await(Func<bool> condition)
        {
            // Each check sleeps 5 ms before testing the condition, which gives the server's
            // replies real time to arrive between frames. The limit of 1000 is passed on to
            // RunUntil.
            return Host.RunUntil(() => { Thread.Sleep(5); return condition(); }, 1000);
        }

        /// <summary>Wakes the game and opens the map, the first start's welcome dismissed.</summary>
        static MainMap OpenMap()
        {
            MinigameScene.Wake();
            // The first island is reached before the map opens.
            MinigameScene.Reach(IslandsManager.Instance.firstIsland);
            MinigameScene.OpenMap();
            // The welcome popup of a first start is hidden directly rather than through its close
            // button, so tests begin with nothing covering the map.
            UI.systemMessagesPopup.gameObject.SetActive(false);
            return UI.mainMap;
        }

        /// <summary>The shop's entries once its tab has filled.</summary>
        static Shop2Entry[] Entries(Shop2 shop)
        {
            // The loading object stays active while the tab is filling.
            Assert.True(Await(() => !shop.loading.activeSelf));
            Host.Frame(); // the entries of an earlier fill go at the end of the frame
            return shop.entriesContainer.GetComponentsInChildren<Shop2Entry>();
        }

        /// <summary>Presses an entry's buy button and waits for the message box that answers.</summary>
        static string Buy(Shop2Entry entry, MessageBox box)
        {
            MinigameScene.Click(entry.buy);
            // The shop answers every buy press with its message box, and the box's text is what
            // the test checks.
            Assert.True(Await(() => box.gameObject.activeSelf));
            return box.text.text;
        }

        static void Press(MessageBox box, string button)
        {
            MinigameScene.Click(MinigameScene.ButtonOf(box, button));
            // Two frames let the box close after the click.
            Host.Frames(2);
        }

        /// <summary>Types a code into the promo code's input and redeems it: the message it shows.</summary>
        static string Redeem(PromoCodeInput promo, string code)
        {
            promo.input.text = code;
            MinigameScene.Click(promo.submitButton);
            // The wait needs both the redeem overlay gone and some text in the message place
            // before that text is read.
            Assert.True(Await(() => !promo.redeemOverlay.activeSelf && promo.messagePlace.text != ""));
            return promo.messagePlace.text;
        }

        [Fact]
        public void AGoldPackGivesItsGoldOnceOnlyWhenTheStorePaidAndTheServerVerified()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            int gold = player.GetGold();
            map.BuyGold();
            // parameters[1] holds the pack's gold amount, and it fills the description checked on
            // the next line.
            var pack = Entries(map.shop).Single(e => e.description.parameters[1] == "100");
            Assert.Equal("100 gold for 0.99$", pack.description.GetComponent<UnityEngine.UI.Text>().text);

            Assert.Equal("The purchase did not go through.", Buy(pack, map.shop.messageBox)); // the store answers unpaid
            Press(map.shop.messageBox, "ok");
            // A purchase the store does not approve adds no gold.
            Assert.Equal(gold, player.GetGold());

            // Approves a single purchase of the gold_small product.
            UnityPurchasing.TestApprovePurchase("gold_small");
            Assert.Equal("Thank you for your purchase!", Buy(pack, map.shop.messageBox));
            Press(map.shop.messageBox, "ok");
            Assert.Equal(gold + 100, player.GetGold());
            // The shop's gold label follows the new total.
            Assert.Equal((gold + 100).ToString(), map.shop.goldText.text);

            // The approval covered one purchase only, so buying again fails and the gold stays at
            // the earlier total plus 100.
            Assert.Equal("The purchase did not go through.", Buy(pack, map.shop.messageBox));
            Press(map.shop.messageBox, "ok");
            Assert.Equal(gold + 100, player.GetGold());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void LivesAreBoughtWithGoldAndTooLittleGoldOpensTheGoldOffer()
        {
            var game = MinigameScene.Play("BLO", null);
            var player = PlayerManager.Instance;
            // Without this flag the first time at zero lives would bring a gift, which would
            // change the counts below.
            player.firstZeroLifesAwarded = true; // the gift for the first time without lives came long ago
            while (player.GetLifes() > 0) player.LoseLife();
            // Spending all but 60 gold leaves too little for the all-lives entry.
            Assert.True(player.BuyForGold(player.GetGold() - 60));
            // Pressing play on the summary with no lives opens the shop on its lives tab.
            MinigameScene.Click(MinigameScene.RunToSummary().playButton);
            Host.Frames(2);
            var shop = game.shop;
            Assert.True(shop.gameObject.activeSelf && shop.noMoreLifeHeader.activeSelf);
            Assert.Equal((int)Shop2.ShopTab.Lifes, shop.ActiveTab);
            var entries = Entries(shop);
            Assert.Equal(new[] { "All lives back", "+1 life for good" }, entries.Select(e => e.description.GetComponent<UnityEngine.UI.Text>().text));

            Assert.Equal("Buy it for gold?", Buy(entries[0], shop.messageBox));
            Press(shop.messageBox, "yes");
            // With only 60 gold, confirming the purchase switches the shop to the gold tab and
            // takes nothing.
            Assert.True(Host.RunUntil(() => shop.ActiveTab == (int)Shop2.ShopTab.Gold, 5));
            Assert.Equal(60, player.GetGold());
            Assert.Equal(0, player.GetLifes());

            player.AddGold(100); // as a gold pack gives
            MinigameScene.Click(shop.tabs[(int)Shop2.ShopTab.Lifes].button);
            Host.Frames(2);
            Assert.Equal("Buy it for gold?", Buy(Entries(shop)[0], shop.messageBox));
            Press(shop.messageBox, "yes");
            // Gold goes from 160 to 60, so the all-lives entry costs 100, and lives go from 0 back
            // to 5.
            Assert.Equal(60, player.GetGold());
            Assert.Equal(5, player.GetLifes());
            Assert.Equal("Bought!", shop.messageBox.text.text);
            Press(shop.messageBox, "ok");
            Assert.True(Host.RunUntil(() => !shop.gameObject.activeSelf, 10));
            // Once the shop closes after the purchase, the minigame resumes.
            Assert.True(Host.RunUntil(() => game.isRunning, 300)); // the game plays again
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ALifeForGoodIsBoughtOnceAndKept()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            player.AddGold(200);
            int gold = player.GetGold();
            map.BuyLifes();
            var entry = Entries(map.shop).Single(); // with lives left, only the life for good
            Buy(entry, map.shop.messageBox);
            Press(map.shop.messageBox, "yes");
            Assert.Equal("Bought!", map.shop.messageBox.text.text);
            Press(map.shop.messageBox, "ok");
            // Gold falls by 200 and lives rise from 5 to 6, so the life for good costs 200.
            Assert.Equal(gold - 200, player.GetGold());
            Assert.Equal(6, player.GetLifes());
            // Once bought, the offer is no longer listed.
            Assert.Empty(Entries(map.shop));
            MinigameScene.Click(MinigameScene.ButtonOf(map.shop, "close"));
            Host.Frames(2);
            Assert.Equal("6", map.lifesText.text);
            Assert.Empty(Host.Errors);

            GameHost.Restart();
            GameHost.Wake();
            // After a restart MaxLifes is still 6, so the bought life is saved.
            Assert.Equal(6, PlayerManager.Instance.MaxLifes);
        }

        [Fact]
        public void APromoCodeGivesItsGoldOnceAndAnUnknownOneIsRefused()
        {
            var map = OpenMap();
            var player = PlayerManager.Instance;
            int gold = player.GetGold();
            map.BuyGold();
            Entries(map.shop);
            var promo = map.shop.GetComponentInChildren<PromoCodeInput>();
            promo.input.text = "WELCOME";
            Assert.False(promo.submitButton.interactable); // a code has at least eight characters

            // The code has twelve characters, enough to enable the submit button.
            Assert.Equal("You got 100 gold!", Redeem(promo, "WELCOME-GIFT"));
            Assert.Equal(gold + 100, player.GetGold());
            // A successful redemption clears the input.
            Assert.Equal("", promo.input.text);
            // The same code a second time is refused.
            Assert.Equal("Invalid code", Redeem(promo, "WELCOME-GIFT"));
            Assert.Equal("Invalid code", Redeem(promo, "WELCOME-GOLD"));
            // Neither refusal changed the gold.
            Assert.Equal(gold + 100, player.GetGold());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AnOfferThatShadowsAnotherAsAPromotionTakesItsPlaceAndShowsItsTag()
        {
            var map = OpenMap();
            map.BuyGold();
            var entries = Entries(map.shop);
            // 720 is 600 plus 20%. The 600 pack is the one the shop lists on its own when the
            // server is down, and this entry takes its place.
            Assert.Equal(new[] { "100", "720" }, entries.Select(e => e.description.parameters[1]));
            // Only the promoted entry shows the tag.
            Assert.False(entries[0].promotionTag.gameObject.activeSelf);
            Assert.True(entries[1].promotionTag.gameObject.activeSelf);
            Assert.Equal("+20% gold", entries[1].promotionTag.discountText.GetComponent<UnityEngine.UI.Text>().text);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WithTheServerDownTheShopListsItsOwnGoldPacksAndSellsNone()
        {
            // The server is shut down before the game wakes, so nothing in this test ever reaches
            // it.
            server.Dispose();
            var map = OpenMap();
            var player = PlayerManager.Instance;
            int gold = player.GetGold();
            map.BuyGold();
            var entries = Entries(map.shop);
            // These are the shop's own two packs, shown without any server.
            Assert.Equal(new[] { "100", "600" }, entries.Select(e => e.description.parameters[1]));
            Assert.Equal("The server cannot be reached now. Please try again later.", Buy(entries[0], map.shop.messageBox));
            // The refusal from the unreachable server left the gold untouched.
            Assert.Equal(gold, player.GetGold());
            Assert.Empty(Host.Errors);
        }
    }
}
