/*
 * Creates the game's services when the scene starts, choosing platform-specific versions from
 * Application.platform. Each service is bound into Atlas.Container, so objects with
 * [Atlas.Dependency] fields can be injected with it. Start then registers every screen with the
 * ScreenStack under its Screens id, and pushes the scene and then the main menu. The player
 * profile and navigation analytics are kept in fields because saving, on pause or quit, needs them
 * after Start has finished.
 */
using System;
using System.Linq;
using FENBENOR;
using FENBENOR.IAP;
using SmartLocalization;
using UnityEngine;

namespace DiscoDave
{
    // The start: Unity calls it when the scene loads; it builds the game's classes and joins them.
    public class Main : MonoBehaviour
    {
        [SerializeField] private GameObject _sceneParent;
        [SerializeField] private Board _board;
        [SerializeField] private Character _characterHolderPrefab;
        [SerializeField] private FPSCounter _fpsCounter;

        [SerializeField] private MainMenuScreen _mainMenuScreen;
        [SerializeField] private GameplayScreen _gameplayScreen;
        [SerializeField] private PauseScreen _pauseScreen;
        [SerializeField] private ReviveScreen _reviveScreen;
        [SerializeField] private GameOverScreen _gameOverScreen;
        [SerializeField] private CharacterIAPScreen _characterIAPScreen;
        [SerializeField] private CharacterUnlockScreen _characterUnlockScreen;
        [SerializeField] private ShopScreen _shopScreen;
        [SerializeField] private GiftScreen _giftScreen;
        [SerializeField] private CheatsScreen _cheatsScreen;
        [SerializeField] private RewardedVideoScreen _rewardedVideoScreen;
        [SerializeField] private LocalizationScreen _localizationScreen;
        [SerializeField] private TutorialControlsScreen _tutorialControlsScreen;
        [SerializeField] private TutorialColorsScreen _tutorialColorsScreen;
        [SerializeField] private TutorialCombosScreen _tutorialCombosScreen;

        /// <summary>
        /// These initializers are only defaults; values serialized in the scene replace them.
        /// </summary>
        [SerializeField] private string _defaultCharacterId = "dave";
        [SerializeField] private int _freeGiftIntervalMinutes = 360;
        [SerializeField] private int _freeGiftMinCoins = 20;
        [SerializeField] private int _freeGiftMaxCoins = 50;
        [SerializeField] private int _rewardedVideoCoins = 25;
        [SerializeField] private int _gameOversBetweenInterstitials = 3;
        [SerializeField] private int _rateUsMinimumHighscore = 20;
        [SerializeField] private string _storeUrl = "https://store.example/app";
        [SerializeField] private string _crossPromotionStoreUrl = "https://store.example/other-game";
        [SerializeField] private string _leaderboardId = "discodave.best";
        [SerializeField] private string _adColonyAppId = "discodave-adcolony";
        [SerializeField] private string _adColonyZoneId = "discodave-zone";
        [SerializeField] private string _vungleAndroidAppId = "discodave-android";
        [SerializeField] private string _vungleIosAppId = "discodave-ios";
        [SerializeField] private string _androidValidationUrl = "https://validation.discodave.example/android";
        [SerializeField] private string _iosValidationUrl = "https://validation.discodave.example/ios/{0}?sandbox={1}";
        [SerializeField] private bool _iosSandbox = false;
        [SerializeField] private bool _cheats = true;

        private PlayerProfile _playerProfile;
        private NavigationAnalytics _navigationAnalytics;

