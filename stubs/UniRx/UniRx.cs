// Stands in for UniRx (Reactive Extensions for Unity): Observable.EveryUpdate, Sample, Subscribe and AddTo, on the
// engine stand-in's frame loop. Sample measures game time, as UniRx's main-thread scheduler does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    // One subscription: a frame handler on the engine loop, ended by Dispose or by the engine's reset.
    internal sealed class FrameSubscription : IDisposable
    {
        static readonly List<FrameSubscription> live = new List<FrameSubscription>();
        readonly Action onFrame;
        internal IDisposable upstream;
        internal Component owner;
        bool disposed;

        internal FrameSubscription(Action onFrame)
        {
            if (onFrame == null) return;
            // An exception in the game's callback is logged, as UniRx's main-thread dispatcher does.
            this.onFrame = () => { try { onFrame(); } catch (Exception e) { Debug.LogException(e); } };
            EngineLoop.OnUpdate += this.onFrame;
            live.Add(this);
        }

        // False once the subscription ended, or the object it was added to was destroyed (then it ends).
        internal bool Alive()
        {
            if (!disposed && owner is not null && owner == null) Dispose();
            return !disposed;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (onFrame != null) { EngineLoop.OnUpdate -= onFrame; live.Remove(this); }
            upstream?.Dispose();
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => EngineLoop.OnReset += () => { foreach (var s in live.ToArray()) s.Dispose(); };
    }

    internal sealed class FrameObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        internal FrameObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    internal sealed class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        internal FrameSubscription subscription;
        internal ActionObserver(Action<T> onNext) { this.onNext = onNext; }
        public void OnNext(T value) { if (subscription.Alive()) onNext(value); }
        public void OnError(Exception error) => throw error;
        public void OnCompleted() { }
    }

    public static class Observable
    {
        // The frame count, once a frame.
        public static IObservable<long> EveryUpdate() => new FrameObservable<long>(o =>
        {
            FrameSubscription s = null;
            s = new FrameSubscription(() => { if (s.Alive()) o.OnNext(Time.frameCount); });
            return s;
        });

        // The latest value of source, once each interval, if a new one came in since the last.
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) => new FrameObservable<T>(o =>
        {
            T latest = default;
            bool fresh = false;
            float elapsed = 0f;
            FrameSubscription s = null;
            s = new FrameSubscription(() =>
            {
                elapsed += Time.deltaTime;
                if (elapsed < (float)interval.TotalSeconds || !s.Alive()) return;
                elapsed -= (float)interval.TotalSeconds;
                if (fresh) { fresh = false; o.OnNext(latest); }
            });
            s.upstream = source.Subscribe(new ActionObserver<T>(v => { latest = v; fresh = true; }) { subscription = new FrameSubscription(null) });
            return s;
        });
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            var observer = new ActionObserver<T>(onNext);
            var s = new FrameSubscription(null);
            observer.subscription = s;
            s.upstream = source.Subscribe(observer);
            return s;
        }
    }

    public static class DisposableExtensions
    {
        // Ends the subscription when the component's object is destroyed.
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (disposable is FrameSubscription s) s.owner = gameObjectComponent;
            return disposable;
        }
    }
}
