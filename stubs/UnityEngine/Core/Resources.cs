// Stand-in for the Unity engine: Resources and TextAsset. Text assets and prefabs (".prefab.json", see PrefabLoader)
// are read from the Resources folder next to the game; missing art (sprites, sounds, fonts...) loads as a blank
// placeholder named after the path; any other path loads as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public TextAsset() { }
        public TextAsset(string text) { bytes = System.Text.Encoding.UTF8.GetBytes(text); }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml" };
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        static string TextFile(string path) => textExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
        static string PrefabFile(string path) { string f = Path.Combine(Root, path + ".prefab.json"); return File.Exists(f) ? f : null; }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if ((type == typeof(GameObject) || type == typeof(Object)) && PrefabFile(path) != null) return LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(type) && PrefabFile(path) != null) return LoadPrefab(path).GetComponent(type);
            string text;
            if ((type == typeof(TextAsset) || type == typeof(Object)) && (text = TextFile(path)) != null)
                return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(text) };
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type)) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        static GameObject LoadPrefab(string path)
        {
            if (!prefabs.TryGetValue(path, out var go) || go == null)
                prefabs[path] = go = PrefabLoader.Build(File.ReadAllText(PrefabFile(path)), false);
            return go;
        }
        internal static void Reset() => prefabs.Clear();
    }
}
