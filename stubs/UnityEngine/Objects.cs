// Stand-in for Unity's object model (UnityEngine: Object, GameObject, Component, Transform, RectTransform,
// Behaviour, MonoBehaviour and the attributes the game puts on them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { Type = type; }
        public Type Type { get; }
    }

    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        private string _name = string.Empty;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aDead = a is null || a._destroyed;
            bool bDead = b is null || b._destroyed;
            return aDead || bDead ? aDead && bDead : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// The copy's fields, including its name, come straight from the original, so the copy has
        /// the same name, while Unity appends "(Clone)" to it.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            GameObject go = copy as GameObject ?? (copy as Component).gameObject;
            go.transform.position = position;
            go.transform.rotation = rotation;
            return copy;
        }

        private static Object Copy(Object original)
        {
            GameObject go = original as GameObject ?? ((Component)original).gameObject;
            return (Object)Cloner.Clone(go)[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj is null || obj._destroyed) return;
            if (obj is GameObject go) Engine.DestroyGameObject(go);
            else if (obj is Component c) Engine.DestroyComponent(c);
            else obj._destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal string _tag = "Untagged";
        internal int _layer;
        [NonSerialized] internal bool _asset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform in this stub, while Unity gives a new
            // GameObject a plain Transform.
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Register(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public string tag { get { return _tag; } set { _tag = value; } }
        public int layer { get { return _layer; } set { _layer = value; } }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (_transform._parent is null || _transform._parent.gameObject.activeInHierarchy);

        // True for objects of the scene, false for assets (prefabs) and destroyed objects.
        internal bool IsLive
        {
            get
            {
                if (_destroyed) return false;
                Transform t = _transform;
                while (t._parent is object) t = t._parent;
                return !t.gameObject._asset;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return _transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.Type) == null) AddComponent(req.Type);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            if (component is Behaviour behaviour) Engine.RefreshBehaviour(behaviour);
            return component;
        }

        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        // Searches the object itself, then its active children (all of them when includeInactive).
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            found.AddRange(go._components.OfType<T>());
            foreach (var child in go._transform._children.ToArray())
            {
                if (includeInactive || child.gameObject.activeSelf) Collect(child.gameObject, includeInactive, found);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public string tag => _gameObject.tag;

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public Vector3 position
        {
            get { return _parent is null ? _localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, _localPosition); }
            set
            {
                if (_parent is null)
                {
                    _localPosition = value;
                    return;
                }
                Vector3 local = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
                Vector3 s = _parent.lossyScale;
                _localPosition = new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
            }
        }

        private static float Divide(float a, float b) => b == 0f ? 0f : a / b;

        public Quaternion rotation
        {
            get { return _parent is null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (_parent is object) _parent._children.Remove(this);
            _parent = newParent;
            if (newParent is object) newParent._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Engine.Refresh(gameObject);
        }

        /// <summary>
        /// Matches only a direct child by its exact name, while Unity's Find also takes a path of
        /// names separated by '/' to reach deeper descendants.
        /// </summary>
        public Transform Find(string childName) => _children.FirstOrDefault(c => c.name == childName && !c._destroyed);

        public void Rotate(Vector3 axis, float angle)
        {
            _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 _sizeDelta = new Vector2(100, 100);

        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
        /// <summary>
        /// Always centred on the object, as if the pivot were (0.5, 0.5); Unity places the rect by
        /// the pivot. For example, a size of (100, 40) gives x -50, y -20, width 100, height 40.
        /// </summary>
        public Rect rect => new Rect(-_sizeDelta.x / 2, -_sizeDelta.y / 2, _sizeDelta.x, _sizeDelta.y);

        public Vector2 anchoredPosition
        {
            // This is simply the local x and y, whatever the anchors, while Unity measures it from
            // the anchor reference point.
            get { return new Vector2(_localPosition.x, _localPosition.y); }
            set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal bool _running;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                Engine.RefreshBehaviour(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    // Copies a hierarchy for Instantiate: references inside it point at the copies.
    internal static class Cloner
    {
        public static Dictionary<object, object> Clone(GameObject source)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var sources = new List<GameObject>();
            CollectHierarchy(source, sources);
            foreach (var go in sources)
            {
                map[go] = RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
                foreach (var c in go._components) map[c] = Activator.CreateInstance(c.GetType(), true);
            }
            foreach (var pair in map.ToList()) CopyFields(pair.Key, pair.Value, map);
            var root = (GameObject)map[source];
            root._transform._parent = null;
            foreach (var go in sources) Engine.Register((GameObject)map[go]);
            Engine.Refresh(root);
            return map;
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go._transform._children) CollectHierarchy(child.gameObject, all);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            Assembly stubs = typeof(Object).Assembly;
            for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = t.Assembly == stubs || field.IsPublic || field.IsDefined(typeof(SerializeField));
                    if (field.IsNotSerialized || !serialized) continue;
                    field.SetValue(target, Remap(field.GetValue(source), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            // The copy gets a new, empty event, while Unity's Instantiate carries the persistent
            // listeners over to the copy.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(type);
            // Any other value, including an instance of a serializable class, is shared with the
            // original here, while Unity's Instantiate gives the copy its own instance.
            return value;
        }
    }
}
