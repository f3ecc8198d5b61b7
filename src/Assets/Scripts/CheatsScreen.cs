/*
 * Debug screen with actions to wipe saved preferences, grant coins, unlock every character and
 * toggle an FPS counter; pushing or popping it only shows or hides its own GameObject.
 */
using UnityEngine;
using Atlas;
using FENBENOR;

namespace DiscoDave
{
    public class CheatsScreen : MonoBehaviour, IScreen
    {
        private const int CHEAT_COINS = 100;

        [Atlas.Dependency]
        private ScreenStack _screenStack;

        [Atlas.Dependency]
        private PlayerProfile _playerProfile;

        [Atlas.Dependency]
        private CharacterUnlocker _characterUnlocker;

        [Atlas.Dependency]
        private FPSCounter _fpsCounter;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
        }

        public void AddedToStack(ScreenParams paramz)
        {
            BecameVisible();
        }

        public void RemovedFromStack()
        {
            BecameHidden();
        }

        public void BecameHidden()
        {
            gameObject.SetActive(false);
        }

        public void BecameVisible()
        {
            gameObject.SetActive(true);
        }

        public void BackButtonHandler()
        {
            _screenStack.Pop();
        }

        public void ResetData()
        {
            // Deletes every PlayerPrefs key, then reloads the active scene by build index so the
            // game starts again from the emptied saved state.
            PlayerPrefs.DeleteAll();
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }

        public void AddCoins()
        {
            // Adds CHEAT_COINS, 100, per press.
            _playerProfile.AddCoins(CHEAT_COINS);
        }

        public void UnlockCharacters()
        {
            _characterUnlocker.UnlockAllCharacters();
        }

        public void ActivateFPSCounter()
        {
            _fpsCounter.ToggleCounter();
        }
    }
}
