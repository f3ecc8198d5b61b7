/*
 * Shows a tutorial screen when it is pushed and reports TutorialComboTimeout to the tutorial after
 * half a second of unscaled time. Hiding it only deactivates the object.
 */
using UnityEngine;

namespace DiscoDave
{
    public class TutorialCombosScreen : MonoBehaviour, FENBENOR.IScreen
    {
        [Atlas.Dependency] private ITutorial _tutorial;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            BecameVisible();
            // The coroutine runs on this MonoBehaviour. If the object is deactivated before 0.5 s
            // pass, Unity stops it and the timeout event is never sent.
            StartCoroutine(NotifyTutorialAfter(0.5f));
        }

        private System.Collections.IEnumerator NotifyTutorialAfter(float delay)
        {
            float passed = 0;
            while (passed < delay)
            {
                passed += Time.unscaledDeltaTime;
                yield return null;
            }
            _tutorial.Consume(TutorialEvents.TutorialComboTimeout);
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
    }
}
