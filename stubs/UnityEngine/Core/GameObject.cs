// Stand-in for the Unity engine: GameObject (components, activation, tags, Find) and Component.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroy;
        internal bool registered;  // a scene object (not a prefab asset held by Resources)
        internal bool awoken;
        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] types) : this(name, false, true)
        {
            foreach (var t in types) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool register)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
            if (register) { RegisterTree(); Activate(); }
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        internal void RegisterTree()
        {
            registered = true;
            EngineLoop.Register(this);
            foreach (Transform t in transform.children) t.gameObject.RegisterTree();
        }

        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Always the active scene in this stub. Unity gives the scene the object belongs to, so
        /// there an object kept with DontDestroyOnLoad, or one in an additively loaded scene,
        /// reports its own scene rather than the active one.
        /// </summary>
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (!registered) return;
            if (!was && activeInHierarchy) Activate();
            else if (was && !activeInHierarchy) Deactivate();
        }

        // Awake (first time) and OnEnable on this object and its children, as they become active.
        internal void Activate()
        {
            if (!registered || !activeInHierarchy) return;
            var list = new List<GameObject>();
            Collect(this, list);
            foreach (var go in list)
            {
                bool first = !go.awoken;
                go.awoken = true;
                foreach (var c in go.components.ToList())
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        if (first || !mb.awoken) mb.DoAwake();
                        if (mb.enabledField) mb.DoEnable();
                    }
            }
        }
        static void Collect(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelfField || go.destroyed) return;
            list.Add(go);
            foreach (Transform t in go.transform.children.ToList()) Collect(t.gameObject, list);
        }

        internal void Deactivate()
        {
            foreach (Transform t in transform.children.ToList())
                if (t.gameObject.activeSelfField) t.gameObject.Deactivate();
            foreach (var c in components.ToList())
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    mb.StopAllCoroutines();
                    if (mb.enabledField) mb.DoDisable();
                }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform) || (IsUI(type) && !(transform is RectTransform)))
            {
                if (!(transform is RectTransform)) ReplaceTransform(new RectTransform());
                if (type == typeof(RectTransform)) return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && registered && activeInHierarchy)
            {
                mb.DoAwake();
                if (mb.enabledField) mb.DoEnable();
            }
            return c;
        }

        static bool IsUI(Type t) { for (; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.EventSystems.UIBehaviour") return true; return false; }

        void ReplaceTransform(Transform nt)
        {
            Transform old = transform;
            nt.CopyLocal(old);
            nt.gameObject = this; nt.name = name;
            components[components.IndexOf(old)] = nt;
            if (old.parent != null) { int i = old.parent.children.IndexOf(old); old.parent.children[i] = nt; nt.parentField = old.parent; }
            foreach (Transform ch in old.children) { ch.parentField = nt; nt.children.Add(ch); }
            transform = nt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => (Component)GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        internal IEnumerable<object> GetComponentsInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            foreach (Transform t in transform.children.ToList())
                foreach (var c in t.gameObject.GetComponentsInChildren(type, includeInactive)) yield return c;
        }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public bool CompareTag(string t) => tag == t;
        /// <summary>
        /// The options argument is ignored here. With RequireReceiver, Unity logs an error when no
        /// component has the method; this stub just does nothing.
        /// </summary>
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => SendEngineMessage(method, value);
        public void SendMessage(string method, SendMessageOptions options) => SendEngineMessage(method, null);

        /// <summary>Stand-in only: call a message method on each MonoBehaviour of this object that has it.</summary>
        internal void SendEngineMessage(string method, object arg)
        {
            foreach (var c in components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed) mb.Call(method, arg);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in EngineLoop.Objects)
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        Transform t = go.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return EngineLoop.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined simply finds nothing in this stub, here and in
        /// FindGameObjectsWithTag. Unity throws a UnityException for a tag that is not defined in
        /// the tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => EngineLoop.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject != null ? gameObject.name : base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(method, value);
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.registered && gameObject.activeInHierarchy)
                {
                    if (value) { if (!mb.awoken) mb.DoAwake(); mb.DoEnable(); }
                    else if (mb.awoken) mb.DoDisable();
                }
            }
        }
        public bool isActiveAndEnabled => enabledField && gameObject != null && gameObject.activeInHierarchy;
    }
}
