// Stand-in for Unity's player loop: lifecycle messages, coroutines, time, input and trigger contacts.
// Engine itself is stand-in-only: the host's entry points into the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal Stack<IEnumerator> Routines = new Stack<IEnumerator>();
        internal float WaitUntil;
        internal bool EndOfFrame;
        internal object WaitFor;
        internal int SteppedFrame;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>
    /// Only these keys exist here; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode { None, LeftArrow, RightArrow, UpArrow, DownArrow, S, Escape }

    public static class Input
    {
        private static HashSet<KeyCode> _nextKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static Vector3? _nextMouse;
        private static Vector3? _mouse;
        private static bool _mouseWasDown;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);
        /// <summary>
        /// Only button 0 is ever held here; Unity also reports the right and middle buttons (1 and
        /// 2).
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _mouse.HasValue;
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !_mouseWasDown;

        // Stand-in-only: the key is down during the next frame.
        public static void PressKey(KeyCode key) => _nextKeys.Add(key);

        // Stand-in-only: the left button is held at that position during the next frame.
        public static void PressMouse(Vector3 position) => _nextMouse = position;

        internal static void BeginFrame()
        {
            _keys = _nextKeys;
            _nextKeys = new HashSet<KeyCode>();
            _mouseWasDown = _mouse.HasValue;
            _mouse = _nextMouse;
            _nextMouse = null;
            if (_mouse.HasValue) mousePosition = _mouse.Value;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    // Stand-in-only: the host drives the player loop through these calls.
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly HashSet<(Collider, Collider)> _contacts = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static int _frame;
        private static bool _inFrame;

        // Marks the object and what hangs below it as an asset: it takes no part in the loop.
        public static void MarkAsset(GameObject go)
        {
            go._asset = true;
            Refresh(go);
        }

        // Runs one frame of the given length in seconds.
        public static void Frame(float seconds)
        {
            _frame++;
            _inFrame = true;
            Time.unscaledDeltaTime = seconds;
            // deltaTime takes the host's frame length unclamped; Unity caps it at
            // Time.maximumDeltaTime, so a long frame advances time further here.
            Time.deltaTime = seconds * Time.timeScale;
            Time.unscaledTime += seconds;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            foreach (var b in LiveBehaviours().Where(b => b._running && !b._started))
            {
                b._started = true;
                Send(b, "Start");
            }
            CheckTriggers();
            // Only Update is sent each frame; FixedUpdate and LateUpdate, which Unity also sends,
            // never reach scripts here.
            foreach (var b in LiveBehaviours().Where(b => b._running && b._started)) Send(b, "Update");
            foreach (var c in _coroutines.ToArray())
            {
                bool waiting = c.EndOfFrame || c.SteppedFrame == _frame || c.WaitUntil > Time.time
                    || (c.WaitFor is CustomYieldInstruction y && y.keepWaiting) || (c.WaitFor is Coroutine other && !other.Done);
                if (!waiting && !c.Done) Step(c);
            }
            foreach (var c in _coroutines.Where(c => c.EndOfFrame).ToArray())
            {
                c.EndOfFrame = false;
                Step(c);
            }
            _inFrame = false;
        }

        // Sends OnApplicationQuit, as Unity does when the player quits, and saves PlayerPrefs.
        public static void Quit()
        {
            foreach (var b in LiveBehaviours().Where(b => b._running)) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Destroys every object of the scene (assets stay).
        public static void DestroyScene()
        {
            foreach (var go in _objects.ToArray().Where(g => g.IsLive && g.transform.parent is null)) Object.Destroy(go);
        }

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static GameObject[] AllObjects() => _objects.ToArray();

        private static IEnumerable<Behaviour> LiveBehaviours()
        {
            return _objects.ToArray().Where(g => g.IsLive).SelectMany(g => g._components.ToArray()).OfType<Behaviour>().Where(b => !b._destroyed);
        }

        internal static void Refresh(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is Behaviour b) RefreshBehaviour(b);
            }
            foreach (var child in go._transform._children.ToArray()) Refresh(child.gameObject);
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (b._destroyed || b._gameObject._destroyed) return;
            bool active = b._gameObject.IsLive && b._gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake");
            }
            bool run = active && b._enabled && !b._destroyed;
            if (run && !b._running)
            {
                b._running = true;
                Send(b, "OnEnable");
            }
            else if (!run && b._running)
            {
                b._running = false;
                Send(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour mb) StopCoroutines(mb);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            foreach (var child in go._transform._children.ToArray()) DestroyGameObject(child.gameObject);
            foreach (var c in go._components.ToArray()) DestroyComponent(c);
            go._destroyed = true;
            go._transform._parent?._children.Remove(go._transform);
            _objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b._running)
            {
                b._running = false;
                Send(b, "OnDisable");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            c._destroyed = true;
            if (!(c is Transform)) c._gameObject._components.Remove(c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner._gameObject.IsLive || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { Owner = owner };
            c.Routines.Push(routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c == null) return;
            c.Done = true;
            _coroutines.Remove(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in _coroutines.Where(c => ReferenceEquals(c.Owner, owner)).ToArray()) StopCoroutine(c);
        }

        private static void Step(Coroutine c)
        {
            // Between frames (the host's input), a step belongs to the coming frame.
            c.SteppedFrame = _inFrame ? _frame : _frame + 1;
            c.WaitFor = null;
            c.WaitUntil = 0;
            while (!c.Done && c.Routines.Count > 0)
            {
                IEnumerator top = c.Routines.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    more = false;
                    c.Routines.Clear();
                }
                if (!more)
                {
                    if (c.Routines.Count > 0) c.Routines.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds wait) c.WaitUntil = Time.time + wait.Seconds;
                else if (current is WaitForEndOfFrame) c.EndOfFrame = true;
                else if (current is CustomYieldInstruction || current is Coroutine) c.WaitFor = current;
                else if (current is IEnumerator nested)
                {
                    c.Routines.Push(nested);
                    continue;
                }
                return;
            }
            StopCoroutine(c);
        }

        private static void CheckTriggers()
        {
            var colliders = _objects.ToArray().Where(g => g.IsLive && g.activeInHierarchy).SelectMany(g => g._components.OfType<BoxCollider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    // One trigger is enough for a contact here; Unity sends trigger messages only
                    // when a Rigidbody is involved on one of the two sides.
                    if (!(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    // A contact already seen, or one that ends, sends nothing; Unity sends
                    // OnTriggerStay and OnTriggerExit for these.
                    if (_contacts.Contains((a, b))) continue;
                    foreach (var behaviour in a._gameObject._components.OfType<Behaviour>().ToArray()) Send(behaviour, "OnTriggerEnter", b);
                    foreach (var behaviour in b._gameObject._components.OfType<Behaviour>().ToArray()) Send(behaviour, "OnTriggerEnter", a);
                }
            }
            _contacts.Clear();
            _contacts.UnionWith(now);
        }

        private static bool Overlap(BoxCollider a, BoxCollider b)
        {
            // Boxes are compared along the world axes with rotation ignored; Unity tests the boxes
            // as rotated with their transforms.
            Vector3 d = a.transform.position - b.transform.position;
            Vector3 s = (Vector3.Scale(a.size, a.transform.lossyScale) + Vector3.Scale(b.size, b.transform.lossyScale)) / 2;
            return Math.Abs(d.x) < Math.Abs(s.x) && Math.Abs(d.y) < Math.Abs(s.y) && Math.Abs(d.z) < Math.Abs(s.z);
        }

        private static void Send(Behaviour target, string message, params object[] args)
        {
            if (target._destroyed) return;
            var key = (target.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (Type t = key.Item1; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                _messages[key] = method;
            }
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }
    }
}
