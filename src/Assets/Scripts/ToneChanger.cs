/*
 * Fades the _Color of a set of materials between a normal and a toned colour. FadeIn and FadeOut
 * share one coroutine slot, so a new fade cancels the running one and starts from the colours the
 * materials have right now. SetTone sets a blend directly, and quitting writes the toned colour
 * and a zero texture offset back onto all the materials.
 */
using System.Collections;
using UnityEngine;

namespace DiscoDave
{
    public class ToneChanger : MonoBehaviour
    {
        const string COLOR_ID = "_Color";

        [SerializeField]
        private Material[] _materials;
        [SerializeField]
        private Color _tonedColor;
        [SerializeField]
        private Color _normalColor;
        [SerializeField]
        private AnimationCurve _toneCurve;
        [SerializeField]
        private float _toneTransitionTime;

        private Coroutine _fadeToCoroutine;

        public void FadeOut()
        {
            if (_fadeToCoroutine != null)
            {
                StopCoroutine(_fadeToCoroutine);
            }
            // FadeOut goes to _normalColor and FadeIn to _tonedColor.
            _fadeToCoroutine = StartCoroutine(FadeTo(_normalColor));
        }

        public void FadeIn()
        {
            if (_fadeToCoroutine != null)
            {
                StopCoroutine(_fadeToCoroutine);
            }
            _fadeToCoroutine = StartCoroutine(FadeTo(_tonedColor));
        }

        /// <summary>
        /// A value of 0 gives _normalColor and 1 gives _tonedColor. Materials without a _Color
        /// property are skipped here and in every other loop.
        /// </summary>
        public void SetTone(float value)
        {
            for (int i = 0; i < _materials.Length; i++)
            {
                if (_materials[i].HasProperty(COLOR_ID))
                {
                    _materials[i].SetColor(COLOR_ID, Color.Lerp(_normalColor, _tonedColor, value));
                }
            }
        }

        void OnApplicationQuit()
        {
            for (int i = 0; i < _materials.Length; i++)
            {
                if (_materials[i].HasProperty(COLOR_ID))
                {
                    _materials[i].SetColor(COLOR_ID, _tonedColor);
                }
                // The texture offset is reset even on materials that lack _Color.
                _materials[i].mainTextureOffset = Vector2.zero;
            }
        }

        IEnumerator FadeTo(Color target)
        {
            // The start colours are read once when the fade begins, and each material blends from
            // its own start colour.
            Color[] fromColors = new Color[_materials.Length];
            for(int i = 0;  i < _materials.Length; i++)
            {
                if (_materials[i].HasProperty(COLOR_ID))
                {
                    fromColors[i] = _materials[i].GetColor(COLOR_ID);
                }
            }

            float t = 0f;

            while (t < 1f)
            {
                // A _toneTransitionTime of 0 makes the step infinite, so t clamps to 1 and the
                // fade finishes in a single frame.
                t = Mathf.Clamp01(t + Time.deltaTime/_toneTransitionTime);

                for (int i = 0; i < _materials.Length; i++)
                {
                    if (_materials[i].HasProperty(COLOR_ID))
                    {
                        _materials[i].SetColor(COLOR_ID, Color.Lerp(fromColors[i], target, _toneCurve.Evaluate(t)));
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Appends the new materials after the existing ones in their given order. For example, 3
        /// existing and 2 new end up at indices 3 and 4.
        /// </summary>
        public void AddMaterials(Material[] mats)
        {
            int index = _materials.Length;
            System.Array.Resize(ref _materials, index + mats.Length);
            for (int i = index; i < _materials.Length; i++)
            {
                _materials[i] = mats[i - index];
            }
        }
    }
}
