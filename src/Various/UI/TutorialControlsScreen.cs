/*
 * Screen-stack screen that shows and hides itself together with a swipe-hand panel. Adding it or
 * making it visible activates both, and removing or hiding it deactivates both. Init does nothing.
 */
using FENBENOR;
using UnityEngine;

namespace DiscoDave {
    public class TutorialControlsScreen : MonoBehaviour, IScreen {
        [SerializeField]
        private GameObject _swipeHandPanel;

        public void Init() {

        }

        public void AddedToStack(ScreenParams paramz) {
            BecameVisible();
        }

        public void BecameHidden () {
            this.gameObject.SetActive(false);
            _swipeHandPanel.SetActive(false);
        }

        public void BecameVisible () {
            this.gameObject.SetActive(true);
            _swipeHandPanel.SetActive(true);
        }

        public void RemovedFromStack () {
            BecameHidden();
        }
    }
}
