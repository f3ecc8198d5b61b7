/*
 * Makes a crowd member play its animation at random intervals and gives it one of six colour
 * schemes through a texture offset. Its per-instance materials are registered with the main
 * camera's ToneChanger so that tone fades reach them.
 */
using System.Collections;
using UnityEngine;

namespace DiscoDave
{
	[RequireComponent(typeof(Animation))]
	public class CrowdAnimation : MonoBehaviour
	{
		private const float PAUSE_MIN = 3f;
		private const float PAUSE_MAX = 6f;
		private const int COLOR_SCHEMES = 6;
		private const float COLOR_OFFSET = 0.08f;

		private Animation _animation;
		private Coroutine _animationCoroutine;
		private Material[] _mats;

		private void Awake()
		{
			_animation = GetComponent<Animation>();
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			_mats = new Material[renderers.Length];
			for (int i = 0; i < _mats.Length; i++) {
				_mats[i] = renderers[i].material;
			}
			// The scheme picks a band of the first material's texture at an offset of scheme/6 +
			// 0.08, so scheme 2 gives about 0.413.
			int random = Random.Range(0, COLOR_SCHEMES);
			_mats[0].mainTextureOffset = new Vector2(0, (float)random / COLOR_SCHEMES + COLOR_OFFSET);

			ToneChanger toneChanger = Camera.main.GetComponent<ToneChanger>();
			toneChanger.AddMaterials(_mats);
		}

		private void OnEnable()
		{
			_animationCoroutine = StartCoroutine(Animate());
		}

		private void OnDisable()
		{
			StopCoroutine(_animationCoroutine);
		}

		/// <summary>
		/// Waits 0–3 s, plays the animation, then waits 3–6 s before the next round. The coroutine
		/// is started on enable and stopped on disable.
		/// </summary>
		private IEnumerator Animate()
		{
			while (true) {
				yield return new WaitForSeconds(Random.Range(0, PAUSE_MIN));
				_animation.Play();
				yield return new WaitForSeconds(Random.Range(PAUSE_MIN, PAUSE_MAX));
			}
		}
	}
}
