/*
 * Each frame sets a uniform scale of screen height times a factor, so it follows resolution
 * changes. With the default 0.2, a 1080-pixel screen gives 216.
 */
using UnityEngine;

namespace DiscoDave
{
    public class ScreenSizeScaler : MonoBehaviour {
        [SerializeField]
        private float _heightFactor = 0.2f;

        private Transform _transform;

        void Awake() {
            _transform = transform;
        }

        void Update () {
            var finalHeight = Screen.height * _heightFactor;
            _transform.localScale = new Vector3(finalHeight, finalHeight, finalHeight);
        }
    }
}
