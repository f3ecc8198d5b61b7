/*
 * Keeps cycling the colours of this object's own materials. Each round swaps the current colours
 * into a random order and blends every material to its new colour over 1/_speed seconds, then
 * starts the next round from where this one ended.
 */
using System.Collections;
using UnityEngine;

public class ColorShuffler : MonoBehaviour
{
	[SerializeField]
	private float _speed;

	private Material[] _mats;

	private void Start()
	{
		_mats = GetComponent<Renderer>().materials;
		StartCoroutine(ColorShufflerCoroutine());
	}

	private IEnumerator ColorShufflerCoroutine()
	{
		Color[] fromColors = new Color[_mats.Length];
		Color[] toColors = new Color[_mats.Length];
		for (int i = 0; i < _mats.Length; i++) {
			fromColors[i] = _mats[i].color;
		}
		while (true) {
			fromColors.CopyTo(toColors, 0);
			ShuffleColors(ref toColors);
			float t = 0;
			while (t < 1) {
				for (int i = 0; i < _mats.Length; i++) {
					_mats[i].color = Color.Lerp(fromColors[i], toColors[i], t);
				}
				t += Time.deltaTime * _speed;
				yield return null;
			}
			toColors.CopyTo(fromColors, 0);
		}
	}

	/// <summary>
	/// Only swaps positions, so the set of colours never changes, only which material holds each
	/// one.
	/// </summary>
	private void ShuffleColors(ref Color[] colors)
	{
		for (int t = 0; t < colors.Length; t++) {
			Color temp = colors[t];
			int random = Random.Range(0, colors.Length);
			colors[t] = colors[random];
			colors[random] = temp;
		}
	}
}
