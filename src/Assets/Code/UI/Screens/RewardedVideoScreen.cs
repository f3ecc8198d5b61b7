/*
 * Pays out a rewarded-video reward when pushed. It consumes the reward stats, adds the coins to
 * the profile, plays the gift clip and counts the coin figure up along a curve. It then shows a
 * continue button that pops the screen. Visibility is driven by named groups of objects in a
 * GroupsActivator, switched as the screen is shown, hidden and finished animating.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace DiscoDave
{
    public class RewardedVideoScreen : MonoBehaviour, FENBENOR.IScreen
    {
        private const string ANIM_NAME = "Take 001";
        private const string SHOW_WHEN_VISIBLE = "show-when-visible";
        private const string HIDE_WHEN_VISIBLE = "hide-when-visible";
        private const string HIDE_WHEN_HIDDEN = "hide-when-hidden";
        private const string TO_SHOW_AFTER_ANIMATION = "hide-after-animation";

        [SerializeField] private Animation _giftAnimation;
        [SerializeField] private GameObject _giftPanel;
        [SerializeField] private Text _giftCoins;
        [SerializeField] private Text _profileCoins;
        [SerializeField] private Button _continueButton;
        [SerializeField] private AnimationCurve _coinsAnimCurve;
        [SerializeField] private GameObject _canvas3DCamera;

        [Atlas.Dependency] private PlayerProfile _playerProfile;
        [Atlas.Dependency] private FENBENOR.ScreenStack _screenStack;
        [Atlas.Dependency] private DiscoAudio _audio;
        [Atlas.Dependency] private RewardedVideos _rewardedVideos;

        private GroupsActivator _uiActivator;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
            _uiActivator = new GroupsActivator();
            // Some objects, gameObject among them, belong to several groups, so the last SetActive
            // call decides their state. BecameVisible shows the panel and 3D camera and hides the
            // coin figure. BecameHidden switches everything off, including the continue button.
            _uiActivator.AddGroup(SHOW_WHEN_VISIBLE, gameObject, _giftPanel, _canvas3DCamera);
            _uiActivator.AddGroup(HIDE_WHEN_VISIBLE, _giftCoins.gameObject);
            _uiActivator.AddGroup(HIDE_WHEN_HIDDEN, gameObject, _giftCoins.gameObject,
                _giftPanel, _continueButton.gameObject, _canvas3DCamera);
            // This group holds only the continue button and is switched on once the count-up ends.
            _uiActivator.AddGroup(TO_SHOW_AFTER_ANIMATION, _continueButton.gameObject);
            _continueButton.onClick.AddListener(() => _screenStack.Pop());
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            BecameVisible();

            AnimationHacks.Reset(_giftAnimation, ANIM_NAME);
            // The total is shown before the reward is added, so the profile figure changes only
            // when the count-up finishes.
            UpdateProfileCoins();

            // The reward is consumed once per push and credited right away. The animation
            // afterwards only displays it.
            RewardedVideosStats stats = _rewardedVideos.Consume();
            _playerProfile.AddCoins(stats.RewardedCoins);

            // Play animation and coins animations
            _giftAnimation.Play(ANIM_NAME);
            float clipDuration = _giftAnimation[ANIM_NAME].length;
            // Example: with a 5 s clip the count-up starts at 2 s and lasts 2 s, so the continue
            // button appears about 4 s after the push.
            StartCoroutine(AnimCoinsThenCloseScreen(stats.RewardedCoins, clipDuration * 0.4f, 2f));
        }

        private IEnumerator AnimCoinsThenCloseScreen(int coins, float wait, float duration)
        {
            yield return new WaitForSeconds(wait);

            _audio.PlayOpeningGift();
            _giftCoins.gameObject.SetActive(true);

            float elapsed = 0;
            while (elapsed < duration)
            {
                float percent = elapsed / duration;
                float curveValue = _coinsAnimCurve.Evaluate(percent);
                // The curve maps the elapsed fraction to a share of the coins. For example, 40
                // coins at 0.25 show "10", rounded by F0.
                float displayed = curveValue * coins;
                string newCoins = displayed.ToString("F0");

                // Play sound only when a new number appears
                if (_giftCoins.text != newCoins)
                {
                    _audio.PlayScoreTick();
                    _giftCoins.text = newCoins;
                }

                elapsed += Time.deltaTime;
                yield return null;
            }

            _audio.PlayCoinCollect();
            UpdateProfileCoins();

            _uiActivator.SetActive(TO_SHOW_AFTER_ANIMATION, true);
        }

        public void RemovedFromStack()
        {
            BecameHidden();
        }

        private void UpdateProfileCoins()
        {
            _profileCoins.text = _playerProfile.Coins.ToString();
        }

        public void BecameHidden()
        {
            _uiActivator.SetActive(HIDE_WHEN_HIDDEN, false);
        }

        public void BecameVisible()
        {
            _uiActivator.SetActive(SHOW_WHEN_VISIBLE, true);
            _uiActivator.SetActive(HIDE_WHEN_VISIBLE, false);
        }
    }
}
