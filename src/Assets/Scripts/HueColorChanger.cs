/*
 * Each frame, cycles a material's hue at 0.1 per second, so one full loop takes 10 seconds, while
 * saturation and value stay fixed.
 */
using UnityEngine;

namespace DiscoDave
{
    public class HueColorChanger : MonoBehaviour
    {
        [SerializeField]
        private float _hue;
        [SerializeField]
        private float _saturation;
        [SerializeField]
        private float _value;
        [SerializeField]
        private Material _mat;
        void Update()
        {
            _hue += Time.deltaTime * 0.1f;
            if(_hue > 1f)
            {
                _hue--;
            }
            // This writes to the referenced material, so every renderer that shares it changes
            // colour too.
            _mat.color = Color.HSVToRGB(_hue,_saturation,_value);
        }
    }
}
