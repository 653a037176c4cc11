// Stand-in for UnityEngine's object model (Object, Component, Behaviour, GameObject): lookup,
// activation through parents, Destroy and Instantiate as a deep copy whose inner references point
// into the copy. Written from the calls the game's scripts make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int id = nextId++;
        internal bool destroyed;
        public string name { get; set; }

        public int GetInstanceID() { return id; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object u ? this == u : (o == null && destroyed); }
        public override int GetHashCode() { return id; }
        /// <summary>
        /// Uses the short type name, giving "Door (GameObject)", where Unity prints the full name,
        /// "Door (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object o)
        {
            if (o != null) EngineLoop.QueueDestroy(o);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            // Any object marks the root of its hierarchy as persistent; Unity acts only on root
            // objects and logs a warning for any other.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, null, true, position, rotation); }

        static T Instantiate<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Only GameObjects and Components can be copied here; Unity also instantiates other
            // objects, such as ScriptableObjects, which this stub rejects with an
            // ArgumentException.
            if (source == null) throw new ArgumentException("Instantiate: the original is null or not a GameObject/Component");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Cloner.CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            Cloner.CopyFields(map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (placed)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            EngineLoop.Adopt(copy);
            return (T)map[original];
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        /// <summary>
        /// Still returns the GameObject after the component is destroyed, unlike Unity, which
        /// throws a MissingReferenceException.
        /// </summary>
        public GameObject gameObject { get { return go; } }
        // As in Unity, a destroyed component's transform can no longer be read.
        public Transform transform { get { if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it."); return go.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        internal virtual void OnHierarchyChanged() { }
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                OnHierarchyChanged();
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool persistent;
        internal bool isAsset;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Takes any int; Unity keeps layers in 0 to 31 and logs an error for a value outside that
        /// range.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Takes any string; Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.go = this;
            components.Add(transform);
            EngineLoop.Register(this);
        }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && !destroyed && (transform.parent is null || transform.parent.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            EngineLoop.HierarchyChanged(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (!(transform is RectTransform) && type == typeof(RectTransform))
                {
                    var rt = new RectTransform();
                    rt.go = this;
                    transform.MoveTo(rt);
                    components[0] = rt;
                    transform = rt;
                }
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            // The name is copied once and not kept in step with the GameObject; in Unity a
            // component's name always reads and writes its GameObject's.
            c.name = name;
            components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform)
            {
                T found = child.go.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform) child.go.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// Matches the whole name only; Unity also reads a name containing '/' as a path down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in EngineLoop.objects)
                if (go.name == name && go.activeInHierarchy && !go.destroyed) return go;
            return null;
        }
    }

    // Copies a GameObject tree the way Instantiate does: every object and component anew, the
    // serialized fields copied, references into the original tree pointed into the copy.
    static class Cloner
    {
        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.isAsset = true; // not live until the whole tree is copied
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            if (source.transform is RectTransform) copy.AddComponent(typeof(RectTransform));
            map[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                cc.name = copy.name;
                copy.components.Add(cc);
                if (cc is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
                map[c] = cc;
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = CloneTree(child.go, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.transform.CopyLocal(child);
            }
            return copy;
        }

        internal static void CopyFields(Dictionary<object, object> map)
        {
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    for (Type t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                    {
                        bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine") || t == typeof(Behaviour);
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            // Private fields of game scripts are skipped even when marked
                            // [SerializeField], so the copy keeps their initial values, while
                            // Unity copies those fields into the clone.
                            if (!engine && !f.IsPublic) continue;
                            if (f.IsInitOnly && !engine) continue;
                            if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                            object value = f.GetValue(src);
                            if (Copy(value, f.FieldType, map, engine, out object result)) f.SetValue(pair.Value, result);
                        }
                    }
                }
            }
        }

        static bool Copy(object value, Type type, Dictionary<object, object> map, bool engine, out object result)
        {
            result = value;
            if (value == null) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out object mapped)) result = mapped;
                return true;
            }
            if (value is string || type.IsPrimitive || type.IsEnum) return true;
            if (value is Delegate) return engine;
            // The copy's field keeps the same UnityEvent instance as the original, so listeners
            // added to one reach the other; Unity gives the clone its own event.
            if (value is Events.UnityEventBase) return true;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    Copy(arr.GetValue(i), arr.GetType().GetElementType(), map, engine, out object e);
                    copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)value)
                {
                    Copy(item, vt.GetGenericArguments()[0], map, engine, out object e);
                    list.Add(e);
                }
                result = list;
                return true;
            }
            if (vt.IsValueType && !(vt.IsDefined(typeof(SerializableAttribute)) && vt.Assembly == typeof(Cloner).Assembly)) return true;
            if (engine) return true;
            if (vt.IsDefined(typeof(SerializableAttribute)) && !(value is IDictionary))
            {
                object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(vt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
                foreach (var f in vt.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (Copy(f.GetValue(value), f.FieldType, map, false, out object e)) f.SetValue(copy, e);
                }
                result = copy;
                return true;
            }
            return false;
        }
    }
}
