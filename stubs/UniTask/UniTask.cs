// Stand-in for Cysharp's UniTask: single-threaded awaitables whose timers and posted work run on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Initialization, LastInitialization, EarlyUpdate, LastEarlyUpdate, FixedUpdate, LastFixedUpdate,
        PreUpdate, LastPreUpdate, Update, LastUpdate, PreLateUpdate, LastPreLateUpdate, PostLateUpdate,
        LastPostLateUpdate, TimeUpdate, LastTimeUpdate
    }

    /// <summary>Work waiting for a phase of the frame loop; a step returning false is done.</summary>
    internal static class PlayerLoopHelper
    {
        private static readonly Dictionary<PlayerLoopTiming, List<Func<bool>>> s_Queues = new Dictionary<PlayerLoopTiming, List<Func<bool>>>();

        private static PlayerLoopTiming Phase(PlayerLoopTiming t) =>
            t == PlayerLoopTiming.LastPostLateUpdate || t == PlayerLoopTiming.TimeUpdate || t == PlayerLoopTiming.LastTimeUpdate
                ? PlayerLoopTiming.LastPostLateUpdate
                : t >= PlayerLoopTiming.PreLateUpdate ? PlayerLoopTiming.PostLateUpdate : PlayerLoopTiming.Update;

        public static void Add(PlayerLoopTiming timing, Func<bool> step)
        {
            var phase = Phase(timing);
            if (!s_Queues.TryGetValue(phase, out var q)) s_Queues[phase] = q = new List<Func<bool>>();
            q.Add(step);
        }

        public static void Run(PlayerLoopTiming phase)
        {
            if (!s_Queues.TryGetValue(phase, out var q) || q.Count == 0) return;
            foreach (var step in q.ToArray())
            {
                bool again;
                try { again = step(); }
                catch (Exception e) { Debug.LogException(e); again = false; }
                if (!again) q.Remove(step);
            }
        }
    }

    internal sealed class UniTaskPromise
    {
        private List<Action> m_Continuations;
        public bool IsCompleted { get; private set; }
        public Exception Error { get; private set; }

        public void SetResult() => Complete(null);
        public void SetException(Exception e) => Complete(e ?? new Exception());

        private void Complete(Exception e)
        {
            if (IsCompleted) return;
            IsCompleted = true;
            Error = e;
            var list = m_Continuations;
            m_Continuations = null;
            if (list != null) foreach (var c in list) c();
        }

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted) { continuation(); return; }
            (m_Continuations ??= new List<Action>()).Add(continuation);
        }

        public void GetResult()
        {
            if (Error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(Error).Throw();
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly UniTaskPromise m_Promise;
        internal UniTask(UniTaskPromise promise) => m_Promise = promise;

        public static UniTask CompletedTask => default;

        public Awaiter GetAwaiter() => new Awaiter(m_Promise);

        /// <summary>Lets the task run on; an exception it ends with is logged.</summary>
        public void Forget()
        {
            var p = m_Promise;
            p?.OnCompleted(() =>
            {
                if (p.Error != null && !(p.Error is OperationCanceledException)) Debug.LogException(p.Error);
            });
        }

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            var promise = new UniTaskPromise();
            var seconds = (float)delayTimeSpan.TotalSeconds;
            var end = (ignoreTimeScale ? Time.unscaledTime : Time.time) + seconds;
            PlayerLoopHelper.Add(delayTiming, () =>
            {
                if (cancellationToken.IsCancellationRequested) { promise.SetException(new OperationCanceledException(cancellationToken)); return false; }
                if ((ignoreTimeScale ? Time.unscaledTime : Time.time) < end) return true;
                promise.SetResult();
                return false;
            });
            return new UniTask(promise);
        }

        /// <summary>Runs the action once, at the given phase of the next frame loop pass.</summary>
        public static void Post(Action action, PlayerLoopTiming timing = PlayerLoopTiming.Update) =>
            PlayerLoopHelper.Add(timing, () => { action(); return false; });

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskPromise m_Promise;
            internal Awaiter(UniTaskPromise promise) => m_Promise = promise;
            public bool IsCompleted => m_Promise == null || m_Promise.IsCompleted;
            public void GetResult() => m_Promise?.GetResult();
            public void OnCompleted(Action continuation) { if (m_Promise == null) continuation(); else m_Promise.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise m_Promise;
        private UniTaskPromise Promise => m_Promise ??= new UniTaskPromise();

        public static AsyncUniTaskMethodBuilder Create() => default;
        public UniTask Task => new UniTask(Promise);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => Promise.SetResult();
        public void SetException(Exception exception) => Promise.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _ = Promise;
            IAsyncStateMachine box = stateMachine;
            awaiter.OnCompleted(box.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        public static AsyncUniTaskVoidMethodBuilder Create() => default;
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() { }

        public void SetException(Exception exception)
        {
            if (!(exception is OperationCanceledException)) Debug.LogException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            IAsyncStateMachine box = stateMachine;
            awaiter.OnCompleted(box.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public static class UniTaskCancellationExtensions
    {
        /// <summary>A token cancelled when the component is destroyed.</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
        {
            if (!component) return new CancellationToken(true);
            return (component.m_DestroyCancellation ??= new CancellationTokenSource()).Token;
        }
    }
}
