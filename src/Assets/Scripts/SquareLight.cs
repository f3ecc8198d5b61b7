/*
 * Drives a light bulb's emission colour and the tint of its ray renderers. SwitchState keeps the
 * RGB and changes only the alpha. Highlight flashes from near-white back to the current colour and
 * uses unscaled time, so it still runs while time is scaled down.
 */
using System.Collections;
using UnityEngine;

namespace DiscoDave
{
	public class SquareLight : MonoBehaviour 
	{
		public enum LightState
		{
			Unlit,
			HalfLit,
			FullyLit
		}
		//cte
		const string EMISSION_COLOR_ID = "_Emission";
        [SerializeField]
        Renderer[] _rays;
        [SerializeField]
        AnimationCurve _burstCurve;
        Renderer _lightbulb;
		Color _color;
		Color _toColor = Color.black;

		void Awake()
		{
            _lightbulb = GetComponent<Renderer>();
		}

		public void SetColor(Color color)
		{
			_color = color;
            _lightbulb.material.SetColor(EMISSION_COLOR_ID, color);
            // The bulb renderer is hidden only for fully transparent black. Unlit keeps the RGB,
            // so it hides the bulb only when the RGB is also zero.
            _lightbulb.enabled = color != BLACK_ALPHA;
            for (int i = 0; i < _rays.Length; i++)
            {
                _rays[i].material.SetColor("_TintColor",color);
            }
        }
		public void SwitchState(LightState state)
		{
			switch(state)
			{
				case LightState.Unlit:
					SetColor(new Color(_color.r, _color.g, _color.b, 0f));
					break;
				case LightState.HalfLit:
					SetColor(new Color(_color.r, _color.g, _color.b, 0.3f));
					break;
				case LightState.FullyLit:
					SetColor(new Color(_color.r, _color.g, _color.b, 1f));
					break;
					
			}
		}
		public void Highlight()
		{
			// Stopping first restarts the burst from white instead of running two bursts at once.
			StopAllCoroutines();
			StartCoroutine(HighlightCoroutine());
		}
		IEnumerator HighlightCoroutine()
		{
			Color fromColor = new Color(1f,1f,1f,0.8f);
			// The burst target is a snapshot of the colour at the moment Highlight is called.
			_toColor = new Color(_color.r, _color.g, _color.b, _color.a);
			
			float burstTime = 0.4f;
			float t = 0f;
			while(t < 1f)
			{
				// Each burst lasts 0.4 seconds of real time, whatever Time.timeScale is.
				t = Mathf.Clamp01(t+ Time.unscaledDeltaTime/burstTime);
				SetColor(Color.Lerp(fromColor, _toColor, _burstCurve.Evaluate(t)));
				_color = _toColor; // the light keeps its own colour under the burst
				yield return null;
			}
		}
        public void ResetBurst()
        {
            // Jumps straight to the last burst target, which is black until Highlight has run
            // once.
            SetColor(_toColor);
        }
        private static Color BLACK_ALPHA = new Color(0, 0, 0, 0);

        public Material GetMaterial()
        {
            return _lightbulb.material;
        }
    }
}
