/*
 * Scrolls a RawImage's texture by moving the origin of its UV rect at a constant speed, keeping
 * the starting UV width and height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave {

    [RequireComponent(typeof(RawImage))]
    public class RawImageUVScroll : MonoBehaviour {

        [SerializeField]
        private Vector2 _offsetSpeed;

        private Rect _initialRect;
        private Vector2 _offset;
        private RawImage _rawImage;

        private void Awake() {
            _rawImage = GetComponent<RawImage>();
            _initialRect = _rawImage.uvRect;
        }

        private void Update() {
            _offset += _offsetSpeed * Time.deltaTime;
            // Wraps by one unit, so 1.02 becomes 0.02 and -0.03 becomes 0.97. The offset starts at
            // zero, not at the rect's original origin.
            if (_offset.x > 1.0f)
                _offset.x--;
            if (_offset.y > 1.0f)
                _offset.y--;
            if (_offset.x < 0)
                _offset.x++;
            if (_offset.y < 0)
                _offset.y++;
            _rawImage.uvRect = new Rect(_offset.x, _offset.y, _initialRect.width, _initialRect.height);
        }
    }
}
