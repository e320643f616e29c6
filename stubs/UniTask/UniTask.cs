// Stand-in for UniTask v1 (UniRx.Async): awaitable tasks whose timers count engine time and frames.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using UniRx.Async.CompilerServices;
using UnityEngine;

namespace UniRx.Async
{
    /// <summary>
    /// Only Update exists, and Delay and DelayFrame ignore delayTiming, always finishing in
    /// EngineLoop's Update, whereas UniTask has further phases such as FixedUpdate and waits in the
    /// phase given.
    /// </summary>
    public enum PlayerLoopTiming
    {
        Update
    }

    /// <summary>A default UniTask is completed; otherwise it waits on its source.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly UniTaskCompletionSource source;

        internal UniTask(UniTaskCompletionSource source)
        {
            this.source = source;
        }

        public static UniTask CompletedTask => default;

        public Awaiter GetAwaiter() => new Awaiter(source);

        /// <summary>True when the task was cancelled, instead of throwing.</summary>
        public async UniTask<bool> SuppressCancellationThrow()
        {
            try {
                await this;
                return false;
            } catch (OperationCanceledException) {
                return true;
            }
        }

        /// <summary>Completes in the Update phase once the engine time has run for the delay.</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            double elapsed = 0;
            return EachFrame(cancellationToken, () => (elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * 1000 >= millisecondsDelay);
        }

        /// <summary>Completes in the Update phase of the n-th frame after this one.</summary>
        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default)
        {
            int frames = 0;
            return EachFrame(cancellationToken, () => ++frames >= delayFrameCount);
        }

        public static UniTask WhenAll(params UniTask[] tasks)
        {
            var all = new UniTaskCompletionSource();
            int left = tasks.Length;
            if (left == 0) {
                return CompletedTask;
            }
            foreach (var task in tasks) {
                var a = task.GetAwaiter();
                a.OnCompleted(() => {
                    try {
                        a.GetResult();
                        if (--left == 0) {
                            all.TrySetResult();
                        }
                    } catch (Exception e) {
                        all.TrySetException(e);
                    }
                });
            }
            return all.Task;
        }

        /// <summary>The index of the first task to finish (its exception if it failed).</summary>
        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var any = new UniTaskCompletionSource<int>();
            for (int i = 0; i < tasks.Length; i++) {
                int index = i;
                var a = tasks[i].GetAwaiter();
                a.OnCompleted(() => {
                    try {
                        a.GetResult();
                        any.TrySetResult(index);
                    } catch (Exception e) {
                        any.TrySetException(e);
                    }
                });
            }
            return any.Task;
        }

        static readonly List<Func<bool>> timers = new List<Func<bool>>();
        static bool hooked;

        /// <summary>Delays and frame waits not finished yet (not UniTask's API: the host waits on them).</summary>
        public static int PendingDelays => timers.Count;

        /// <summary>Calls step in each frame's Update after this frame until it returns true.</summary>
        static UniTask EachFrame(CancellationToken ct, Func<bool> step)
        {
            var p = new UniTaskCompletionSource();
            if (ct.IsCancellationRequested) {
                p.TrySetException(new OperationCanceledException(ct));
                return p.Task;
            }
            var reg = ct.Register(() => p.TrySetException(new OperationCanceledException(ct)));
            int start = Time.frameCount;
            if (!hooked) {
                hooked = true;
                EngineLoop.Update += Tick;
            }
            timers.Add(() => {
                if (!p.IsCompleted && (Time.frameCount == start || !step())) {
                    return false;
                }
                reg.Dispose();
                p.TrySetResult();
                return true;
            });
            return p.Task;
        }

        static void Tick()
        {
            // Timers added while these run wait for the next frame.
            var now = timers.ToArray();
            timers.Clear();
            foreach (var t in now) {
                if (!t()) {
                    timers.Add(t);
                }
            }
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTaskCompletionSource source;

            internal Awaiter(UniTaskCompletionSource source)
            {
                this.source = source;
            }

            public bool IsCompleted => source == null || source.IsCompleted;

            public void GetResult() => source?.GetResult();

            public void OnCompleted(Action continuation)
            {
                if (source == null) {
                    continuation();
                } else {
                    source.OnCompleted(continuation);
                }
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly UniTaskCompletionSource<T> source;
        readonly T result;

        internal UniTask(T result)
        {
            source = null;
            this.result = result;
        }

        internal UniTask(UniTaskCompletionSource<T> source)
        {
            this.source = source;
            result = default;
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public static implicit operator UniTask(UniTask<T> task) => new UniTask(task.source?.core);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> task;

            internal Awaiter(UniTask<T> task)
            {
                this.task = task;
            }

            public bool IsCompleted => task.source == null || task.source.core.IsCompleted;

            public T GetResult() => task.source == null ? task.result : task.source.GetResult();

            public void OnCompleted(Action continuation) => ((UniTask)task).GetAwaiter().OnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    /// <summary>Return type of fire-and-forget async methods; their exceptions are logged.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget()
        {
        }
    }
}
