// Stand-in for Unity's platform services (UnityEngine: Debug, Application, Screen, SystemInfo, PlayerPrefs,
// Resources, LayerMask, RectTransformUtility, JsonUtility, WWW; UnityEngine.SceneManagement).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        private static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "DiscoDave");

        // Settable in the stand-in: the host or a test picks the platform (default: a desktop player).
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string productName => "Disco Dave";

        // Settable in the stand-in: the folder that holds PlayerPrefs and the game's files.
        public static string persistentDataPath
        {
            get { return _persistentDataPath; }
            set
            {
                _persistentDataPath = value;
                // Setting the folder also reads PlayerPrefs again from the file in the new folder.
                // Unity's persistentDataPath is read-only.
                PlayerPrefs.Load();
            }
        }

        /// <summary>
        /// Only logs the address. Unity opens it in the device's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size and dpi, whatever the host's display. Unity reports the real screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 440f;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Returns the host's machine name, so every player on one machine shares it. Unity returns
        /// an identifier specific to the device.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _prefs;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                if (_prefs == null) Load();
                return _prefs;
            }
        }

        internal static void Load()
        {
            _prefs = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JsonElement>();
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        private static void Set(string key, object value)
        {
            // Each set rewrites the whole file at once. Unity keeps changes in memory until Save
            // or quit.
            Prefs[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        // Stand-in-only: the host registers the assets that Load finds by path.
        public static void Register(string path, Object asset) => _assets[path] = asset;

        public static Object Load(string path) => _assets.TryGetValue(path, out var asset) ? asset : null;

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Searches only the components of game objects the engine lists as live. Unity's
            // version also returns inactive objects and loaded assets.
            return Engine.AllObjects().Where(g => g.IsLive).SelectMany(g => g._components).OfType<T>().ToArray();
        }
    }

    public static class LayerMask
    {
        private static readonly string[] _layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Share" };

        public static int NameToLayer(string layerName) => Array.IndexOf(_layers, layerName);
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera camera, Vector3 worldPoint)
        {
            if (camera == null) return worldPoint;
            // Maps 100 screen pixels to one world unit around the screen centre, with no
            // projection. Unity projects through the camera, so perspective and field of view play
            // no part here.
            Vector3 local = Quaternion.Inverse(camera.transform.rotation) * (worldPoint - camera.transform.position);
            return new Vector2(Screen.width / 2f + local.x * 100f, Screen.height / 2f + local.y * 100f);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera camera, out Vector2 localPoint)
        {
            // Ignores the camera and the rect's rotation, scale and pivot, and always returns
            // true. Unity returns false when the point does not hit the rect's plane.
            Vector3 p = rect.position;
            localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
            return true;
        }
    }

    public static class JsonUtility
    {
        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized);
        }

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(Fields(obj.GetType()).ToDictionary(f => f.Name, f => f.GetValue(obj)));
        }

        public static T FromJson<T>(string json)
        {
            object result = Activator.CreateInstance(typeof(T), true);
            using (var doc = JsonDocument.Parse(json))
            {
                foreach (var field in Fields(typeof(T)))
                {
                    if (doc.RootElement.TryGetProperty(field.Name, out var value))
                        field.SetValue(result, value.Deserialize(field.FieldType));
                }
            }
            return (T)result;
        }
    }

    // A real HTTP POST; the yield waits for the answer.
    public sealed class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly Task _task;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            responseHeaders = new Dictionary<string, string>();
            _task = Send(url, postData, headers);
        }

        public Dictionary<string, string> responseHeaders { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting => !_task.IsCompleted;

        private async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var content = new ByteArrayContent(postData);
                foreach (var header in headers) content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using (var response = await _client.PostAsync(url, content))
                {
                    var received = new Dictionary<string, string>();
                    foreach (var header in response.Headers.Concat(response.Content.Headers))
                        received[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    received["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode;
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    responseHeaders = received;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        // Stand-in-only: what the host registered to build the scene again.
        public static Action SceneBuilder { get; set; }

        /// <summary>
        /// Always reports build index 0. Unity returns the index of the scene actually loaded.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { buildIndex = 0 };

        public static void LoadScene(int sceneBuildIndex)
        {
            // Ignores the index and rebuilds at once with the registered builder. Unity loads the
            // scene from the build settings at the next frame.
            Engine.DestroyScene();
            SceneBuilder?.Invoke();
        }
    }
}
