/*
 * Offers a revive after game over. Two coroutines run for _reviveTime seconds: one drains a
 * progress image and pulses the camera tone, the other plays a tick each second. Watching a
 * rewarded video marks the carried GameStatus as revived and restarts gameplay from it. Timing out
 * or cancelling fades the tone back and replaces this screen with game over.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave
{
    public class ReviveScreen : MonoBehaviour, FENBENOR.IScreen
    {
        [Atlas.Dependency] private FENBENOR.ScreenStack _screenStack;
        [Atlas.Dependency] private FENBENOR.IAds _ads;
        [Atlas.Dependency] private DiscoAudio _audio;

        [SerializeField] private int _reviveTime;
        [SerializeField] private Image _progressImage;
        [SerializeField] private AnimationCurve _pulseCurve;

        private ToneChanger _toneChanger;
        private GameStatus _status;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
            _toneChanger = Camera.main.GetComponent<ToneChanger>();
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            _status = paramz.OrDefault<GameStatus>(default(GameStatus));

            BecameVisible();
            StartCoroutine(CountdownTimer());
            StartCoroutine(Beatdown());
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

        System.Collections.IEnumerator Beatdown()
        {
            for (int i = _reviveTime; i > 0; i--)
            {
                _audio.PlayScoreTick(0.1f);
                yield return new WaitForSeconds(1f);
            }
        }

        System.Collections.IEnumerator CountdownTimer()
        {
            var t = 0f;
            var heartbeatTick = 0f;
            while (t < _reviveTime)
            {
                // This is the fractional part of the elapsed seconds, taken before t advances, so
                // the pulse curve sweeps 0 to 1 once per second. For example, t = 2.3 gives 0.3.
                heartbeatTick = t - Mathf.Floor(t);
                t = Mathf.Clamp(t + Time.deltaTime, 0, _reviveTime);

                // The fill drops from 1 to 0. For example, a _reviveTime of 5 at t = 2 gives 0.6.
                _progressImage.fillAmount = 1f - t / _reviveTime;
                _toneChanger.SetTone(_pulseCurve.Evaluate(heartbeatTick));
                yield return new WaitForEndOfFrame();
            }

            Cancel();
        }

        public void ReviveButtonHandler()
        {
            _ads.ShowRewardedVideo(OnAdWatched);
        }

        private void OnAdWatched()
        {
            _status.ConsumedRevive = true;
            // Popping back to the scene screen removes this screen and everything above the scene
            // before gameplay is pushed. The ConsumedRevive flag stops the next game over from
            // offering another revive.
            _screenStack.PopUntil(Screens.Scene);
            _screenStack.Push(Screens.Gameplay, new FENBENOR.ScreenParams(_status));
        }

        public void CancelButtonHandler()
        {
            // Stopping the coroutines first keeps CountdownTimer from calling Cancel a second
            // time.
            StopAllCoroutines();
            Cancel();
        }

        private void Cancel()
        {
            _toneChanger.FadeIn();
            _screenStack.Pop();
            _screenStack.Push(Screens.GameOver);
        }
    }
}
