/*
 * At start, multiplies the scale by screen height over 660 pixels. A 990-pixel screen gives 1.5.
 */
using UnityEngine;

namespace DiscoDave
{
    public class ScaleByScreensize : MonoBehaviour {

        void Start () {
            transform.localScale *= Screen.height / 660.0f;
        }
    }
}
