// Stand-in for UniTask v1's completion sources: the promise behind every pending UniTask.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace UniRx.Async
{
    public class UniTaskCompletionSource
    {
        bool done;
        ExceptionDispatchInfo error;
        List<Action> continuations = new List<Action>();

        public UniTask Task => new UniTask(this);

        public bool TrySetResult() => Complete(null);

        public bool TrySetCanceled() => Complete(new OperationCanceledException());

        /// <summary>An OperationCanceledException makes the task cancelled.</summary>
        internal bool TrySetException(Exception e) => Complete(e);

        internal bool IsCompleted => done;

        internal void GetResult()
        {
            if (!done) {
                throw new InvalidOperationException("UniTask is not completed.");
            }
            error?.Throw();
        }

        /// <summary>Runs the continuation once completed (at once if already), on the main thread.</summary>
        internal void OnCompleted(Action continuation)
        {
            lock (continuations) {
                if (!done) {
                    continuations.Add(continuation);
                    return;
                }
            }
            Run(continuation);
        }

        bool Complete(Exception e)
        {
            Action[] toRun;
            lock (continuations) {
                if (done) {
                    return false;
                }
                done = true;
                error = e == null ? null : ExceptionDispatchInfo.Capture(e);
                toRun = continuations.ToArray();
                continuations.Clear();
            }
            foreach (var c in toRun) {
                Run(c);
            }
            return true;
        }

        /// <summary>Inline on the main thread (or before the loop is installed); otherwise posted to it.</summary>
        internal static void Run(Action continuation)
        {
            var ctx = EngineLoop.Context;
            if (ctx.thread == null || ctx.thread == Thread.CurrentThread) {
                continuation();
            } else {
                ctx.Post(s => ((Action)s)(), continuation);
            }
        }
    }

    public class UniTaskCompletionSource<T>
    {
        internal readonly UniTaskCompletionSource core = new UniTaskCompletionSource();
        T result;

        public UniTask<T> Task => new UniTask<T>(this);

        public bool TrySetResult(T value)
        {
            if (core.IsCompleted) {
                return false;
            }
            result = value;
            return core.TrySetResult();
        }

        public bool TrySetCanceled() => core.TrySetCanceled();

        /// <summary>
        /// Internal in this stub, unlike UniTask, where a completion source's TrySetException is
        /// public.
        /// </summary>
        internal bool TrySetException(Exception e) => core.TrySetException(e);

        internal T GetResult()
        {
            core.GetResult();
            return result;
        }
    }
}
