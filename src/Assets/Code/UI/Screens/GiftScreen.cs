/*
 * Opens a free gift as soon as the screen is pushed. It consumes the gift, credits the coins to
 * the profile at once, plays the gift clip and counts the displayed coins up along a curve. Four
 * UIGroupState objects built in Init switch sets of objects for the visible, hidden, opening and
 * opened states. The back button is turned off while opening. The continue button and message
 * appear once 40 percent of the clip plus the 2 second count-up have passed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave
{
    public class GiftScreen : MonoBehaviour, FENBENOR.IScreen
    {
        private const string ANIM_NAME = "Take 001";

        [SerializeField] private Text _profileCoins;
        [SerializeField] private Text _giftCoins;
        [SerializeField] private Text _messageText;
        [SerializeField] private Button _continueButton;
        [SerializeField] private Button _backButton;

        [SerializeField] private AnimationCurve _coinsAnimCurve;
        [SerializeField] private Animation _giftAnimation;
        [SerializeField] private GameObject _giftPanel;
        [SerializeField] private GameObject _canvas3DCamera;

        [Atlas.Dependency] private FENBENOR.ScreenStack _screenStack;
        [Atlas.Dependency] private PlayerProfile _playerProfile;
        [Atlas.Dependency] private FreeGifter _freeGifter;
        [Atlas.Dependency] private DiscoAudio _audio;
        [Atlas.Dependency] private FENBENOR.Coroutines _coroutines;

        /// <summary>
        /// Each state lists objects to enable or disable. Apply switches only those objects, so
        /// states can be layered: opening and opened change a few objects on top of visible.
        /// </summary>
        private UIGroupState _visible;
        private UIGroupState _hidden;
        private UIGroupState _openingGift;
        private UIGroupState _giftOpened;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);

            _visible = new UIGroupState();
            _visible.Enables(gameObject, _giftPanel, _canvas3DCamera);
            // A fresh visit starts with the coin figure, message and continue button hidden until
            // the gift has been opened.
            _visible.Disables(_giftCoins.gameObject, _messageText.gameObject, _continueButton.gameObject);

            _hidden = new UIGroupState();
            _hidden.Disables(gameObject, _giftPanel.gameObject,
                _continueButton.gameObject, _messageText.gameObject,
                _giftCoins.gameObject, _canvas3DCamera);

            _openingGift = new UIGroupState();
            _openingGift.Disables(_backButton.gameObject);

            _giftOpened = new UIGroupState();
            _giftOpened.Enables(_continueButton.gameObject, _messageText.gameObject);
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            BecameVisible();
            AnimationHacks.Reset(_giftAnimation, ANIM_NAME);
            OpenGiftButtonHandler();
        }

        public void RemovedFromStack()
        {
            BecameHidden();
        }

        public void OpenGiftButtonHandler()
        {
            // Callback here to allow the click event to complete before
            // interactable is set to false.
            ButtonHacks.ExecAtEndOfFrame(_coroutines, DisableUIDuringAnimation);

            // Get and store coins
            FreeGiftStatus status = _freeGifter.ConsumeFreeGift();
            // Coins are stored right away. The count-up only displays them, and UpdateProfileCoins
            // at its end shows the new total.
            _playerProfile.AddCoins(status.Coins);

            // Play animation and coins animations
            _giftAnimation.Play(ANIM_NAME);
            // Example: with a 5 s clip the count-up starts at 2 s and runs for 2 s, and the UI
            // unlocks at 4 s, just as the count finishes.
            float clipDuration = _giftAnimation[ANIM_NAME].length;
            StartCoroutine(AnimCoins(status.Coins, clipDuration * 0.4f, 2f));
            StartCoroutine(EnableUIAfterAnimation(clipDuration * 0.4f + 2f));
        }

        private void DisableUIDuringAnimation()
        {
            _openingGift.Apply();
        }

        private System.Collections.IEnumerator AnimCoins(int coins, float wait, float duration)
        {
            yield return new UnityEngine.WaitForSeconds(wait);

            _audio.PlayOpeningGift();
            _giftCoins.gameObject.SetActive(true);

            float elapsed = 0;
            while (elapsed < duration)
            {
                // The curve maps the elapsed fraction to a fraction of the coins. For example, 50
                // coins at a curve value of 0.5 show "25", with F0 rounding to a whole number.
                float percent = elapsed / duration;
                float curveValue = _coinsAnimCurve.Evaluate(percent);
                float displayed = curveValue * coins;
                string newCoins = displayed.ToString("F0");

                // Play sound only when a new number appears
                if (_giftCoins.text != newCoins)
                {
                    _audio.PlayScoreTick();
                    _giftCoins.text = newCoins;
                }

                // This uses scaled time, like WaitForSeconds, so both the wait and the count-up
                // follow Time.timeScale.
                elapsed += Time.deltaTime;
                yield return null;
            }

            _audio.PlayCoinCollect();
            UpdateProfileCoins();
        }

        private System.Collections.IEnumerator EnableUIAfterAnimation(float wait)
        {
            yield return new UnityEngine.WaitForSeconds(wait);
            _giftOpened.Apply();
        }

        public void BecameVisible()
        {
            _visible.Apply();
            // The profile total is refreshed on every reveal, including when a screen above this
            // one is popped.
            UpdateProfileCoins();
        }

        private void UpdateProfileCoins()
        {
            _profileCoins.text = _playerProfile.Coins.ToString();
        }

        public void BecameHidden()
        {
            _hidden.Apply();
        }

        public void BackButtonHandler()
        {
            _screenStack.Pop();
        }
    }
}