        private void Start()
        {
            var platform = Application.platform;
            var coroutines = new Coroutines(this);
            _playerProfile = new PlayerProfile(_defaultCharacterId);
            // The default character is unlocked on every start, so a fresh profile owns it too.
            _playerProfile.UnlockCharacter(_defaultCharacterId);
            var screenStack = new ScreenStack();
            var logger = new ConsoleLogger();
            ILocalizer localizer = new SmrtLocalizer(LanguageManager.Instance);
            var textLocalizer = TextLocalizer.SceneTextLocalizer();
            // Scene texts are localized once here, before any screen is pushed.
            textLocalizer.Localize(localizer);

            // On Android the user id comes from an Android-specific device-info class; on every
            // other platform it comes from SystemInfo.
            string userId = platform == RuntimePlatform.Android ? new AndroidNoPermissionDeviceInfo().DeviceId() : SystemInfo.deviceUniqueIdentifier;
            IAnalytics analytics = new UnityAnalytics(userId);
            _navigationAnalytics = new NavigationAnalytics(screenStack, analytics);

            // These defaults hold on every platform except Android and iPhone. Android replaces
            // only the validator; iPhone replaces both the validator and the restorer.
            IReceiptValidator validator = new EmptyReceiptValidator();
            IPurchaseRestorer restorer = new AndroidPurchaseRestorer();
            if (platform == RuntimePlatform.Android)
            {
                validator = new AndroidReceiptValidator(_androidValidationUrl, coroutines, logger);
            }
            else if (platform == RuntimePlatform.IPhonePlayer)
            {
                validator = new IOSReceiptValidator(new IOSUriBuilder(_iosValidationUrl, _iosSandbox), coroutines);
                restorer = new IOSPurchaseRestorer();
            }
            var shop = new Shop(new ShopProducts(IAPs.All), validator, restorer, logger);
            // Purchases reach the profile through this event, so the shop records a bought product
            // without holding a reference to the profile.
            shop.OnProductPurchased += _playerProfile.BoughtProduct;

            // Off phones, ads are mocked. On phones, one interstitial provider and four video
            // providers are combined, in the order listed.
            bool phone = platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
            IAds ads = new MockAds(coroutines);
            if (phone)
            {
                ads = new Ads(
                    new IInterstitialAdProvider[] { new ChartboostInterstitialAds() },
                    new IVideoAdProvider[] { new ChartboostVideoAds(), new AdColonyVideoAds(_adColonyAppId, _adColonyZoneId), new VungleVideoAds(_vungleAndroidAppId, _vungleIosAppId), new UnityVideoAds() });
            }

            // Leaderboards use a real API on Android only.
            ILeaderboardsAPI leaderboardsApi = platform == RuntimePlatform.Android ? (ILeaderboardsAPI)new AndroidLeaderboarsAPI() : new EmptyLeaderboardsAPI();
            var leaderboards = new Leaderboards(leaderboardsApi, _leaderboardId, logger);
            // The main camera, found by its MainCamera tag, must carry DiscoAudio. The same
            // instance is passed to Game and bound below.
            var audio = Camera.main.GetComponent<DiscoAudio>();
            var game = new Game(_board, coroutines, audio, _cheats);

            // Objects injected later read these bindings. Host.Stack, for example, reads the
            // ScreenStack back through an [Atlas.Dependency] field, which works only after Start
            // has run.
            Atlas.Container.Bind(coroutines);
            Atlas.Container.Bind(_playerProfile);
            Atlas.Container.Bind(screenStack);
            Atlas.Container.Bind(localizer);
            Atlas.Container.Bind(textLocalizer);
            Atlas.Container.Bind(analytics);
            Atlas.Container.Bind(shop);
            Atlas.Container.Bind(ads);
            Atlas.Container.Bind(new InterstitialAds(ads, _playerProfile, _gameOversBetweenInterstitials));
            Atlas.Container.Bind(new RewardedVideos(ads, _playerProfile, _rewardedVideoCoins));
            Atlas.Container.Bind(new FreeGifter(_playerProfile, TimeSpan.FromMinutes(_freeGiftIntervalMinutes), _freeGiftMinCoins, _freeGiftMaxCoins));
            Atlas.Container.Bind(new DiscoRateUs(new RateUs(_storeUrl), _playerProfile, _rateUsMinimumHighscore));
            Atlas.Container.Bind(leaderboards);
            Atlas.Container.Bind(new GameData(GameCharacters.All, _characterHolderPrefab));
            Atlas.Container.Bind(new CharacterUnlocker(shop, _playerProfile, GameCharacters.All.ToList(), CharacterOffers.All(_crossPromotionStoreUrl)));
            Atlas.Container.Bind(game);
            Atlas.Container.Bind(audio);
            // The tutorial is chosen once, at start, from PlayedTutorial: a profile that has
            // already played it gets the empty implementation.
            Atlas.Container.Bind(_playerProfile.PlayedTutorial ? (ITutorial)new EmptyTutorial() : new DiscoTutorial(game, _playerProfile, screenStack, coroutines));
            Atlas.Container.Bind(_fpsCounter);

            // The third argument is true only for Scene and Gameplay. The TutorialRules id holds
            // the colours tutorial screen.
            screenStack.Register(Screens.Scene, new SceneScreen(_sceneParent), true);
            screenStack.Register(Screens.MainMenu, _mainMenuScreen);
            screenStack.Register(Screens.Gameplay, _gameplayScreen, true);
            screenStack.Register(Screens.Pause, _pauseScreen);
            screenStack.Register(Screens.Revive, _reviveScreen);
            screenStack.Register(Screens.GameOver, _gameOverScreen);
            screenStack.Register(Screens.CharacterIAP, _characterIAPScreen);
            screenStack.Register(Screens.CharacterUnlock, _characterUnlockScreen);
            screenStack.Register(Screens.Shop, _shopScreen);
            screenStack.Register(Screens.Gift, _giftScreen);
            screenStack.Register(Screens.Cheats, _cheatsScreen);
            screenStack.Register(Screens.RewardedVideo, _rewardedVideoScreen);
            screenStack.Register(Screens.Localization, _localizationScreen);
            screenStack.Register(Screens.TutorialControls, _tutorialControlsScreen);
            screenStack.Register(Screens.TutorialRules, _tutorialColorsScreen);
            screenStack.Register(Screens.TutorialCombos, _tutorialCombosScreen);

            // The cheat controls on the game-over screen follow the same _cheats flag that is
            // given to Game.
            _gameOverScreen.ChangeCheatsVisibility(_cheats);
            leaderboards.Authenticate();
            audio.PlayMenuMusic(0f);

            // Scene is pushed first, so the main menu sits above it. Host.Describe lists this
            // stack after the first frame.
            screenStack.Push(Screens.Scene);
            screenStack.Push(Screens.MainMenu);
        }

        private void OnApplicationPause(bool paused)
        {
            // Only pausing saves; resuming does nothing.
            if (paused)
            {
                SaveSession();
            }
        }

        private void OnApplicationQuit()
        {
            SaveSession();
        }

        private void SaveSession()
        {
            // Logs the session's navigation, then saves the profile.
            _navigationAnalytics.LogSession();
            _playerProfile.Save();
        }
    }
}
