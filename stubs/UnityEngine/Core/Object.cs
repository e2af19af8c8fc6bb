// Stand-in for the Unity engine: UnityEngine.Object (fake null for destroyed objects, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string nameField = "";
        public virtual string name { get => nameField; set => nameField = value; }

        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (t > 0f) { EngineLoop.DestroyAt(obj, Time.time + t); return; }
            EngineLoop.pendingDestroy.Add(obj);
        }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(GameObject) == typeof(T)) return EngineLoop.Objects.Where(g => g.activeInHierarchy).Cast<T>().ToArray();
            return EngineLoop.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, null, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, position, rotation, true);

        static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Other objects are copied shallowly here with all references shared; Unity clones
            // them through serialization, so serialized nested data gets its own copy.
            if (src == null) return (T)(object)((Object)original).MemberwiseClone();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyHierarchy(src, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, worldStays);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            copy.RegisterTree();
            copy.Activate();
            return (T)map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, false);
            go.tag = src.tag; go.layer = src.layer; go.activeSelfField = src.activeSelf;
            map[src] = go; map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children.ToList())
                CopyHierarchy(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
            foreach (var f in PrefabLoader.SerializedFields(from.GetType()))
                if (Serialized(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
        }

        // What Unity's serializer keeps; other fields keep the new instance's own initial value.
        internal static bool Serialized(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && Serialized(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]))
            || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t));

        static object CopyValue(object v, Type type, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, t.GetGenericArguments()[0], map));
                return nl;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is IDictionary))
            {
                object n = Activator.CreateInstance(t, true);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Serialized(f.FieldType)) f.SetValue(n, CopyValue(f.GetValue(v), f.FieldType, map));
                return n;
            }
            return v;
        }
    }
}
