/*
 * Shows a smoothed frame rate in a text that starts hidden and is toggled by ToggleCounter. Each
 * frame moves the average 10% toward the current rate, starting from the first frame's rate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave
{
	public class FPSCounter : MonoBehaviour
	{
		[SerializeField] private Text _text;

		private float _fps;

		private void Awake()
		{
			_text.gameObject.SetActive(false);
		}

		public void ToggleCounter()
		{
			_text.gameObject.SetActive(!_text.gameObject.activeSelf);
		}

		private void Update()
		{
			if (Time.unscaledDeltaTime > 0f)
			{
				_fps = _fps == 0f ? 1f / Time.unscaledDeltaTime : Mathf.Lerp(_fps, 1f / Time.unscaledDeltaTime, 0.1f);
			}
			_text.text = string.Format("{0:F0} FPS", _fps);
		}
	}
}
