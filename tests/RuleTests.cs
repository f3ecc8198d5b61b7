using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Atlas;
using Example;
using FENBENOR;
using FENBENOR.IAP;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace DiscoDave.Tests
{
    // The rules that the jobs rest on.
    public class RuleTests : HostTest
    {
        /// <summary>
        /// Records each lifecycle call as text in a shared list, so the order of calls across
        /// screens can be compared.
        /// </summary>
        private class Recorder : IScreen
        {
            private readonly string _name;
            private readonly List<string> _calls;

            public Recorder(string name, List<string> calls)
            {
                _name = name;
                _calls = calls;
            }

            public void Init() => _calls.Add(_name + ".Init");
            /// <summary>
            /// Appends paramz.OrDefault(0): 7 for ScreenParams(7), and 0 for a push without params.
            /// </summary>
            public void AddedToStack(ScreenParams paramz) => _calls.Add(_name + ".Added" + paramz.OrDefault(0));
            public void RemovedFromStack() => _calls.Add(_name + ".Removed");
            public void BecameVisible() => _calls.Add(_name + ".Visible");
            public void BecameHidden() => _calls.Add(_name + ".Hidden");
        }

        [Fact]
        public void ScreenStackHidesWhatItCoversUnlessItStaysShownAndShowsWhatItUncovers()
        {
            var calls = new List<string>();
            var stack = new ScreenStack();
            ScreenId a = new ScreenId("A"), b = new ScreenId("B"), c = new ScreenId("C");
            var screenA = new Recorder("A", calls);
            // Registered with true, so A stays shown when covered; B and C do not.
            stack.Register(a, screenA, true);
            stack.Register(b, new Recorder("B", calls));
            stack.Register(c, new Recorder("C", calls));
            // Fires after the pushed screen's Added call, as the expected list shows.
            stack.OnPush = s => calls.Add("push " + s.Top().Id);

            stack.Push(a);
            stack.Push(b, new ScreenParams(7));
            stack.Push(c);
            stack.Pop();
            stack.Push(c);
            // Removes every screen above A, top first, then shows A.
            stack.PopUntil(new ScreenId("A"));

            // Registering calls Init, then Hidden. A push hides the old top unless it stays shown,
            // then adds the new one. A pop removes the top and shows the screen it uncovers.
            Assert.Equal(new[]
            {
                "A.Init", "A.Hidden", "B.Init", "B.Hidden", "C.Init", "C.Hidden",
                "A.Added0", "push A", "B.Added7", "push B", "B.Hidden", "C.Added0", "push C",
                "C.Removed", "B.Visible",
                "B.Hidden", "C.Added0", "push C", "C.Removed", "B.Removed", "A.Visible"
            }, calls);
            // Top is A again, and Get returns the registered instance.
            Assert.Equal((a, (IScreen)screenA), (stack.Top().Id, stack.Get(a)));
        }

        private class Needs
        {
            /// <summary>
            /// A private field, which injection fills by its type from what the container has
            /// bound.
            /// </summary>
            [Dependency] private ScreenStack _stack;
            public ScreenStack Stack => _stack;
        }

        private class NeedsUnbound
        {
            /// <summary>
            /// Uri is never bound, so injecting this class throws.
            /// </summary>
            [Dependency] private Uri _unbound;
        }

        [Fact]
        public void InjectionFillsEveryDependencyFieldAndRefusesWhatIsNotBound()
        {
            var stack = new ScreenStack();
            Container.Bind(stack);
            var needs = new Needs();
            needs.Inject();

            Assert.Same(stack, needs.Stack);
            Assert.Throws<InvalidOperationException>(() => new NeedsUnbound().Inject());
        }

        [Fact]
        public void BoardHitsGoOnOnTheComboColourWhichThenChangesAndAMissDrawsAnother()
        {
            Start();
            var tile = Board.GetTileObject(0, 0).GetComponent<Tile>();
            int combo = Board.GetComboColorIndex();

            // A hit in the combo colour returns true and draws a new combo colour.
            Assert.True(Board.UpdateHit(tile, combo));
            Assert.NotEqual(combo, Board.GetComboColorIndex());
            combo = Board.GetComboColorIndex();
            // (combo+1)%4 can never equal the combo colour, so this is a miss: it returns false,
            // yet the colour is redrawn too.
            Assert.False(Board.UpdateHit(tile, (combo + 1) % 4));
            Assert.NotEqual(combo, Board.GetComboColorIndex());
        }

        [Fact]
        public void BoardRepaintsInItsColoursAndKeepsOneCoinOnAnotherTile()
        {
            Start();
            var tile = Board.GetTileObject(1, 1).GetComponent<Tile>();
            var seen = new HashSet<int>();
            // 200 repaints are enough to see each of the four colours, and only those.
            for (int i = 0; i < 200; i++)
            {
                Board.Repaint(tile);
                seen.Add(tile.ColorIndex);
            }
            Assert.Equal(new[] { 0, 1, 2, 3 }, seen.OrderBy(x => x));

            Board.PlaceCoin(tile);
            // Placing a coin again still leaves a single coin.
            Board.PlaceCoin(tile);
            var coins = Resources.FindObjectsOfTypeAll<BoxCollider>().Where(c => c.tag == "Coin").ToList();
            Assert.Single(coins);
            // The coin is put on a tile other than the one passed in.
            Assert.NotEqual(tile.transform.position, coins[0].transform.position);
            Board.DestroyCoin();
            Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<BoxCollider>(), c => c.tag == "Coin");
        }

        /// <summary>
        /// Any MonoBehaviour will do to run coroutines on.
        /// </summary>
        private class Runner : MonoBehaviour
        {
        }

        private static Shop NewShop(IReceiptValidator validator)
        {
            // A shop over all IAP products, using the given validator.
            return new Shop(new ShopProducts(IAPs.All), validator, new AndroidPurchaseRestorer(), new EmptyLogger());
        }

        /// <summary>
        /// Keeps the product it is given and never calls back; it is used only to obtain a
        /// purchased Product with its receipt.
        /// </summary>
        private class Captured : IReceiptValidator
        {
            public Product Product;
            public void Validate(Product product, Action<ValidationStatus> onValidation) => Product = product;
        }

        /// <summary>
        /// Header 200 means validated and valid, 400 means validated but invalid, and no header
        /// means no validation was performed.
        /// </summary>
        [Theory]
        [InlineData("200", true, true)]
        [InlineData("400", true, false)]
        [InlineData(null, false, false)]
        public void ReceiptValidatorsTakeTheServersStatus(string status, bool performed, bool valid)
        {
            // Port 0 lets the OS pick a free port, which is then released and reused for the HTTP
            // listener.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            var requests = new List<string>();
            Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    // Each request is kept as its path and query plus its body, for the checks
                    // after the loop.
                    requests.Add(context.Request.Url.PathAndQuery + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
                    if (status != null) context.Response.AddHeader("X-Status-Code", status);
                    context.Response.Close();
                }
            });
            // The purchase must succeed for Captured to receive a product.
            UnityPurchasing.ApprovePurchasesForTests(true);
            var coroutines = new Coroutines(new GameObject("runner").AddComponent<Runner>());

            foreach (var platform in new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer })
            {
                // The platform decides the receipt format the shop writes.
                Application.platform = platform;
                var captured = new Captured();
                NewShop(captured).Purchase(IAPs.AdRemoval.Id);
                // Android posts the receipt to one URL; iOS fills {0} and {1} of a template, here
                // with sandbox on.
                IReceiptValidator validator = platform == RuntimePlatform.Android
                    ? new AndroidReceiptValidator(url + "android", coroutines, new EmptyLogger())
                    : (IReceiptValidator)new IOSReceiptValidator(new IOSUriBuilder(url + "ios/{0}?sandbox={1}", true), coroutines);
                ValidationStatus? result = null;
                validator.Validate(captured.Product, s => result = s);
                // The answer arrives from another thread, so up to 500 frames run with short
                // sleeps until the callback gives a status.
                for (int i = 0; i < 500 && result == null; i++)
                {
                    Engine.Frame(Host.FRAME);
                    Thread.Sleep(5);
                }
                Assert.Equal((performed, valid), (result.Value.PerformedValidation, result.Value.ReceiptValid));
            }
            // Android's body is JSON holding the receipt, a signature and response code 0.
            Assert.Matches("^/android \\{\"receipt\":\"\\{.*\"signature\":\".+\",\"responseCode\":0\\}$", requests[0]);
            // iOS fills the template with T1 and True, and its body is the product id, a colon and
            // T1.
            Assert.Equal("/ios/T1?sandbox=True " + IAPs.AdRemoval.Id + ":T1", requests[1]);
        }

        private class CountingAds : IAds
        {
            /// <summary>
            /// Counts the interstitials shown; an interstitial is always available and a rewarded
            /// video never is.
            /// </summary>
            public int Shown;
            public bool HasInterstitial() => true;
            public void ShowInterstitial() => Shown++;
            public bool HasRewardedVideo() => false;
            public void ShowRewardedVideo(Action onWatched) { }
        }

        [Fact]
        public void InterstitialsComeEveryNthGameOverUntilAdsAreRemoved()
        {
            var ads = new CountingAds();
            // Every third call shows one, so 6 calls give 2.
            var interstitials = new InterstitialAds(ads, Profile, 3);
            for (int i = 0; i < 6; i++) interstitials.ShowInterstitial();
            Assert.Equal(2, ads.Shown);

            // Once ads are removed, no more are shown.
            Profile.BoughtProduct(IAPs.AdRemoval.Id);
            for (int i = 0; i < 3; i++) interstitials.ShowInterstitial();
            Assert.Equal(2, ads.Shown);
        }

        [Fact]
        public void FreeGiftIsAvailableOnceAnIntervalInTensOfCoins()
        {
            var profile = Profile;
            // A gift every 2 hours, worth 20 to 50 coins.
            var gifter = new FreeGifter(profile, TimeSpan.FromHours(2), 20, 50);

            var gift = gifter.ConsumeFreeGift();
            Assert.True(gift.Available);
            // Gifts come in steps of ten within that range.
            Assert.Contains(gift.Coins, new[] { 20, 30, 40, 50 });
            var next = gifter.GetGiftStatus();
            Assert.False(next.Available);
            // The gift was just consumed, so almost the full two hours remain.
            Assert.InRange(next.UntilAvailable.TotalMinutes, 119.9, 120);
            // Moving the next gift one second into the past makes it available.
            profile.SetNextFreeGift(DateTime.Now.AddSeconds(-1).Ticks);
            Assert.True(gifter.GetGiftStatus().Available);
        }

        [Fact]
        public void CharacterUnlockerDrawsFromTheLotteryForAHundredCoinsAndUnlocksOffersOnly()
        {
            var profile = Profile;
            // 99 + 51 = 150 coins.
            profile.AddCoins(51);
            var unlocker = new CharacterUnlocker(NewShop(new EmptyReceiptValidator()), profile, GameCharacters.All.ToList(), CharacterOffers.All("https://store.example/other-game"));

            var draw = unlocker.DoLotteryExtraction();
            Assert.True(draw.IsNew);
            // The draw comes from beyond the first two characters.
            Assert.Contains(draw.Character, GameCharacters.All.Skip(2));
            unlocker.LotteryUnlock(draw);
            var stats = unlocker.GetLotteryUnlockStats();
            // A draw costs 100: 150 - 100 = 50 left, which is 50 short of the next draw.
            Assert.Equal((50, false, 50), (profile.Coins, stats.EnoughCoinsForUnlock, stats.RequiredCoinsForNextUnlock));
            Assert.True(profile.HasUnlockedCharacter(draw.Character.Id));

            // An id that names no character unlocks nothing.
            unlocker.IAPUnlock("not.a.character");
            unlocker.IAPUnlock(IAPs.DiscoQueen.Id);
            Assert.Equal(2, GameCharacters.All.Count(c => profile.HasUnlockedCharacter(c.Id)));
            var robo = unlocker.GetCharacterUnlockDetails("robo_dave");
            // An unknown id gives details with neither way to unlock and an empty character id.
            Assert.False(robo.UnlockableByIAP || robo.UnlockableByCrossPromotion);
            Assert.Equal(string.Empty, robo.Character.Id);
            unlocker.UnlockAllCharacters();
            // With every character unlocked, a draw can give nothing new.
            Assert.False(unlocker.DoLotteryExtraction().IsNew);
        }

        [Fact]
        public void TutorialStartsAgainWhenAGameStartsMidTutorial()
        {
            Start(playedTutorial: false);
            Play();
            Land("right");
            Assert.Equal("Gameplay", Top);

            // A game-started event in mid-tutorial sends the tutorial back to its first step.
            Bound<ITutorial>().Consume(TutorialEvents.GameStarted);
            Assert.Equal("Tutorial0", Top);
        }

        [Fact]
        public void CoinsAreTripledOnceTheStoreOwnsTheMultiplier()
        {
            var shop = NewShop(new EmptyReceiptValidator());
            // Before the multiplier is bought, 1 coin stays 1.
            Assert.Equal(1, CoinMultiplier.X3IfBought(Profile, shop).MultiplyCoins(1));

            UnityPurchasing.ApprovePurchasesForTests(true);
            // Bought through the shop rather than recorded on the profile, yet X3IfBought now
            // triples.
            shop.Purchase(IAPs.CoinMultiplier.Id);
            Assert.Equal(3, CoinMultiplier.X3IfBought(Profile, shop).MultiplyCoins(1));
        }
    }
}
