/*
 * Wraps a plain scene GameObject, rather than a MonoBehaviour, as a screen the stack can manage.
 * Adding or revealing it activates the parent object, and removing or covering it deactivates that
 * object.
 */
using UnityEngine;

namespace DiscoDave
{
    public class SceneScreen : FENBENOR.IScreen 
    {
        private GameObject _sceneParent;
        
        public SceneScreen(GameObject sceneParent)
        {
            _sceneParent = sceneParent;
        }

        public void Init() {}

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            BecameVisible();
        }

        public void BecameVisible()
        {
            _sceneParent.SetActive(true);
        }

        public void RemovedFromStack()
        {
            BecameHidden();
        }

        public void BecameHidden()
        {
            _sceneParent.SetActive(false);
        }
    }
}
