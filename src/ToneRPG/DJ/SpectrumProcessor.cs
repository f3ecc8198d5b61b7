/*
 * Each frame, reads a 64-bin spectrum from the AudioSource on the main camera and passes the same
 * array to every ISpectrumVisual found under this object. It also fans colour changes and
 * highlight requests out to every IColorableVisual below it. Both lists are gathered once in
 * Start, so visuals added afterwards are not reached.
 */
using UnityEngine;

namespace DiscoDave
{
    public class SpectrumProcessor : MonoBehaviour
    {
        float[] _spectrum;
        AudioSource _source;
        ISpectrumVisual[] _spectrumVisuals;
        IColorableVisual[] _colorableVisuals;
        [SerializeField]
        DjDeskVisuals _djDeskVisuals;
        void Start()
        {
            _spectrum = new float[64];
            _source = Camera.main.GetComponent<AudioSource>();
            _spectrumVisuals = GetComponentsInChildren<ISpectrumVisual>();
            _colorableVisuals = GetComponentsInChildren<IColorableVisual>();
		}

        void Update()
        {
            // Reads channel 0 with a Blackman-Harris window. The array is reused every frame, so a
            // visual that holds on to it sees its values overwritten.
            _source.GetSpectrumData(_spectrum, 0, FFTWindow.BlackmanHarris);
            for(int i = 0; i < _spectrumVisuals.Length; ++i)
            {
                _spectrumVisuals[i].UpdateVisuals(_spectrum);
            }
        }

        public void SetColor(Color color)
        {
            for(int i = 0; i < _colorableVisuals.Length; ++i)
            {
                _colorableVisuals[i].SetColor(color);
            }
        }

        public void HighlightVisuals()
        {
            for (int i = 0; i < _colorableVisuals.Length; ++i)
            {
                _colorableVisuals[i].Highlight();
            }
        }
    }
}
