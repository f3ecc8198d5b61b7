/*
 * Contracts for visuals fed a float spectrum, or recoloured and highlighted.
 */
using UnityEngine;

namespace DiscoDave
{
    public interface ISpectrumVisual
    {
        void UpdateVisuals(float[] spectrum);
    }

    public interface IColorableVisual
    {
        void SetColor(Color color);

        void Highlight();
    }
}
