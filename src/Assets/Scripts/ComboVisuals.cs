/*
 * Shows the combo counter as text such as "x5", animated with DOTween scale and shake tweens.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave
{
	[RequireComponent(typeof(Text))]
	public class ComboVisuals : MonoBehaviour
	{
		private Text _text;
		private Coroutine _animationCoroutine;
		private Transform _t;
		private long _value;

		private void Awake()
		{
			_t = transform;
			_text = _t.GetComponent<Text>();
		}

		public void UpdateVisuals(long comboCount)
		{
			// Counts below 2 shrink the label to nothing over 0.25 s. A new count of 2 or more
			// resets the scale, then punches and shakes it, and a repeated count of 2 or more
			// changes nothing.
			if (comboCount < 2) {
				_t.DOScale(0.0f, 0.25f).SetEase(Ease.InCubic);
			} else if (comboCount != _value) {
				_text.text = string.Format("x{0}", comboCount);
				_t.localScale = Vector3.one;
				_t.DOPunchScale(Vector3.one * 0.5f, 0.25f, 1, 0f).SetEase(Ease.InQuad);
				_t.DOShakePosition(0.9f, 10, 100);
			}
			_value = comboCount;
		}
	}
}
