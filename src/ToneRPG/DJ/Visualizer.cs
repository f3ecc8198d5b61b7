/*
 * Drives a row of bars from the audio spectrum and tints their emissive materials. Awake takes one
 * material per bar and hands them all to the ToneChanger on the main camera. UpdateVisuals gives
 * each bar an equal slice of the bins and weights later bars more heavily. Bars jump up at once
 * but sink at a fixed rate, and each bar is coloured by its height. SetColor and Highlight change
 * the base tint that the next update applies.
 */
using UnityEngine;
using System.Collections;

namespace DiscoDave
{
    public class Visualizer : MonoBehaviour, IColorableVisual, ISpectrumVisual
    {
        const string EMISSION_COLOR_ID = "_Emission";

        [SerializeField]
        Transform[] _array;
        [SerializeField]
        float _height;
        [SerializeField]
        Gradient _gradient;
        [SerializeField]
        AnimationCurve _burstCurve;

        Material[] _mats;
        Color _color;
        Color _toColor = Color.black;

        void Awake()
        {
            _color = Color.white;
            _mats = new Material[_array.Length];
            for(int i = 0; i < _mats.Length; ++i)
            {
                // Renderer.material returns a per-renderer instance, so each bar's colour can be
                // set on its own.
                _mats[i] = _array[i].GetComponentInChildren<Renderer>().material;
            }

            var toneChanger = Camera.main.GetComponent<ToneChanger>();
            toneChanger.AddMaterials(_mats);
        }

        public void UpdateVisuals(float[] spectrum)
        {
            int len = spectrum.Length;
            int size = _array.Length;
            // Integer division: 64 bins over 10 bars gives 6 bins per bar, and the last 4 bins are
            // never read.
            int chunk = len / size;

            for(int i = 0; i < size; ++i)
            {
                float score = 0.0f;
                for(int j = 0; j < chunk; ++j)
                {
                    score += spectrum[i * chunk + j];
                }
                // The mean is multiplied by the square of the bar's position. The third bar (index
                // 2) gets 9 times its mean.
                score = score / chunk * (i + 1) * (i + 1);

                var target = Mathf.Clamp(score * _height, 0.0f, 15.0f);

                // A taller target replaces the height at once and resets X and Z to 1. Otherwise
                // the bar sinks by 20 units per second, clamped to the range 0 to 15.
                if (_array[i].localScale.y < target)
                {
                    _array[i].localScale = new Vector3(1.0f, target, 1.0f);
                }
                else
                {
                    _array[i].localScale = new Vector3(_array[i].localScale.x, Mathf.Clamp(_array[i].localScale.y - Time.deltaTime * 20.0f, 0.0f, 15.0f), _array[i].localScale.z);
                }

                // The gradient is sampled at height divided by _height, so a bar at full _height
                // takes the gradient's end colour. That colour is then multiplied by the base
                // tint.
                _mats[i].SetColor(EMISSION_COLOR_ID, _color * _gradient.Evaluate(_array[i].localScale.y / _height));
            }
        }

        public void SetColor(Color color)
        {
            // Only stores the tint; the bars show it on the next UpdateVisuals.
            _color = color;
        }

        public void Highlight()
        {
            StartCoroutine(HighlightCoroutine());
        }

        IEnumerator HighlightCoroutine()
        {
            var fromColor = new Color(1.0f, 1.0f, 1.0f, 0.8f);
            _toColor = new Color(_color.r, _color.g, _color.b, _color.a);
            var burstTime = 0.4f;

            var t = 0.0f;
            while (t < 1.0f)
            {
                t = Mathf.Clamp01(t + Time.unscaledDeltaTime / burstTime);
                SetColor(Color.Lerp(fromColor, _toColor, _burstCurve.Evaluate(t)));
                yield return null;
            }
        }
    }
}
