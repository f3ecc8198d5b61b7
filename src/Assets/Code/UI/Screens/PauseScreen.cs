/*
 * Pauses the gameplay screen when pushed and resumes it after a countdown. The resume button
 * starts a three-step countdown with a tick sound at each step, then pops this screen and tells
 * the gameplay screen to resume. CancelResuming stops a running countdown and restores the resume
 * button. The gameplay screen is looked up on the stack each time it is needed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave
{
    public class PauseScreen : MonoBehaviour, FENBENOR.IScreen
    {
        [SerializeField] private Button _resumeButton;
        [SerializeField] private Text _countdownText;

        [Atlas.Dependency] private FENBENOR.Coroutines _coroutines;
        [Atlas.Dependency] private FENBENOR.ScreenStack _screenStack;
        [Atlas.Dependency] private DiscoAudio _audio;

        /// <summary>
        /// Handle for the running countdown, used by CancelResuming. BecameVisible clears it.
        /// </summary>
        private Coroutine _resumeCoroutine;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
        }

        private void ResumeGame()
        {
            _screenStack.Pop();
            GameplayScreen gameplayScreen = _screenStack.Get(Screens.Gameplay) as GameplayScreen;
            gameplayScreen.ResumeGame();
        }

        public void ResumeButtonHandler()
        {
            _resumeCoroutine = _coroutines.StartCoroutine(ResumeCoroutine(3));
        }

        public void RemovedFromStack()
        {
            BecameHidden();
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            BecameVisible();
            GameplayScreen gameplayScreen = _screenStack.Get(Screens.Gameplay) as GameplayScreen;
            gameplayScreen.PauseGame();
        }

        public void BecameVisible()
        {
            gameObject.SetActive(true);
            _resumeButton.gameObject.SetActive(true);
            _countdownText.gameObject.SetActive(false);
            _resumeCoroutine = null;
        }

        public void BecameHidden()
        {
            gameObject.SetActive(false);
            _resumeButton.gameObject.SetActive(false);
            _countdownText.gameObject.SetActive(false);
        }

        IEnumerator ResumeCoroutine(float countdown)
        {
            _resumeButton.gameObject.SetActive(false);
            _countdownText.gameObject.SetActive(true);

            // Unscaled time keeps the countdown independent of Time.timeScale.
            float currentTime = Time.unscaledTime;
            float finalTime = currentTime + countdown;

            while (currentTime < finalTime)
            {
                // Time advances at twice the real rate, so each step lasts about half a real
                // second. With a countdown of 3 it shows 3, 2 and 1 and resumes after about 1.5 s.
                float toTime = currentTime + 1;
                int secondsLeft = Mathf.CeilToInt(finalTime - currentTime);
                _countdownText.text = secondsLeft == 0 ? string.Empty : secondsLeft.ToString();
                _audio.PlayScoreTick();

                while (currentTime < toTime)
                {
                    currentTime += Time.unscaledDeltaTime * 2;
                    yield return null;
                }
            }

            ResumeGame();
        }

        public void CancelResuming()
        {
            if (_resumeCoroutine != null)
            {
                _coroutines.StopCoroutine(_resumeCoroutine);
                // Calling BecameVisible again brings back the resume button and hides the
                // countdown text.
                BecameVisible();
            }
        }
    }
}
