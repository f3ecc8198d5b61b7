/*
 * Drives a desk light's emissive colour. SetColor writes the colour into the material's emission
 * property. Highlight runs a 0.4 second burst that fades from near-white back to the last set
 * colour, shaped by the burst curve.
 */
using UnityEngine;
using System.Collections;

namespace DiscoDave
{
    public class DjDeskVisuals : MonoBehaviour, IColorableVisual
    {
        const string EMISSION_COLOR_ID = "_Emission";

        [SerializeField]
        Material _deskLightMaterial;
        [SerializeField]
        AnimationCurve _burstCurve;

        Color _color;
        Color _toColor = Color.black;

        public void SetColor(Color color)
        {
            _color = color;
            _deskLightMaterial.SetColor(EMISSION_COLOR_ID, color);
        }

        public void Highlight()
        {
            StartCoroutine(HighlightCoroutine());
        }

        IEnumerator HighlightCoroutine()
        {
            var fromColor = new Color(1.0f, 1.0f, 1.0f, 0.8f);
            // Taken before the loop because each SetColor call inside the loop overwrites _color.
            _toColor = new Color(_color.r, _color.g, _color.b, _color.a);
            var burstTime = 0.4f;

            var t = 0.0f;
            while (t < 1.0f)
            {
                // Uses unscaled time, so the burst still plays when Time.timeScale is zero or
                // slowed.
                t = Mathf.Clamp01(t + Time.unscaledDeltaTime / burstTime);
                SetColor(Color.Lerp(fromColor, _toColor, _burstCurve.Evaluate(t)));
                yield return null;
            }
        }
    }
}
