/*
 * Makes a DJ rig react to the audio spectrum. Each UpdateVisuals call averages the bins and zeroes
 * any average below the cutoff. It then eases the head forward and turns the hand about Y by
 * amounts proportional to that average, measured from the rest pose captured in Awake.
 */
using UnityEngine;

namespace DiscoDave
{
    public class DjVisuals : MonoBehaviour, ISpectrumVisual
    {
        const float HEAD_BOB_INTENSITY = 10.0f;
        const float HAND_ROT_ANGLE = 1000.0f;

        [SerializeField]
        Transform _head;
        [SerializeField]
        Transform _hand;
        [SerializeField]
        float _cutoff;

        Vector3 _initialHeadPos;
        Quaternion _initialHandRot;
        float _meanSpectrum;

        void Awake()
        {
            _initialHeadPos = _head.localPosition;
            _initialHandRot = _hand.localRotation;
        }

        public void UpdateVisuals(float[] spectrum)
        {
            _meanSpectrum = 0.0f;
            for(int i = 0; i < spectrum.Length; ++i)
            {
                _meanSpectrum += spectrum[i];
            }
            _meanSpectrum /= spectrum.Length;
            if (_meanSpectrum < _cutoff)
            {
                _meanSpectrum = 0.0f;
            }

            // A lerp factor of 15 times deltaTime smooths both motions. At 60 fps each call closes
            // about a quarter of the remaining gap.
            _head.localPosition = Vector3.Lerp(_head.localPosition, _initialHeadPos + HEAD_BOB_INTENSITY * _meanSpectrum * Vector3.forward, 15.0f * Time.deltaTime);
            _hand.localRotation = Quaternion.Lerp(_hand.localRotation, Quaternion.Euler(0.0f, HAND_ROT_ANGLE * _meanSpectrum, 0.0f) * _initialHandRot, 15.0f * Time.deltaTime);
        }
		
    }
}
