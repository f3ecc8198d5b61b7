/*
 * End-to-end tests, one for each player-facing job, each driving a fresh host through the HostTest
 * helpers. A test calls Start, then Play and Land or Do commands (call, click, drag, wait, key),
 * and compares Host.Describe text, the top screen, the profile or the captured log. Private fields
 * of Board, Character and DjDeskVisuals are read by reflection where a result only shows in
 * materials. Results that vary between runs, such as coins collected or the size of a gift, are
 * asserted as ranges.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace DiscoDave.Tests
{
    // One test a job of DESIGN.md, played through the host as a player would.
    public class JobTests : HostTest
    {
        /// <summary>
        /// Non-public instance fields, for reading private state by reflection.
        /// </summary>
        private const BindingFlags FIELD = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Board's private palette, indexed by colour index, so it can be compared with emission
        /// colours.
        /// </summary>
        private static Color[] Colors => (Color[])typeof(Board).GetField("_colors", FIELD).GetValue(Board);

        [Fact]
        public void StartShowsTheMenuWithBestAndCoinsAndOnAFirstRunOnlyTapToPlay()
        {
            // On a first run there is no best yet, so the menu only offers to start.
            Start(playedTutorial: false);
            Assert.Equal("[Scene > MainMenu]\n  tapToPlayLabel=TAP TO PLAY", Host.Describe());

            // Recorded before the second Start; a fresh profile holds 99 coins, which every coin
            // total in these tests starts from.
            Profile.SubmitScore(12);
            Start();
            Assert.Equal("[Scene > MainMenu]\n  highScore=12\n  coins=99\n  bestLabel=BEST", Host.Describe());
        }

        [Fact]
        public void PlayScoresLandingsCashesCombosCollectsCoinsAndDaveDiesOnHisOwnColour()
        {
            // Coins x3 is owned before the game starts, so collected coins are tripled.
            Profile.BoughtProduct(IAPs.CoinMultiplier.Id);
            Start();
            Play();
            // From (1,-1) to (1,0), a combo-colour tile: score 1, combo 1.
            var hit = Land("swipe right", Board.GetComboColorIndex());
            Assert.Equal((1L, 1), (hit.Score, hit.Combo));
            var daveMaterial = (Material)typeof(Character).GetField("_material", FIELD).GetValue(Dave);
            // Dave's texture row follows the new combo colour: with combo index 1 the offset is
            // (1+2)/6 = 0.5.
            Assert.Equal((Board.GetComboColorIndex() + 2) / 6f, daveMaterial.mainTextureOffset.y);
            var coin = Resources.FindObjectsOfTypeAll<BoxCollider>().Single(c => c.tag == "Coin");
            // The coin is moved onto tile (2,0), where the next swipe up lands.
            coin.transform.position = Board.GetTileObject(2, 0).transform.position;

            // Goes from (1,0) to (2,0) in the combo colour, taking the coin, then to (2,1) in
            // another colour, which cashes the streak.
            var cashed = Streak("swipe up", "swipe right");

            // Cashing resets the combo to 0 and counts one cashed combo.
            Assert.Equal((7L, 0, 1), (cashed.Score, cashed.Combo, cashed.ComboCount));
            Assert.Contains("scoreVisuals=", Do("wait 0.5"));
            // Tile (1,0) was the first combo tile; half a second later its emission matches its
            // own palette colour.
            var pulsed = Board.GetTileObject(1, 0).GetComponent<Tile>();
            Assert.Equal(Colors[pulsed.ColorIndex], pulsed.GetComponentInChildren<Renderer>().material.GetColor("_Emission"));
            // The coin count is a range; each coin adds 3 to the 99 the profile began with.
            Assert.InRange(cashed.Coins, 1, 2);
            Assert.Equal(99 + 3 * cashed.Coins, Profile.Coins);
            Die();
            // A first death offers a revive.
            Assert.Equal("Revive", Top);
        }

        [Fact]
        public void FirstRunTutorialShowsControlsColoursAndCombosThenIsMarkedAsPlayed()
        {
            Start(playedTutorial: false);
            Play();
            Do("click deathTogglerButton");
            Assert.Equal("Tutorial0", Top);
            Land("right");
            StepUntil(() => Top == "Tutorial1");
            // Feeds the tutorial the translation of CharacterEvent.None directly instead of an
            // event from play.
            Bound<ITutorial>().Consume(TutorialEventTranslator.Translatate(CharacterEvent.None));
            Do("wait 0.6", "up");
            StepUntil(() => Top == "Tutorial2");
            Do("wait 0.6", "right");
            Assert.Equal("Gameplay", Top);
            // One more move after a second, after which the profile records the tutorial as
            // played.
            Do("wait 1.1", "down");

            Assert.True(Profile.PlayedTutorial);
        }

        [Fact]
        public void PauseResumesAfterACountdownThatCanBeCancelled()
        {
            Start();
            Play();
            Do("click pauseButton");
            // Pausing stops time, so the time scale is 0.
            Assert.Equal(("Pause", 0f), (Top, Time.timeScale));

            // Resuming starts a countdown from 3 instead of returning at once.
            Assert.EndsWith("countdownText=3", Do("call PauseScreen.ResumeButtonHandler"));
            // Cancelled after half a second, the countdown disappears, and two more seconds leave
            // the game paused.
            Assert.Equal("[Scene > Gameplay > Pause]", Do("wait 0.5", "call PauseScreen.CancelResuming", "wait 2"));
            // Left to run its three seconds, the countdown ends the pause.
            Do("call PauseScreen.ResumeButtonHandler", "wait 3");

            Assert.Equal(("Gameplay", 1f), (Top, Time.timeScale));
        }

        [Fact]
        public void ReviveByVideoPlaysOnOnceThenTheGameIsOver()
        {
            Start();
            Play();
            Land("right", Board.GetComboColorIndex());
            Die();
            Assert.Equal("Revive", Top);

            // Reviving puts Dave back at (1,-1) like a new game, which is why Play is used to
            // reset the tracked tile.
            Play("call ReviveScreen.ReviveButtonHandler");
            // The log line of either ad plug-in shows that a video was played.
            Assert.Matches("video shown|ad played", Log.ToString());
            // The score goes on from 1, so the revived landing makes it 2.
            Assert.Equal(2, Land("right", Board.GetComboColorIndex()).Score);
            // A second death offers no revive.
            Die();

            Assert.Equal("GameOver", Top);
        }

        [Fact]
        public void GameOverCountsTheScoreUpShowsBestCoinsAndBannersReportsTheScoreAndPlaysAgain()
        {
            // A best of 5, which this game's score of 1 will not beat.
            Profile.SubmitScore(5);
            Start();
            PlayAndDie();
            // Skipping the revive goes to game over, and the wait lets the score finish counting
            // up.
            string screen = Do("call ReviveScreen.CancelButtonHandler", "wait 1");

            // The screen shows the score 1, the old best 5, 99 coins and the banners in order.
            Assert.Equal("[Scene > GameOver]\n  scoreText=1\n  highscoreText=5\n  highscoreLabel=BEST\n  coinsText=99\n"
                + "  text=ONE COIN FOR A TICKET\n  text=FREE GIFT!\n  imageText=OPEN\n  text=FREE COINS!", screen);
            // The score is posted to the leaderboard with id discodave.best.
            Assert.Equal(("discodave.best", 1L), Social.Scores.Last());
            Do("call GameOverScreen.PlayButtonHandler");
            Assert.Equal("Gameplay", Top);
        }

        [Fact]
        public void ShareWritesTheScoreImageAsAPngThenSharesIt()
        {
            Start();
            PlayAndDie();
            Do("call ReviveScreen.CancelButtonHandler", "call GameOverScreen.ShareButtonHandler");

            // The share image is written under the per-test data folder.
            string image = Path.Combine(Application.persistentDataPath, "DiscoDaveScreenshot.png");
            // These are the first bytes of every PNG file.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(image).Take(4));
            // The best equals this game's 1 because the profile had none before.
            Assert.Contains("Share: \"1 on #discodave! My best is 1. https://store.example/app\" with " + image, Log.ToString());
        }

        [Fact]
        public void CharacterCarouselShowsEachCharacterBuysOneUnlocksOneByCrossPromotionAndPlays()
        {
            // Runs on the desktop platform here instead of the default Android.
            Start(platform: RuntimePlatform.LinuxPlayer);
            Do("call MainMenuScreen.CharactersButtonHandler");
            // One drag to the left shows the next character, priced, with one of five unlocked.
            Assert.Contains("buttonText=$0.99\n  collectionInfoText=1/5 UNLOCKED", Do("drag -400", "wait 1"));
            Do("call CharacterIAPScreen.ButtonHandler");
            // Purchases are still declined, as set in the constructor.
            Assert.Contains("PaymentDeclined", Log.ToString());
            UnityPurchasing.ApprovePurchasesForTests(true);
            Assert.Contains("characterNameText=DISCO QUEEN\n  buttonText=PLAY", Do("call CharacterIAPScreen.ButtonHandler"));

            // A longer drag moves on to a character that is unlocked through another game's store
            // page.
            Assert.Contains("characterNameText=ZOMBIE DAVE\n  buttonText=UNLOCK", Do("drag -1200", "wait 1"));
            Assert.Contains("buttonText=PLAY", Do("call CharacterIAPScreen.ButtonHandler"));
            // Unlocking that character opened the other game's store page.
            Assert.Contains("OpenURL: https://store.example/other-game", Log.ToString());
            Do("call CharacterIAPScreen.ButtonHandler");

            Assert.Equal(("Gameplay", "zombie_dave"), (Top, Profile.SelectedCharacterId));
        }

        [Fact]
        public void CoinLotteryGivesANewCharacterForAHundredCoinsToPlayWith()
        {
            // 101 on top of 99 makes 200, enough for the 100-coin draw.
            Profile.AddCoins(101);
            Start();
            PlayAndDie();
            Do("call ReviveScreen.CancelButtonHandler");
            string screen = Do("click WIN A CHARACTER", "wait 1");

            // 200 - 100 = 100 coins left.
            Assert.Contains("coinsText=100", screen);
            Assert.Contains("newMessageText=NEW!", screen);
            // Read before playing, so the test can see that playing switches to the drawn
            // character.
            string id = Profile.SelectedCharacterId;
            Do("call CharacterUnlockScreen.PlayButtonHandler");
            Assert.Equal("Gameplay", Top);
            Assert.NotEqual(id, Profile.SelectedCharacterId);
            Assert.True(Profile.HasUnlockedCharacter(Profile.SelectedCharacterId));
        }

        [Fact]
        public void FreeGiftGivesCoinsThenTheBannerCountsDownToTheNext()
        {
            Start();
            PlayAndDie();
            string screen = Do("call ReviveScreen.CancelButtonHandler", "click FREE GIFT", "wait 3");

            // 99 plus a gift of 20 to 50 coins.
            Assert.InRange(Profile.Coins, 119, 149);
            Assert.Contains("giftCoins=" + (Profile.Coins - 99), screen);
            // Right after the gift, the next one is shown as 5h 59m away.
            Assert.Contains("text=5h 59m UNTIL FREE GIFT", Do("call GiftScreen.BackButtonHandler"));
        }

        [Fact]
        public void FreeCoinsForARewardedVideo()
        {
            Start();
            PlayAndDie();
            Do("call ReviveScreen.CancelButtonHandler", "click FREE COINS");
            // Clicking opens the video screen; after it plays, 25 coins bring 99 to 124.
            Assert.Equal("RewardedVideo", Top);
            Assert.Contains("giftCoins=25\n  profileCoins=124", Do("wait 3"));

            // Once used, the banner is gone from the game over screen.
            Assert.DoesNotContain("FREE COINS", Do("click continueButton"));
            Assert.Equal("GameOver", Top);
        }

        [Fact]
        public void ShopSellsRemoveAdsAndCoinsX3AndRemembersPurchases()
        {
            Start(platform: RuntimePlatform.LinuxPlayer);
            // Both products are listed at $0.99.
            Assert.Equal("[Scene > MainMenu > Shop]\n  label=$0.99\n  label=$0.99", Do("call MainMenuScreen.ShopButtonHandler"));
            Do("click coinButton");
            // The purchase was declined, so nothing is recorded.
            Assert.False(Profile.HasBoughtProduct(IAPs.CoinMultiplier.Id));

            UnityPurchasing.ApprovePurchasesForTests(true);
            // Once bought, Coins x3 leaves the shop list and its purchased marker is shown.
            Assert.Equal("[Scene > MainMenu > Shop]\n  label=$0.99", Do("click coinButton"));
            Assert.True(Profile.HasBoughtProduct(IAPs.CoinMultiplier.Id));
            Assert.True(Resources.FindObjectsOfTypeAll<Transform>().Single(t => t.name == "purchasedCoin").gameObject.activeSelf);
        }

        [Fact]
        public void LanguageChangesTheTexts()
        {
            Start();
            Do("call MainMenuScreen.SettingsButtonHandler");

            // Switching to German rebuilds the menu in that language.
            Assert.Equal("[Scene > MainMenu]\n  highScore=0\n  coins=99\n  bestLabel=REKORD", Do("call LocalizationScreen.ChangeLanguage de"));
            // The settings label names the chosen language.
            Assert.Equal("GERMAN", Resources.FindObjectsOfTypeAll<Text>().Single(t => t.name == "selectedLanguage").text);
        }

        [Fact]
        public void LeaderboardsAreShown()
        {
            Start();
            Do("call MainMenuScreen.LeaderboardsButtonHandler");

            // Leaderboards open on the same id that scores are posted to.
            Assert.Contains("Google Play Games leaderboard shown: discodave.best", Log.ToString());
        }

        [Fact]
        public void RateUsShowsWhenTheBestIsHighEnoughAndJustEqualledAndOpensTheStore()
        {
            Start();
            Play();
            // Five keys make four combo hits and then a cash, worth 21 in all.
            Assert.Equal(21, Streak("right", "up", "right", "up", "right").Score);
            Die();
            // A first game's best of 21 is high enough, and equalled by this game, so the RATE US
            // banner appears.
            Do("call ReviveScreen.CancelButtonHandler", "click RATE US");

            Assert.Contains("OpenURL: https://store.example/app", Log.ToString());
            // Tapping it opens the store and records that the player rated the game.
            Assert.True(Profile.RatedUs);
        }

        [Fact]
        public void CheatsAddCoinsUnlockCharactersShowTheFrameRateAndResetData()
        {
            Start();
            PlayAndDie();
            // The cheats are run from the game over screen, in this order.
            Do("call ReviveScreen.CancelButtonHandler", "call GameOverScreen.CheatsButtonHandler", "call CheatsScreen.AddCoins", "call CheatsScreen.UnlockCharacters", "call CheatsScreen.ActivateFPSCounter");

            // AddCoins gave 100 on top of 99.
            Assert.Equal(199, Profile.Coins);
            Assert.All(GameCharacters.All, c => Assert.True(Profile.HasUnlockedCharacter(c.Id)));
            // The counter is the one active text ending in FPS.
            Assert.Equal("30 FPS", Resources.FindObjectsOfTypeAll<Text>().Single(t => t.isActiveAndEnabled && t.text.EndsWith("FPS")).text);
            // Resetting data wipes the profile, so the menu is the first-run one again.
            Assert.Equal("[Scene > MainMenu]\n  tapToPlayLabel=TAP TO PLAY", Do("call CheatsScreen.ResetData"));
        }

        [Fact]
        public void TheDiscoSceneTakesTheComboColourAndItsDecorationsMove()
        {
            Start();
            Play();
            Transform rotating = Resources.FindObjectsOfTypeAll<RotateScript>().Single().transform;
            // Recorded first, to show later that it changes.
            Quaternion before = rotating.rotation;
            Land("right", Board.GetComboColorIndex());
            Do("wait 0.5");

            Color combo = Colors[Board.GetComboColorIndex()];
            var desk = (Material)typeof(DjDeskVisuals).GetField("_deskLightMaterial", FIELD).GetValue(Resources.FindObjectsOfTypeAll<DjDeskVisuals>().Single());
            var lit = Resources.FindObjectsOfTypeAll<SquareLight>().Select(l => l.GetMaterial()).Append(desk).Select(m => m.GetColor("_Emission"));
            // Compared as RGB strings, with the emission's alpha dropped; exactly five materials,
            // the square lights and the desk, must match.
            Assert.Equal(Enumerable.Repeat(combo.ToString(), 5), lit.Select(c => new Color(c.r, c.g, c.b).ToString()));
            Do("wait 3");
            // The crowd is animating after three more seconds.
            Assert.True(Resources.FindObjectsOfTypeAll<CrowdAnimation>().Single().GetComponent<Animation>().isPlaying);
            Assert.NotEqual(before, rotating.rotation);
        }

        [Fact]
        public void TheScreenshotKeyWritesTheCamerasViewAsAPng()
        {
            Start();
            Do("key S");

            // The screenshot is written to the working directory, not to the data folder.
            string shot = Directory.GetFiles(".", "Disco Dave_*.png").Single();
            byte[] png = File.ReadAllBytes(shot);
            // Deleted before the assert, so a failed check does not leave the file behind.
            File.Delete(shot);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        }

        [Fact]
        public void AnalyticsLogNavigationGameOverStatsAndTheSession()
        {
            Start();
            PlayAndDie();
            // Quitting ends the session, which prints the navigation totals.
            Engine.Quit();

            string log = Log.ToString();
            Assert.Contains("Analytics ScreenNavigation: screen=Gameplay", log);
            // The stats of the one game: score 1, no combos cashed and no coins.
            Assert.Contains("Analytics GameOverStats: score=1, comboCount=0, comboValueAvg=0, comboValueMax=0, coins=0, playLength=", log);
            // Pause and GameOver stay 0 because the game ended on the revive screen and was never
            // paused.
            Assert.Contains("Analytics ScreenNavigationStats: MainMenu=1, Gameplay=1, Pause=0, GameOver=0", log);
        }
    }
}
