/*
 * Scrolls a material's texture offset at a set speed and wraps each axis back by the span between
 * startingPoint and endPoint. Awake applies the initial offset, Update advances and wraps it each
 * frame, and quitting writes the initial offset back onto the material.
 */
using UnityEngine;

namespace DiscoDave
{
    public class HueScroll : MonoBehaviour
    {
        [SerializeField]
        private Material _material;
        [SerializeField]
        private Vector2 _offsetSpeed;
        private Vector2 _offset;
        [SerializeField]
        private Vector2 _initialOffset = Vector2.zero;
        [SerializeField]
        private Vector2 startingPoint = new Vector2(0f, 0f);
        [SerializeField]
        private Vector2 endPoint = new Vector2(1f, 1f);
        [SerializeField]
        private string textureName = "_MainTex";
        void Awake()
        {
            _offset = _initialOffset;
            _material.SetTextureOffset(textureName, _offset);
        }
        void Update()
        {
            _offset += _offsetSpeed * Time.deltaTime;
            // Only the upper bound is checked, so a negative speed is never wrapped. For example,
            // with start 0, end 1 and x reaching 1.05, x becomes 0.05.
            if (_offset.x > endPoint.x)
            {
                _offset.x -= endPoint.x - startingPoint.x;
            }
            if (_offset.y > endPoint.y)
            {
                _offset.y -= endPoint.y - startingPoint.y;
            }
            _material.SetTextureOffset(textureName, _offset);
        }

        private void OnApplicationQuit()
        {
            _material.SetTextureOffset(textureName, _initialOffset);
        }
    }
}
