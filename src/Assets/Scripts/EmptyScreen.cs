/*
 * Screen with no content or dependencies: pushing it or making it visible activates its
 * GameObject, popping or hiding it deactivates it, and Init has nothing to do.
 */
using UnityEngine;
using FENBENOR;

namespace DiscoDave
{
    public class EmptyScreen : MonoBehaviour, IScreen
    {
        public void Init()
        {
            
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
    }
}
