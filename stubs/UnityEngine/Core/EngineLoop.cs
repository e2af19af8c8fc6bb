// Stand-in for the Unity engine's player loop: frames of fixed game time, life-cycle calls, coroutines, Invoke,
// end-of-frame destruction and scene loads. Stand-in only; the host drives it (Frame, Run, Quit).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at; }

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, float at)> timedDestroy = new List<(Object, float)>();
        static float fixedAccumulator;

        internal static event Action OnFixedStep;
        internal static event Action OnUpdate;
        internal static event Action OnReset;

        /// <summary>Builds the named scene's objects (set by the host).</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Set when the game calls Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed).ToList();
        internal static void Register(GameObject go) { if (!objects.Contains(go)) objects.Add(go); }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToList().Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.ToList()).OfType<MonoBehaviour>();

        // A per-frame message to each started behaviour still live when its turn comes.
        static void CallStarted(string method) { foreach (var mb in Behaviours()) if (Live(mb) && mb.started) mb.Call(method); }

        /// <summary>Runs one frame: 1/30 s of game time times Time.timeScale.</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            RunStarts();   // what came alive since the last frame starts before its first physics step, as in Unity
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallStarted("FixedUpdate");
                OnFixedStep?.Invoke();
                Time.inFixedStep = false;
                Resume(Coroutine.Phase.Fixed);
            }
            RunStarts();
            CallStarted("Update");
            Resume(Coroutine.Phase.Update);
            RunInvokes();
            OnUpdate?.Invoke();
            CallStarted("LateUpdate");
            Resume(Coroutine.Phase.EndOfFrame);
            foreach (var t in timedDestroy.Where(t => t.at <= Time.time).ToList()) { timedDestroy.Remove(t); pendingDestroy.Add(t.obj); }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            PlayerPrefs.Flush();
            SceneManagement.SceneManager.EndOfFrame();
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds * 30f - 0.001f);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabledField && mb.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = Behaviours().Where(mb => Live(mb) && mb.awoken && !mb.started).ToList();
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                    if (Live(mb) && !mb.started) { mb.started = true; mb.Call("Start"); }
            }
        }

        static void Resume(Coroutine.Phase phase)
        {
            foreach (var c in coroutines.ToList())
                if (!c.done && c.WaitPhase == phase && c.Ready()) c.Step();
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) i.owner.Call(i.method);
            }
        }

        internal static void DestroyAt(Object obj, float at) => timedDestroy.Add((obj, at));

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && go.registered) go.Deactivate();
                DestroyTree(go);
                go.transform.SetParentRaw(null);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabledField && c.gameObject.activeInHierarchy) mb.DoDisable();
                    if (mb.awoken) mb.Call("OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToList()) DestroyTree(t.gameObject);
            foreach (var c in go.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken) mb.Call("OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            invokes.RemoveAll(i => i.owner.gameObject == go);
        }

        /// <summary>Destroys the scene's objects but the DontDestroyOnLoad ones.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in objects.ToList())
                if (go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            Resources.Reset(); // as Unity unloads the unused assets: a prefab changed at run time loads fresh
        }

        /// <summary>Sends OnApplicationQuit to every behaviour and saves the prefs, as the player does on quit.</summary>
        public static void Quit()
        {
            foreach (var mb in Behaviours().ToList()) mb.Call("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Sends OnApplicationPause to every behaviour, as the player does when the app goes to the background
        /// (`click EngineLoop.Pause true` from the host).</summary>
        public static void Pause(bool pause)
        {
            foreach (var mb in Behaviours().ToList()) mb.Call("OnApplicationPause", pause);
        }

        /// <summary>Drops every object and timer: a fresh engine, as each host start (and so each test) begins.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear(); timedDestroy.Clear();
            fixedAccumulator = 0f; QuitRequested = false;
            Time.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            SceneManagement.SceneManager.Reset();
            OnReset?.Invoke();
        }
    }
}
