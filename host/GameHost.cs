// The host's part of the engine: builds each scene the game loads from the scene table (Scenes/<name>.json, in the
// form PrefabLoader reads), gives empty inspector fields blank placeholders, and carries out the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class GameHost
{
    /// <summary>
    /// The scene table folder beside the running program. BuildScene looks for a scene's files only
    /// here, by file name.
    /// </summary>
    static readonly string SceneDir = Path.Combine(AppContext.BaseDirectory, "Scenes");
    /// <summary>
    /// Field and property lookups in Member and Owner use these flags, so a chain can reach private
    /// and static members. Click searches methods with its own public-only flags.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
    /// <summary>
    /// Every component of every scene built so far, inactive ones included. BuildScene drops
    /// destroyed entries before adding a new scene, so objects kept across loads stay listed, and
    /// Placeholder reads this set to find the one declared instance of a game type.
    /// </summary>
    readonly HashSet<Component> declared = new HashSet<Component>();
    /// <summary>
    /// Program's read loop stops as soon as this turns true.
    /// </summary>
    public bool Quit => EngineLoop.QuitRequested;

    /// <summary>
    /// Loads the assembly named "Game" before any host exists, so GameType and the assembly-name
    /// test in Placeholder can find its types among the loaded assemblies.
    /// </summary>
    static GameHost() => Assembly.Load("Game");

    /// <summary>
    /// The builder is registered before the first LoadScene, so that scene, like every later one,
    /// is made through BuildScene. One frame then runs before any command is read.
    /// </summary>
    public void Start(string scene = "logo")
    {
        EngineLoop.Reset();
        EngineLoop.SceneBuilder = BuildScene;
        SceneManager.LoadScene(scene);
        EngineLoop.Frame();
    }

    void BuildScene(string name)
    {
        // A scene's table is Scenes/<name>.json, with any Scenes/<name>.<part>.json beside it.
        var files = Directory.GetFiles(SceneDir, name + ".json").Concat(Directory.GetFiles(SceneDir, name + ".*.json")).ToList();
        // With no file for the name, the scene stays empty and only an error is logged; nothing is
        // thrown to the caller.
        if (files.Count == 0) { Debug.LogError("No scene " + name + " in the host's scene table"); return; }
        // Joins all files into one JSON array by stripping each file's outer brackets and
        // rejoining with commas. For example, "[{a}]" and "[{b},{c}]" become "[{a},{b},{c}]", with
        // the main file first.
        string json = "[" + string.Join(",", files.Select(f => File.ReadAllText(f).Trim().TrimStart('[').TrimEnd(']'))) + "]";
        // The roots come back in the array's order, one per top-level element. The Zip below
        // relies on this to match each element's "persistent" flag to its object.
        List<GameObject> roots = PrefabLoader.BuildScene(json);
        using (var doc = JsonDocument.Parse(json))
            foreach (var (e, go) in doc.RootElement.EnumerateArray().Zip(roots))
                if (e.TryGetProperty("persistent", out var p) && p.GetBoolean()) Object.DontDestroyOnLoad(go);
        // Under Unity's rules a destroyed component compares equal to null, so components left
        // from unloaded scenes are dropped here.
        declared.RemoveWhere(c => c == null);
        // Every new component is registered before any field is filled, so a field in one root can
        // resolve to a component declared in another root.
        foreach (var go in roots) foreach (var c in go.GetComponentsInChildren<Component>(true)) declared.Add(c);
        // Filling covers all roots before any root is spawned, so spawned components already see
        // their placeholders.
        foreach (var go in roots) Fill(go, 0);
        foreach (var go in roots) PrefabLoader.Spawn(go);
    }

    // Blank placeholders for the inspector fields the scene table leaves empty: a new GameObject, with the component
    // when the field's type is one; a field of a game component that the scene declares once points at that one.
    void Fill(GameObject go, int depth)
    {
        // Children are filled first and at the same depth. Placeholders made below for this
        // object's own fields are filled inside Placeholder, one level deeper.
        foreach (Transform child in go.transform) Fill(child.gameObject, depth);
        foreach (var comp in go.GetComponents<MonoBehaviour>())
        {
            // Behaviours from UnityEngine namespaces are left as they are; only game components
            // get placeholders.
            if (comp.GetType().Namespace?.StartsWith("UnityEngine") == true) continue;
            foreach (var f in PrefabLoader.SerializedFields(comp.GetType()))
            {
                // For an array of placeable elements, only empty slots are filled, each named
                // after the field and its index, such as "targets0". An array field that is itself
                // null is left alone, because the is-test fails.
                if (f.FieldType.IsArray && Placeable(f.FieldType.GetElementType()) && f.GetValue(comp) is Array a)
                {
                    for (int i = 0; i < a.Length; i++)
                        if ((a.GetValue(i) as Object) == null) a.SetValue(Placeholder(go, f.Name + i, f.FieldType.GetElementType(), depth), i);
                }
                else if (Placeable(f.FieldType) && (f.GetValue(comp) as Object) == null)
                    f.SetValue(comp, Placeholder(go, f.Name, f.FieldType, depth));
            }
        }
    }

    /// <summary>
    /// Accepts GameObject or a concrete Component type; abstract types cannot be created with
    /// AddComponent.
    /// </summary>
    static bool Placeable(Type t) => t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);

    /// <summary>
    /// For a type from the Game assembly, a component that the built scenes hold exactly once is
    /// returned instead of a new object; zero or several matches fall through to creating one.
    /// Placeholders are made after registration in BuildScene, so they are not counted here.
    /// </summary>
    object Placeholder(GameObject owner, string name, Type type, int depth)
    {
        if (type != typeof(GameObject) && type.Assembly.GetName().Name == "Game")
        {
            var known = declared.Where(c => c != null && type.IsInstanceOfType(c)).ToList();
            if (known.Count == 1) return known[0];
        }
        // The match above is tried before this cap, so a deep field can still get a shared
        // instance. Trace: Fill(root, 0) creates placeholders at depths 0, 1 and 2, and the
        // request at depth 3 returns null, which leaves that field empty.
        if (depth >= 3) return null;
        var go = new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        object result = go;
        // For a GameObject field the new object itself is the answer. A RectTransform is added,
        // replacing the plain Transform; a Transform field gets the object's existing transform;
        // any other component is added, and its own fields are filled one level deeper.
        if (type == typeof(RectTransform)) result = go.AddComponent<RectTransform>();
        else if (type == typeof(Transform)) result = go.transform;
        else if (type != typeof(GameObject)) { result = go.AddComponent(type); Fill(go, depth + 1); }
        return result;
    }

    /// <summary>Carries out one typed command and gives back its answer.</summary>
    public string Command(string line)
    {
        // The first word is the command and the trimmed remainder is its argument. A blank line
        // gives null, which Program does not print.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return null;
        string rest = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Advances the engine loop by the parsed number, read with '.' as the decimal
                    // point whatever the machine's culture, then reports the clock and the active
                    // scene.
                    EngineLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    return "time " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + ", scene " + SceneManager.GetActiveScene().name;
                case "click": return Click(rest);
                case "set": return Set(rest);
                case "show": return Show(rest);
                case "scene":
                    // One frame runs between loading and the reply, which reads the active scene's
                    // name afterwards.
                    SceneManager.LoadScene(rest);
                    EngineLoop.Frame();
                    return "scene " + SceneManager.GetActiveScene().name;
                case "quit":
                    // Program's loop ends once Quit turns true.
                    Application.Quit();
                    return "bye";
                default: return "unknown command: " + words[0];
            }
        }
        catch (Exception e)
        {
            // Members called through reflection wrap their exceptions, so the inner one is
            // reported. Every failure becomes a reply line, and nothing escapes to Program.
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            return "error: " + e.GetType().Name + ": " + e.Message;
        }
    }

    // "Type.member.member", or "Type[Object].member" for the component of that type on the object of that name.
    static (Type type, string obj, string[] chain) Target(string s)
    {
        // The search for the first dot starts after any ']', so dots inside an object name stay in
        // it: "Enemy[Boss.1].hp" gives object "Boss.1" and chain ["hp"]. Without a ']', IndexOf
        // gives -1 and the search starts at 0.
        int dot = s.IndexOf('.', Math.Max(0, s.IndexOf(']')));
        if (dot < 0) throw new ArgumentException("write Type.member");
        string head = s.Substring(0, dot), obj = null;
        int br = head.IndexOf('[');
        // For example, the head "Enemy[Boss.1]" becomes type name "Enemy" and object "Boss.1".
        if (br >= 0) { obj = head.Substring(br + 1).TrimEnd(']'); head = head.Substring(0, br); }
        return (GameType(head), obj, s.Substring(dot + 1).Split('.'));
    }

    // The game's types and the engine's; the billing stand-in is not a player's to command.
    static Type GameType(string name) => Guard(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game" || a.GetName().Name == "Stubs")
        .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == name || t.Name == name) ?? throw new ArgumentException("no type " + name));

    // A chain walks only through the game's and the engine's objects and their collections, never through a type of
    // the billing stand-in, a value of one, or a member that takes or gives one (public or not).
    static Type Guard(Type t)
    {
        // A chain step may have a type from Game or Stubs, a primitive, string, or any type under
        // a System.Collections namespace, generic ones included by the prefix. Anything else,
        // DateTime among them, is refused, as is any type that Billing flags.
        string home = t.Assembly.GetName().Name;
        bool walkable = home == "Game" || home == "Stubs" || t.IsPrimitive || t == typeof(string) || t.Namespace?.StartsWith("System.Collections") == true;
        if (!walkable || Billing(t)) throw new ArgumentException("not a player's to reach: " + t.Name);
        return t;
    }

    /// <summary>
    /// Recurses through element types and generic arguments, so T[], List&lt;T&gt; or
    /// Dictionary&lt;string, List&lt;T&gt;&gt; all count whenever T is in UnityEngine.Purchasing.
    /// </summary>
    static bool Billing(Type t) => t.Namespace == "UnityEngine.Purchasing" || (t.HasElementType && Billing(t.GetElementType())) || t.GetGenericArguments().Any(Billing);

    static Component Active(Type type, string obj = null)
    {
        // Gathers every component of the type on EngineLoop's objects, narrowed to objects with
        // the given name. The first one active in the hierarchy wins, then the first inactive one;
        // otherwise an error names the scene.
        var all = EngineLoop.Objects.Where(g => obj == null || g.name == obj).SelectMany(g => g.GetComponents<Component>()).Where(type.IsInstanceOfType).ToList();
        return all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault()
            ?? throw new ArgumentException("no " + type.Name + (obj == null ? "" : " on " + obj) + " in scene " + SceneManager.GetActiveScene().name);
    }

    static MemberInfo Member(Type type, string name)
    {
        // A field is looked up before a property of the same name. The member is refused when
        // Billing flags either its declaring type or its value type.
        MemberInfo m = (MemberInfo)type.GetField(name, Members) ?? type.GetProperty(name, Members) ?? throw new ArgumentException(type.Name + " has no member " + name);
        if (Billing(m.DeclaringType) || Billing(m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType)) throw new ArgumentException("not a player's to reach: " + name);
        return m;
    }

    /// <summary>
    /// target is null for a static member.
    /// </summary>
    static object Get(MemberInfo m, object target) => m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target);

    // The object that holds the chain's last member (null for a static one), and the member's owner type.
    static (object target, Type type) Owner(Type type, string obj, string[] chain)
    {
        // The first link alone decides whether an instance is needed, and it may also be a public
        // method, for Click's one-link chains. An unknown first name counts as an instance member,
        // so an active component is looked up and the later member lookup reports the name.
        MemberInfo first = type.GetField(chain[0], Members) ?? (MemberInfo)type.GetProperty(chain[0], Members) ?? type.GetMethods().FirstOrDefault(m => m.Name == chain[0]);
        bool isStatic = first is FieldInfo f ? f.IsStatic : first is PropertyInfo p ? p.GetMethod.IsStatic : first is MethodInfo mi && mi.IsStatic;
        // A named object always selects an instance, even when the first member is static.
        object target = isStatic && obj == null ? null : Active(type, obj);
        // Walks every link but the last. For "Player.info.fAtt" it reads info from the active
        // Player and returns that value with its runtime type; the caller then reaches fAtt on it.
        // A null link stops with an error, and each value's type must pass Guard.
        for (int i = 0; i < chain.Length - 1; i++)
        {
            target = Get(Member(type, chain[i]), target) ?? throw new ArgumentException(chain[i] + " is null");
            type = Guard(target.GetType());
        }
        return (target, type);
    }

    string Click(string rest)
    {
        // Arguments are split on spaces, so a string argument cannot contain one.
        string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var (type, obj, chain) = Target(parts[0]);
        var (target, owner) = Owner(type, obj, chain);
        string method = chain[chain.Length - 1];
        string[] args = parts.Skip(1).ToArray();
        // The first public method with this name and argument count is taken, so overloads with
        // the same count cannot be told apart.
        MethodInfo m = owner.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length)
            ?? throw new ArgumentException("no public " + owner.Name + "." + method + " with " + args.Length + " arguments");
        // The parameters and return type are checked before any argument is parsed or the method
        // runs.
        if (m.GetParameters().Any(p => Billing(p.ParameterType)) || Billing(m.ReturnType)) throw new ArgumentException("not a player's to reach: " + method);
        object[] values = m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
        object result = m.Invoke(m.IsStatic ? null : target, values);
        // A returned IEnumerator is started as a coroutine on the target behaviour, so it advances
        // over later frames instead of only being formatted.
        if (result is System.Collections.IEnumerator en && target is MonoBehaviour mb) mb.StartCoroutine(en);
        return "clicked " + parts[0] + (m.ReturnType == typeof(void) ? "" : " -> " + Format(result));
    }

    string Set(string rest)
    {
        // Only the first space splits, so the value may contain spaces. With no value, the empty
        // string is parsed.
        string[] parts = rest.Split(' ', 2);
        var (type, obj, chain) = Target(parts[0]);
        var (target, owner) = Owner(type, obj, chain);
        MemberInfo m = Member(owner, chain[chain.Length - 1]);
        object value = Parse(parts.Length > 1 ? parts[1] : "", m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType);
        if (m is FieldInfo fi) fi.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
        // The reply shows the parsed value, not a fresh read of the member.
        return parts[0] + " = " + Format(value);
    }

    string Show(string rest)
    {
        var (type, obj, chain) = Target(rest);
        var (target, owner) = Owner(type, obj, chain);
        object value = Get(Member(owner, chain[chain.Length - 1]), target);
        // The declared type already passed Member's check, but a member typed as object or as an
        // interface could still hold a flagged value, so the runtime type is checked too.
        if (value != null && Billing(value.GetType())) throw new ArgumentException("not a player's to reach: " + rest);
        return rest + " = " + Format(value);
    }

    static object Parse(string s, Type type)
    {
        // Order matters here. A string parameter takes the text as it is, so "null" stays text
        // there, while any other reference type reads "null" as null. Enums go by name, and
        // primitives go through Convert with the invariant culture, so "2.5" reads as a float on
        // any machine.
        if (type == typeof(string)) return s;
        if (s == "null" && !type.IsValueType) return null;
        if (type == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture);
        if (type.IsEnum) return Enum.Parse(type, s);
        if (type.IsPrimitive) return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        // A type with an implicit conversion from a primitive or from string is read by first
        // parsing into that source type and then converting. Unity objects are given by object
        // name and resolved through Active.
        var op = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type
            && (m.GetParameters()[0].ParameterType.IsPrimitive || m.GetParameters()[0].ParameterType == typeof(string)));
        if (op != null) return op.Invoke(null, new[] { Parse(s, op.GetParameters()[0].ParameterType) });
        if (typeof(Object).IsAssignableFrom(type)) return Active(type, s);
        throw new ArgumentException("cannot read a " + type.Name);
    }

    static string Format(object v) => Format(v, 0);
    static string Format(object v, int depth)
    {
        // A destroyed Unity object prints "null", the same as a real null.
        if (v == null || (v is Object o && o == null)) return "null";
        if (v is string s) return s;
        if (v is Transform t) return t.name + " at " + t.position;
        if (v is Object uo) return uo.name;
        Type type = v.GetType();
        // Plain classes that keep object's ToString print their public instance fields, but only
        // at the top level. Nested values are formatted at depth 1, where such a class falls
        // through to ToString and prints its type name.
        if (type.IsClass && !(v is System.Collections.IEnumerable) && !(v is Delegate) && depth == 0
            && type.GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(object))
            return "{" + string.Join(", ", type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + ": " + Format(f.GetValue(v), 1))) + "}";
        if (v is System.Collections.IDictionary d)
            return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => Format(k, 1) + ": " + Format(d[k], 1))) + "}";
        if (v is System.Collections.IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(x => Format(x, 1))) + "]";
        // Numbers print with the invariant culture, so 2.5f is "2.5" everywhere.
        if (v is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
        return v.ToString();
    }
}
