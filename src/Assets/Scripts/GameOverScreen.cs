/*
 * Shows the end-of-run results. The score counts up along an animation curve with rising tick
 * sounds, then settles with the best score, a new-best effect when earned, and the coin total. On
 * becoming visible it fills a banner stack with lottery, free gift, rate-us and rewarded-ad
 * banners, whose taps push other screens or start ads. Once the banner animation duration has
 * passed, it asks for an interstitial. The score is also reported to the leaderboards, and buttons
 * lead to gameplay, shop, character selection, settings, cheats, ad removal and a native share of
 * a rendered image.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Atlas;
using FENBENOR;
using FENBENOR.IAP;

namespace DiscoDave
{
    public class GameOverScreen : MonoBehaviour, IScreen
    {
        [SerializeField]
        private Text _scoreText;

        [SerializeField]
        private Text _highscoreText;

        [SerializeField]
        private Text _highscoreLabel;

        [SerializeField]
        private Text _coinsText;

        [SerializeField]
        private Image _coinsIcon;

        [SerializeField]
        private float _scoreAnimationLength;

        [SerializeField]
        private AnimationCurve _scoreAnimationCurve;

        [SerializeField]
        private BannerStack _banners;

        [SerializeField]
        private Sprite _giftSprite;

        [SerializeField]
        private Sprite _adsSprite;

        [SerializeField]
        private Sprite _lotterySprite;

        [SerializeField]
        private GameObject _cheatsButton;

        [SerializeField]
        private ShareCamera _shareCamera;

        [Atlas.Dependency]
        private PlayerProfile _playerProfile;

        [Atlas.Dependency]
        private GameData _gameData;

        [Atlas.Dependency]
        private CharacterUnlocker _characterUnlocker;

        [Atlas.Dependency]
        private Shop _shop;

        [Atlas.Dependency]
        private Leaderboards _leaderboards;

        [Atlas.Dependency]
        private ScreenStack _screenStack;

        [Atlas.Dependency]
        private IAds _ads;

        [Atlas.Dependency]
        private DiscoAudio _audio;

        [Atlas.Dependency]
        private FreeGifter _freeGifter;

        [Atlas.Dependency]
        private DiscoRateUs _rateUs;

        [Atlas.Dependency]
        private InterstitialAds _interstitialAds;

        [Atlas.Dependency]
        private RewardedVideos _rewardedVideos;

        [Atlas.Dependency]
        private ILocalizer _localizer;

        private long _score;
        private long _highscore;
        private long _coins;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
        }

        public void AddedToStack(ScreenParams paramz)
        {
            // Runs before the labels are cleared, so the banners appear at once while the score
            // labels start empty. The coin text set by UpdateProfileInfo stays hidden until
            // AnimateScore finishes.
            BecameVisible();
            _scoreText.text = string.Empty;
            _highscoreText.text = string.Empty;
            _highscoreLabel.text = string.Empty;
            _coinsText.enabled = false;
            _coinsIcon.enabled = false;

            _score = _playerProfile.GetScore();
            _highscore = _playerProfile.GetHighscore();
            _coins = _playerProfile.Coins;
            _leaderboards.ReportScore(_score);
            StartCoroutine(AnimateScore(_score, _highscore, _coins));
            // The interstitial waits for the banner animation duration, not for the score
            // count-up.
            float finalAnimationTime = _banners.ShowBannersAnimDuration();
            StartCoroutine(WaitThenShowInterstitial(finalAnimationTime));
        }

        private void AddLotteryBanner(BannerStack banners)
        {
            var status = _characterUnlocker.GetLotteryUnlockStats();
            if (status.EnoughCoinsForUnlock)
            {
                var text = _localizer.Get("WIN_A_CHARACTER");
                // The lottery banner gets the lottery sprite and a tap action only when a draw is
                // affordable; otherwise it is plain text.
                banners.AddBanner(text, _lotterySprite, ShowUnlockScreen);
            }
            else
            {
                var coinsToTicket = status.RequiredCoinsForNextUnlock;
                // Any count of 1 or less uses the single-coin wording. For example, 1 gives
                // ONE_COIN_FOR_TICKET, and 5 gives COINS_FOR_TICKET with 5.
                var ticketKey = coinsToTicket > 1 ? "COINS_FOR_TICKET" : "ONE_COIN_FOR_TICKET";
                var text = _localizer.Get(ticketKey, coinsToTicket.ToString());
                banners.AddBanner(text);
            }
        }

        private void AddFreeGiftBanner(BannerStack banners)
        {
            var status = _freeGifter.GetGiftStatus();
            if (status.Available)
            {
                var text = _localizer.Get("FREE_GIFT");
                banners.AddBanner(text, _localizer.Get("OPEN"), ShowGiftScreen);
            }
            else
            {
                var remaining = status.UntilAvailable;
                var builder = new StringBuilder();
                // Builds a short countdown from hours and minutes, skipping zero units, and uses
                // seconds only when both are zero. For example, 2h 5m 30s becomes "2h 5m ", and 0h
                // 0m 42s becomes "42s ".
                builder = (remaining.Hours > 0) ? builder.AppendFormat("{0}h ", remaining.Hours) : builder;
                builder = (remaining.Minutes > 0) ? builder.AppendFormat("{0}m ", remaining.Minutes) : builder;
                builder = (builder.Length == 0) ? builder.AppendFormat("{0}s ", remaining.Seconds) : builder;
                var text = _localizer.Get("UNTIL_FREE_GIFT", builder.ToString());
                banners.AddBanner(text);
            }
        }

        public void ChangeCheatsVisibility(bool status)
        {
            _cheatsButton.SetActive(status);
        }

        private void ShowUnlockScreen(StackableBanner banner)
        {
            _screenStack.Push(Screens.CharacterUnlock);
        }

        private void ShowGiftScreen(StackableBanner banner)
        {
            _screenStack.Push(Screens.Gift);
        }

        public void RemovedFromStack()
        {
            BecameHidden();
        }

        public void PlayButtonHandler()
        {
            _screenStack.PopUntil(Screens.Scene);
            _screenStack.Push(Screens.Gameplay);
        }

        public void RemoveAdsHandler()
        {
            _shop.Purchase(IAPs.AdRemoval.Id);
        }

        public void LeaderboardsHandler()
        {
            _leaderboards.Display();
        }

        public void SelectCharacterButtonHandler()
        {
            _screenStack.Push(Screens.CharacterIAP);
        }

        public void ShopButtonHandler()
        {
            _screenStack.Push(Screens.Shop);
        }

        public void CheatsButtonHandler()
        {
            _screenStack.Push(Screens.Cheats);
        }

        public void SettingsButtonHandler()
        {
            _screenStack.Push(Screens.Localization);
        }

        public void ShareButtonHandler()
        {
            NativeShare share = new NativeShare();
            string link = "Disco Dave";
            string iTunesLink = "https://store.example/app";
            // The shared message uses the better of this score and the stored best.
            string text = string.Format("{0} on #discodave! My best is {1}. {2}", _score, Mathf.Max(_score, _highscore), iTunesLink);
            string imageFile = "DiscoDaveScreenshot.png";
            string imagePath = string.Format("{0}/{1}", Application.persistentDataPath, imageFile);
            Debug.Log(imagePath);

            // create image
            var selectedCharacter = _gameData.GetCharacterDefById(_playerProfile.SelectedCharacterId);
            var selectedCharacterPrefab = _gameData.PrefabForCharacter(selectedCharacter);
            // The share camera is active only while it renders the selected character's prefab and
            // the score into the image file, which is then handed to the native share call.
            _shareCamera.gameObject.SetActive(true);
            _shareCamera.CreateImage(selectedCharacterPrefab, _playerProfile.GetScore(), imagePath);
            _shareCamera.gameObject.SetActive(false);
            Debug.Log("Created image. Launching native share...");
            share.Share(text, imagePath, iTunesLink, link);

            Debug.Log("OK");
        }

        private IEnumerator AnimateScore(long score, long highscore, long coins)
        {
            float t = 0f;
            // Skipped when _scoreAnimationLength is zero or less, leaving only the final values
            // set below.
            while(t<_scoreAnimationLength)
            {
                // Takes the curve value at the normalized time, times the score, rounded to whole
                // points for display. The tick plays only when the shown number changes.
                float displayedScore = _scoreAnimationCurve.Evaluate(t / _scoreAnimationLength) * score;
                string newScore = displayedScore.ToString("F0");
                if (_scoreText.text != newScore)
                {
                    // The tick argument rises from 0.5 to 1 with progress, e.g. 100 of 200 gives
                    // 0.75. Max with 1 avoids dividing by zero when the score is 0.
                    _audio.PlayScoreTick(0.5f + 0.5f * displayedScore / Mathf.Max(score, 1));
                    _scoreText.text = newScore;
                }
                t += Time.deltaTime;
                yield return null;
            }
            // A score equal to the stored best also counts as a new best here.
            if(score >= highscore)
            {
                _audio.PlayHighScore();
                _scoreText.transform.DOShakeRotation(0.75f, 10, 100, 90);
                _highscoreLabel.transform.DOShakePosition(0.75f, 10, 100, 90);
            }
            _scoreText.transform.DOPunchScale(Vector3.one * 0.25f, 0.25f, 0, 0);
            _scoreText.text = score.ToString();
            // The best value is shown only when this run fell short of it; otherwise the label
            // reads NEW_BEST.
            _highscoreText.text = (score < highscore)? highscore.ToString() : string.Empty;
            _highscoreLabel.text = (score < highscore) ? _localizer.Get("BEST") : _localizer.Get("NEW_BEST");
            _coinsText.text = coins.ToString();
            _coinsText.enabled = true;
            _coinsIcon.enabled = true;
        }

        public void BecameHidden()
        {
            // Clearing here keeps the next BecameVisible from stacking duplicate banners.
            _banners.Clear();
            gameObject.SetActive(false);
        }

        public void BecameVisible()
        {
            gameObject.SetActive(true);
            // Banners are added in this order and then shown together.
            AddLotteryBanner(_banners);
            AddFreeGiftBanner(_banners);
            AddRateUs(_banners);
            AddWatchAdBanner(_banners);
            _banners.ShowBanners(true);
            UpdateProfileInfo();
        }

        private void UpdateProfileInfo()
        {
            _coinsText.text = _playerProfile.Coins.ToString();
        }

        IEnumerator WaitThenShowInterstitial(float duration)
        {
            yield return new WaitForSeconds(duration);
            _interstitialAds.ShowInterstitial();
        }

        private void AddRateUs(BannerStack banners)
        {
            if (_rateUs.CanRateUs())
            {
                var showRating = new System.Action<StackableBanner>((banner) =>{ _rateUs.HandleWantToRatedUs(); });
                var text = _localizer.Get("RATE_US");
                var confirm = _localizer.Get("OK");
                banners.AddBanner(text, confirm, showRating);
            }
        }

        private void AddWatchAdBanner(BannerStack banners)
        {
            var rewardedStats = _rewardedVideos.Stats();
            if(rewardedStats.VideoAvailable)
            {
                var ads = new System.Action<StackableBanner>((banner) => 
                {
                    _ads.ShowRewardedVideo(OnAdWatched);
                    // Availability is cleared as soon as the banner is tapped, not when the video
                    // finishes; OnAdWatched then pushes the reward screen.
                    _rewardedVideos.AvailableThisTurn = false;
                });
                var text = _localizer.Get("FREE_COINS");
                banners.AddBanner(text, _adsSprite, ads);
            }
        }

        private void OnAdWatched()
        {
            _screenStack.Push(Screens.RewardedVideo);
        }

    }
}
