/*
 * Main menu. Each time it becomes visible it fills in the high score and coin total. It then shows
 * either the full menu or only a tap-to-play prompt, depending on whether the tutorial has been
 * played. Button handlers push the characters, shop and settings screens on top, open
 * leaderboards, start the ad-removal purchase, or replace the menu with gameplay.
 */
using UnityEngine;
using UnityEngine.UI;

using FENBENOR.IAP;

namespace DiscoDave
{
    public class MainMenuScreen : MonoBehaviour, FENBENOR.IScreen
    {
        [SerializeField] private LogoAnimation _logoAnimation;

        [SerializeField] private GameObject _statsBanner;
        [SerializeField] private Text _highScore;
        [SerializeField] private Text _coins;
        [SerializeField] private GameObject _buttonsParent;
        [SerializeField] private GameObject _tapToPlay;
        [SerializeField] private GameObject _canvas3DCamera;

        [Atlas.Dependency] private PlayerProfile _playerProfile;
        [Atlas.Dependency] private FENBENOR.ScreenStack _screenStack;
        [Atlas.Dependency] private FENBENOR.IAP.Shop _shop;
        [Atlas.Dependency] private FENBENOR.Leaderboards _leaderboards;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            BecameVisible();
            _logoAnimation.ShowLogo();
        }

        public void RemovedFromStack()
        {
            BecameHidden();
            _logoAnimation.HideLogo();
        }

        public void BecameVisible()
        {
            gameObject.SetActive(true);

            // These values are reread on every reveal, so they are current after returning from
            // gameplay or the shop.
            _highScore.text = _playerProfile.GetHighscore().ToString();
            _coins.text = _playerProfile.Coins.ToString();

            // Before the tutorial has been played, the stats and buttons are hidden and only the
            // tap prompt shows.
            if (!_playerProfile.PlayedTutorial)
            {
                _statsBanner.SetActive(false);
                _buttonsParent.SetActive(false);
                _tapToPlay.SetActive(true);
            }
            else
            {
                _statsBanner.SetActive(true);
                _buttonsParent.SetActive(true);
                _tapToPlay.SetActive(false);
            }

            _canvas3DCamera.SetActive(true);
        }

        public void BecameHidden()
        {
            gameObject.SetActive(false);
            // The 3D canvas camera is switched on and off with the menu, so it is off while other
            // screens cover it.
            _canvas3DCamera.SetActive(false);
        }

        public void PlayButtonHandler()
        {
            // Popping first removes the menu rather than leaving it under gameplay on the stack.
            _screenStack.Pop();
            _screenStack.Push(Screens.Gameplay);
        }

        public void LeaderboardsButtonHandler()
        {
            _leaderboards.Display();
        }

        public void RemoveAdsButtonHandler()
        {
            _shop.Purchase(IAPs.AdRemoval.Id);
        }

        public void CharactersButtonHandler()
        {
            _screenStack.Push(Screens.CharacterIAP);
        }

        public void ShopButtonHandler()
        {
            _screenStack.Push(Screens.Shop);
        }

        public void SettingsButtonHandler()
        {
            _screenStack.Push(Screens.Localization);
        }
    }
}
