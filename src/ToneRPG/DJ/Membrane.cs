/*
 * Pulses this object's Y scale with the mean of the audio spectrum, keeping X and Z at their
 * starting values.
 */
using UnityEngine;

namespace DiscoDave
{
    public class Membrane : MonoBehaviour, ISpectrumVisual
    {
        Transform _t;
        Vector3 _initialScale;
        float _meanSpectrum;

        void Awake()
        {
            _t = transform;
            _initialScale = _t.localScale;
        }

        public void UpdateVisuals(float[] spectrum)
        {
            _meanSpectrum = 0.0f;
            for (int i = 0; i < spectrum.Length; ++i)
            {
                _meanSpectrum += spectrum[i];
            }
            _meanSpectrum /= spectrum.Length;

            // Each call moves the height halfway toward half the rest height plus 25 times the
            // mean. A silent spectrum therefore settles it at half the rest height.
            _t.localScale = new Vector3(_initialScale.x, (_t.localScale.y + _initialScale.y * 0.5f + _meanSpectrum * 25.0f) / 2.0f, _initialScale.z);
        }
    }
}
