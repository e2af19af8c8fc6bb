// Runs the game in this process through the host, as `dotnet run --project host` does, on a fresh data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun
{
    public readonly GameHost Host = new GameHost();
    public readonly string DataDir;

    public GameRun(string dataDir = null)
    {
        UnityEngine.EngineLoop.Reset();   // the last run's objects go first, while its static state still stands
        FreshProcess.Restore();
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
    }

    /// <summary>Starts the engine afresh at the given scene (built and run one frame).</summary>
    public GameRun Start(string scene = "logo")
    {
        Host.Start(scene);
        return this;
    }

    /// <summary>A first run goes through the story into the lobby; a later run on the same data goes to the lobby itself.</summary>
    public static GameRun Lobby(string dataDir = null)
    {
        var run = new GameRun(dataDir).Start();
        if (dataDir == null)
        {
            run.WaitFor("story");
            run.Do("click StorySceneCtrl.NextScene");
        }
        run.WaitFor("roby");
        return run;
    }

    public string Do(string command) => Host.Command(command);
    public string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Runs frames until the named scene is active (at most the given seconds).</summary>
    public void WaitFor(string scene, float seconds = 30f)
    {
        for (float t = 0; t < seconds && Scene != scene; t += 0.5f) Host.Command("wait 0.5");
        Assert.Equal(scene, Scene);
    }
}

/// <summary>
/// The game keeps its state in static fields, as a new process of the game starts them. Each run here starts from
/// them again: the first run records the static fields of the game's classes, each later one puts copies back.
/// </summary>
static class FreshProcess
{
    static List<(FieldInfo field, object value)> start;

    public static void Restore()
    {
        if (start == null) { start = Record(); return; }
        foreach (var (f, v) in start)
        {
            if (!f.IsInitOnly) f.SetValue(null, Copy(v));
            else if (f.GetValue(null) is IList l && !(l is Array)) { l.Clear(); foreach (var e in (IList)v) l.Add(Copy(e)); }
            else if (f.GetValue(null) is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in (IDictionary)v) d.Add(Copy(e.Key), Copy(e.Value)); }
        }
    }

    static List<(FieldInfo, object)> Record()
    {
        var list = new List<(FieldInfo, object)>();
        foreach (var t in typeof(AppData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral) list.Add((f, Copy(f.GetValue(null))));
        }
        return list;
    }

    static object Copy(object v, int depth = 0)
    {
        if (v == null || v is string || v is Delegate || v is UnityEngine.Object || v.GetType().IsPrimitive || v.GetType().IsEnum || depth > 8) return v;
        Type t = v.GetType();
        if (v is Array a)
        {
            var n = (Array)a.Clone();
            for (int i = 0; i < n.Length; i++) n.SetValue(Copy(a.GetValue(i), depth + 1), i);
            return n;
        }
        if (v is IDictionary d)
        {
            var n = (IDictionary)Activator.CreateInstance(t);
            foreach (DictionaryEntry e in d) n.Add(Copy(e.Key, depth + 1), Copy(e.Value, depth + 1));
            return n;
        }
        if (v is IList l)
        {
            var n = (IList)Activator.CreateInstance(t);
            foreach (var e in l) n.Add(Copy(e, depth + 1));
            return n;
        }
        if (t.IsValueType) return v;
        object c = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
        for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
            foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(c, Copy(f.GetValue(v), depth + 1));
        return c;
    }
}
