// Stand-in for the Unity engine: MonoBehaviour (messages found by name, coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// <summary>Calls the message method if this behaviour has it; a coroutine method starts as a coroutine.</summary>
        internal object Call(string name, object arg = null)
        {
            MethodInfo m = Find(GetType(), name);
            if (m == null) return null;
            object r;
            try { r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            // Any message method that returns an IEnumerator is started as a coroutine here, Awake
            // and Update included. Unity runs only some messages, such as Start, as coroutines.
            if (r is IEnumerator en) StartCoroutine(en);
            return r;
        }

        internal void DoAwake()
        {
            if (awoken) return;
            awoken = true;
            Call("Awake");
            if (!destroyed) Call("OnApplicationPause", false);
        }
        internal void DoEnable() => Call("OnEnable");
        internal void DoDisable() => Call("OnDisable");

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Find(GetType(), methodName);
            var en = m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            if (en == null) return null;
            var c = StartCoroutine(en);
            if (c != null) c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.Owns(routine)).ToList()) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }

        public void Invoke(string methodName, float time) => EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, at = Time.time + time });
    }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    /// <summary>A running coroutine; the engine loop resumes it when what it yielded is done.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal bool done;
        object waitingOn;
        float resumeAt;
        int startFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); EngineLoop.coroutines.Add(this); }
        internal bool Owns(IEnumerator e) => stack.Contains(e);

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal Phase WaitPhase => waitingOn is WaitForFixedUpdate ? Phase.Fixed : waitingOn is WaitForEndOfFrame ? Phase.EndOfFrame : Phase.Update;

        internal bool Ready()
        {
            if (Time.frameCount <= startFrame && WaitPhase == Phase.Update) return false;
            switch (waitingOn)
            {
                case null: return Time.frameCount > startFrame;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case IEnumerator e: return !e.MoveNext();
                default: return true;
            }
        }

        // Runs the body until its next yield.
        internal void Step()
        {
            if (done) return;
            // A coroutine started on an inactive object or on a destroyed behaviour stops here
            // silently. Unity logs an error when StartCoroutine is called on an inactive object.
            if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingOn = y is WaitForSeconds || y is Coroutine || y is AsyncOperation || y is CustomYieldInstruction
                         || y is WaitForEndOfFrame || y is WaitForFixedUpdate ? y : null;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                startFrame = Time.frameCount;
                return;
            }
            Stop();
        }
    }
}
