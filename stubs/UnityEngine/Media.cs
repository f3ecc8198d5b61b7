// Stand-in for Unity's rendering, animation and audio (UnityEngine: Camera, Renderer, Material, textures,
// ParticleSystem, Animation, AnimationCurve, Gradient, AudioSource). Nothing is drawn or heard; the state is kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }

    public sealed class Sprite : Object { }

    public enum TextureFormat { ARGB32, RGB24 }

    public enum RenderTextureFormat { ARGB32 }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// Width, height, depth and format are ignored in this stub, while Unity's RenderTexture
        /// keeps them as its size and depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
        public static RenderTexture active { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private readonly int _width;
        private readonly int _height;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// An empty body here, so the texture stays blank; Unity copies the pixels of the active
        /// render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        // A real PNG of the texture's size: a blank (black) RGB image.
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteInt(header, _width);
            WriteInt(header, _height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            WriteChunk(png, "IHDR", header.ToArray());
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + _width * 3];
                for (int y = 0; y < _height; y++) z.Write(row);
            }
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt(Stream s, int value)
        {
            s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] typeAndData = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(typeAndData);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typeAndData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    public sealed class Material : Object
    {
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

        // Stand-in-only: a blank material.
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            _colors = new Dictionary<string, Color>(source._colors);
            _offsets = new Dictionary<string, Vector2>(source._offsets);
        }

        public Texture mainTexture { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return _offsets.TryGetValue("_MainTex", out var o) ? o : Vector2.zero; } set { SetTextureOffset("_MainTex", value); } }

        /// <summary>
        /// Always true in this stub, while Unity answers false for a property that the material's
        /// shader does not declare.
        /// </summary>
        public bool HasProperty(string propertyName) => true;
        public void SetColor(string propertyName, Color value) => _colors[propertyName] = value;
        public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName, out var c) ? c : Color.white;
        public void SetTextureOffset(string propertyName, Vector2 value) => _offsets[propertyName] = value;
    }

    public class Renderer : Component
    {
        internal Material[] _sharedMaterials = new Material[0];
        [NonSerialized] private bool _instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _sharedMaterials.FirstOrDefault(); }
            set { _sharedMaterials = new[] { value }; }
        }

        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                if (!_instanced) _sharedMaterials = _sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
                _instanced = true;
                return _sharedMaterials.ToArray();
            }
        }
    }

    public sealed class TrailRenderer : Renderer { }

    public sealed class Camera : Behaviour
    {
        public float aspect { get; set; } = (float)Screen.width / Screen.height;
        public RenderTexture targetTexture { get; set; }

        public static Camera main => Engine.AllObjects()
            .Where(g => g.IsLive && g.activeInHierarchy && g.tag == "MainCamera")
            .SelectMany(g => g._components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

        /// <summary>
        /// Does nothing here, while Unity draws the camera's view, into targetTexture when one is
        /// set.
        /// </summary>
        public void Render() { }
    }

    public sealed class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Color startColor { get; set; }
        }

        public int particleCount { get; private set; }

        /// <summary>
        /// Here the count only ever grows. In Unity, particles die at the end of their lifetime,
        /// and the count is capped by the system's maximum.
        /// </summary>
        public void Emit(int count) => particleCount += count;
        public void Emit(EmitParams emitParams, int count) => particleCount += count;
    }

    public sealed class AnimationState
    {
        public float time { get; set; }
        public float length { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        private Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public bool isPlaying { get; private set; }

        public AnimationState this[string clipName]
        {
            get
            {
                if (!_states.TryGetValue(clipName, out var state)) _states[clipName] = state = new AnimationState();
                return state;
            }
        }

        public bool Play() => isPlaying = true;
        /// <summary>
        /// The indexer creates a state for any name, so this always returns true, while Unity
        /// returns false when the clip cannot be played.
        /// </summary>
        public bool Play(string clipName) => isPlaying = this[clipName] != null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// An empty body here, while Unity applies the current animation state to the animated
        /// objects.
        /// </summary>
        public void Sample() { }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    // A curve through its keys: the cubic Hermite between the two keys around the time, clamped outside them.
    // With no keys it evaluates to 0, as Unity's empty curve does.
    [Serializable]
    public sealed class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            int i = 1;
            while (i < keys.Length && keys[i].time < time) i++;
            if (i == keys.Length) return keys[i - 1].value;
            Keyframe a = keys[i - 1], b = keys[i];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    // A gradient as a blank scene gives it: white all along, as Unity's default gradient is.
    [Serializable]
    public sealed class Gradient
    {
        public Color Evaluate(float time) => Color.white;
    }

    public sealed class AudioClip : Object { }

    public enum FFTWindow { Rectangular, BlackmanHarris }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip oneShot) { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
        /// <summary>
        /// Always fills the array with zeros, while Unity writes the spectrum of the playing audio.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 22000f;
    }
}
