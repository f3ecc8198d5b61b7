/*
 * Represents one board tile at a line and column, with a colour index and colour shown as emission
 * and as the tint of its light rays. Initialize has to run first because it fetches the material
 * that SetColor, SetTexture and Pulsate write to. Pulsate flashes the tile from white back to its
 * colour.
 */
using System.Collections;

using UnityEngine;

namespace DiscoDave
{
	public class Tile : MonoBehaviour
	{
		const string EMISSION_COLOR_ID = "_Emission";
		const float PULSATE_SPEED = 1.5f;
		[SerializeField]
		private Transform _meshTransform;
		private Vector3 _diff;
		private Material _material;
        [SerializeField]
        Renderer[] _lightRays;
        private int _line;
		private int _column;
		private int _colorIndex;
		private Color _color;
		public int Line
		{
			get
			{
				return _line;
			}
		}
		public int Column
		{
			get
			{
				return _column;
			}
		}
		public int ColorIndex
		{
			get
			{
				return _colorIndex;
			}
		}
		public void SetColor(int newIndex, Color newColor)
		{
			_colorIndex = newIndex;
			_color = newColor;
			_material.SetColor(EMISSION_COLOR_ID, newColor);
            foreach(var ray in _lightRays)
            {
                // Each ray keeps its current alpha and only takes the new RGB, so ray brightness
                // stays independent of the tile colour.
                ray.material.SetColor("_TintColor",new Color(newColor.r,newColor.g,newColor.b, ray.material.GetColor("_TintColor").a));
            }
        }
		public void SetLight(bool value)
        {
            foreach(var ray in _lightRays)
            {
                ray.enabled = value;
            }
        }
		public void SetTexture(Texture texture)
		{
			_material.mainTexture = texture;
		}
		/// <summary>
		/// Accessing Renderer.material gives this tile its own material instance, so colour changes
		/// don't spread to other tiles. The rays start switched off.
		/// </summary>
		public void Initialize(Transform parent, int line, int column, int colorIndex, Color color)
		{
			this.transform.parent = parent;
			_material = GetComponentInChildren<Renderer>().material;
			_line = line;
			_column = column;
			SetLight(false);
			SetColor(colorIndex, color);
		}
		public void Pulsate(AnimationCurve curve)
		{
			StopAllCoroutines();
			StartCoroutine(LightTileCoroutine(curve));
		}

		/// <summary>
		/// The flash fades from white to the tile colour in about 1/1.5 ≈ 0.67 seconds, then sets
		/// the exact colour so the last curve sample doesn't linger.
		/// </summary>
		IEnumerator LightTileCoroutine(AnimationCurve curve)
		{
			float t = 0f;
			var from = Color.white;
			while(t < 1f)
			{
				_material.SetColor(EMISSION_COLOR_ID, Color.Lerp(from,_color, curve.Evaluate(t)));
				t = Mathf.Clamp01(t+ Time.deltaTime * PULSATE_SPEED);
				yield return null;
			}
			_material.SetColor(EMISSION_COLOR_ID, _color);
		}
	}
}
