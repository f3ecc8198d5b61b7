/*
 * Runs a character lottery inside a music-box animation. PickButtonHandler performs a draw, and
 * AddedToStack calls it, so each push of the screen draws and unlocks a character at once. A draw
 * hides the controls, spawns the character's model in the music box, and plays the clip with the
 * prize sound while music is paused. After the clip length it shows whether the character is new,
 * its name, and the controls, offering another draw only when the player still has enough coins.
 * Visibility of buttons and labels is driven through named groups set up in Init, which must run
 * first, and popping the screen destroys the spawned model.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Atlas;
using FENBENOR;

namespace DiscoDave
{
    public class CharacterUnlockScreen : MonoBehaviour, IScreen
    {
        private const string ANIMATION_NAME = "Take 001";

        /// <summary>
        /// Group keys for _uiActivator; each names a set of objects switched together at one point
        /// in the screen's lifecycle.
        /// </summary>
        private const string SHOW_WHEN_BECAME_VISIBLE = "show-when-visible";
        private const string HIDE_WHEN_BECAME_VISIBLE = "hide-when-visible";
        private const string HIDE_WHEN_BECAME_HIDDEN = "hide-when-hidden";
        private const string HIDE_DURING_ANIMATION = "hide-during-animation";
        private const string SHOW_AFTER_ANIMATION = "show-after-animation";

        [SerializeField]
        private GameObject _playButton;

        [SerializeField]
        private GameObject _unlockButton;

        [SerializeField]
        private GameObject _backButton;

        [SerializeField]
        private GameObject _coinView;

        [SerializeField]
        private Text _coinsText;

        [SerializeField]
        private Text _buttonCoinsText;

        [SerializeField]
        private Transform _loterryContent;

        [SerializeField]
        private Text _newMessageText;

        [SerializeField]
        private Text _characterNameText;

        [SerializeField]
        private Animation _musicBoxAnimation;

        [SerializeField]
        private Transform _musicBoxCharacterParent;

        [SerializeField]
        private GameObject _canvas3DCamera;

        [Atlas.Dependency]
        private PlayerProfile _playerProfile;

        [Atlas.Dependency]
        private ScreenStack _screenStack;

        [Atlas.Dependency]
        private GameData _gameData;

        [Atlas.Dependency]
        private CharacterUnlocker _characterUnlocker;

        [Atlas.Dependency]
        private DiscoAudio _audio;
        
        [Atlas.Dependency]
        private Coroutines _coroutines;

        [Atlas.Dependency]
        private ILocalizer _localizer;

        private GameObject _unlockedCharacterGo;
        private string _unlockedCharacterId;
        private GroupsActivator _uiActivator = new GroupsActivator();

        public void Init()
        {
            IOC.InjectDependeciesInto(this);

            // An object may sit in several groups, and whichever group is applied last decides its
            // state. For example, the play button is hidden on becoming visible and during the
            // animation, and shown again after it.
            _uiActivator.AddGroup(SHOW_WHEN_BECAME_VISIBLE, new GameObject[] { gameObject, _backButton.gameObject, _coinView.gameObject, _loterryContent.gameObject, _unlockButton, _canvas3DCamera });
            _uiActivator.AddGroup(HIDE_WHEN_BECAME_VISIBLE, new GameObject[] { _newMessageText.gameObject, _characterNameText.gameObject, _playButton });
            _uiActivator.AddGroup(HIDE_WHEN_BECAME_HIDDEN, new GameObject[] { gameObject, _loterryContent.gameObject, _newMessageText.gameObject, _characterNameText.gameObject, _canvas3DCamera });
            _uiActivator.AddGroup(HIDE_DURING_ANIMATION, new GameObject[] { _backButton, _coinView, _unlockButton, _unlockButton, _playButton, _newMessageText.gameObject, _characterNameText.gameObject });
            _uiActivator.AddGroup(SHOW_AFTER_ANIMATION, new GameObject[] { _coinView, _playButton, _backButton, _newMessageText.gameObject });
        }

        public void AddedToStack(ScreenParams paramz)
        {
            BecameVisible();
            UpdatePriceOnButton();
            UpdateCoinsUI();
            // Rewinds the music box before the draw starts its own playback.
            ResetAnimation();
            PickButtonHandler();
        }

        private void ResetAnimation()
        {
            // Sampling at time 0 and then playing and stopping poses the box on its first frame
            // and leaves the clip idle.
            _musicBoxAnimation[ANIMATION_NAME].time = 0;
            _musicBoxAnimation.Sample();
            _musicBoxAnimation.Play();
            _musicBoxAnimation.Stop();
        }

        private void UpdatePriceOnButton()
        {
            var unlockStatus = _characterUnlocker.GetLotteryUnlockStats();
            _buttonCoinsText.text = unlockStatus.UnlockCoins.ToString();
        }

        public void RemovedFromStack()
        {
            BecameHidden();
            RemoveUnlockedCharacter();
        }

        private void RemoveUnlockedCharacter()
        {
            if(_unlockedCharacterGo!= null)
            {
                Destroy(_unlockedCharacterGo);
                _unlockedCharacterGo = null;
            }
        }

        public void PickButtonHandler()
        {
            // Hiding the controls is deferred to the end of the frame through the coroutine host,
            // while the draw itself runs immediately.
            ButtonHacks.ExecAtEndOfFrame(_coroutines, () => DisableUIDuringAnimation());
            var lotteryExtraction = _characterUnlocker.DoLotteryExtraction();
            var character = lotteryExtraction.Character;
            _unlockedCharacterId = character.Id;
            // The extraction is drawn first and then committed with LotteryUnlock; the character
            // id is kept for PlayButtonHandler.
            _characterUnlocker.LotteryUnlock(lotteryExtraction);
            var animLength = StartUnlockAnimation(character, lotteryExtraction.IsNew);
            // Both coroutines wait the same clip length, so the info text and the controls appear
            // together once the animation ends.
            StartCoroutine(ShowCharacterInfo(character, animLength, lotteryExtraction.IsNew));
            StartCoroutine(EnableUIAfterAnimation(animLength));
            // Refreshes the coin label after the draw has been committed.
            UpdateCoinsUI();
        }

        private void DisableUIDuringAnimation()
        {
             _uiActivator.SetActive(HIDE_DURING_ANIMATION, false);
        }

        private IEnumerator EnableUIAfterAnimation(float wait)
        {
            yield return new WaitForSeconds(wait);
            _audio.PauseMusic(false);
            _uiActivator.SetActive(SHOW_AFTER_ANIMATION, true);
            var unlockStatus = _characterUnlocker.GetLotteryUnlockStats();
            // Applied after the group, since SHOW_AFTER_ANIMATION leaves out the unlock button; it
            // shows only when another draw is affordable.
            _unlockButton.SetActive(unlockStatus.EnoughCoinsForUnlock);
        }

        private void UpdateCoinsUI()
        {
            _coinsText.text = _playerProfile.Coins.ToString();
        }

        private float StartUnlockAnimation(CharacterDef character, bool isNew)
        {
            _audio.PauseMusic(true);
            _audio.PlayWinPrize();

            // removing all additional objects
            foreach(Transform t in _musicBoxCharacterParent)
            {
                Destroy(t.gameObject);
            }

            // the character prefab
            GameObject characterPrefab = _gameData.PrefabForCharacter(character);
            _unlockedCharacterGo = Instantiate(characterPrefab);
            Character.ChangeColor(_unlockedCharacterGo, Character.CharacterColor.Default);
            var unlockedCharacterTransform = _unlockedCharacterGo.transform;
            unlockedCharacterTransform.SetParent(_musicBoxCharacterParent, false);
            // A fixed scale and a -90 degree turn about Y are applied in local space, after
            // parenting without keeping the world position.
            unlockedCharacterTransform.localScale = new Vector3(0.23f, 0.23f, 0.23f);
            unlockedCharacterTransform.localRotation = Quaternion.Euler(0f, -90f, 0f);
            _musicBoxAnimation.Play(ANIMATION_NAME);
            // The clip length is returned as the delay for the text and controls.
            return _musicBoxAnimation[ANIMATION_NAME].length;
        }

        private IEnumerator ShowCharacterInfo(CharacterDef character, float animLength, bool isNew)
        {
            yield return new WaitForSeconds(animLength);
            // Picks NEW or ALREADY_OWNED from the extraction's IsNew flag. The name label is
            // switched on here because no group shows it after the animation.
            _newMessageText.text = isNew ? _localizer.Get("NEW") : _localizer.Get("ALREADY_OWNED");
            _characterNameText.text = character.Name;
            _characterNameText.gameObject.SetActive(true);
        }

        public void BackButtonHandler()
        {
            _screenStack.Pop();
        }

        public void PlayButtonHandler()
        {
            // Selects the drawn character, unwinds to the scene screen and starts gameplay.
            _playerProfile.SelectedCharacterId = _unlockedCharacterId;
            _screenStack.PopUntil(Screens.Scene);
            _screenStack.Push(Screens.Gameplay);
        }

        public void BecameHidden()
        {
            // Leaves the buttons and coin view as they were; BecameVisible sets them again on the
            // next push.
            _uiActivator.SetActive(HIDE_WHEN_BECAME_HIDDEN, false);
        }

        public void BecameVisible()
        {
            _uiActivator.SetActive(SHOW_WHEN_BECAME_VISIBLE, true);
            _uiActivator.SetActive(HIDE_WHEN_BECAME_VISIBLE, false);

        }
    }
}
