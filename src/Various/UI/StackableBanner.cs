using System;
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave {

    public class StackableBanner : MonoBehaviour {

        [SerializeField]
        private Text _text;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Text _imageText;
        [SerializeField]
        private Button _button;

        /// <summary>
        /// The no-op default keeps HandleButton from invoking null.
        /// </summary>
        private Action<StackableBanner> _callback = (a) => { };

        private void Awake() {
            var sounds = Camera.main.GetComponent<DiscoAudio>();
            // Registered before HandleButton, so the sound plays before the custom action.
            _button.onClick.AddListener(sounds.PlayButtonSound);
            _button.onClick.AddListener(HandleButton);
        }

        /// <summary> Sets parameters of the banner instance with defaults if missing. </summary>
        public void SetParams(string text, Sprite icon, string iconText = null, Action<StackableBanner> callback = null) {
            _text.text = text; // Title cannot be omitted.

            // Remove button if missing icon and text.
            if (icon == null && iconText == null) {
                _button.gameObject.SetActive(false);
                return;
            }

            // Text overrides icon
            _image.sprite = icon;
            if (iconText != null) {
                _image.gameObject.SetActive(false);
                _imageText.gameObject.SetActive(true);
                _imageText.text = iconText;
            }

            // A null callback keeps the previous one, at first the no-op.
            if (callback != null) {
                _callback = callback;
            }
        }

        /// <summary> Custom actions will get a reference passed as argument. </summary>
        private void HandleButton() {
            _callback(this);
        }
    }
}
