/*
 * Tints a UI Image with a colour sampled from a Gradient that keeps cycling over time. OnEnable
 * picks a starting point from the element's height on screen plus a configured offset. Update then
 * moves that point forward and wraps it, so each colour comes back every 16 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
namespace DiscoDave
{
	[RequireComponent(typeof(Image))]
    public class GradientColorChanger : MonoBehaviour
    {
        //cte
        private const float FULL_TRANSITION_TIME = 16f;
        /// <summary>
        /// This scales the element's screen height (0..1) down to a head start of at most 0.1 along
        /// the gradient.
        /// </summary>
        private const float ZOOM = 0.1f;

        //serialized
        [SerializeField]
        private Gradient _gradient;
        [SerializeField]
        private float _initialOffset = 0f;

        //data
        private float _offset;
        private Image _image;
		
		private void Awake()
        {
            _image = GetComponent<Image>();
        }

        /// <summary>
        /// Runs on each enable, so a re-enabled element is placed again from its current screen
        /// height and does not resume where it stopped.
        /// </summary>
        private void OnEnable()
        {
            var worldPoint = GetComponent<RectTransform>().position;
            // A null camera is passed, so the RectTransform's world position is used as the screen
            // position.
            var screenPoint = RectTransformUtility.WorldToScreenPoint(null, worldPoint);
            var perc = screenPoint.y / Screen.height;
            // For example, an element at half the screen height gets 0.5 * 0.1 = 0.05, which puts
            // elements higher on screen slightly further along the gradient.
            _offset = Mathf.Clamp01(perc) * ZOOM;
            _offset += _initialOffset;
            // The wrap subtracts 1 only once, so _offset stays in [0,1] only while _initialOffset
            // is at most 1.
            if(_offset > 1f)
            {
                _offset--;
            }
        }

        void Update()
        {
            _offset += Time.deltaTime / FULL_TRANSITION_TIME;
            if(_offset > 1f)
            {
                _offset--;
            }
            _image.color = _gradient.Evaluate(_offset);
        }
    }
}
