// Stand-in for Unity's player loop (not part of Unity's API): the host or a test runs frames here
// in engine time, without waiting for the wall clock. Continuations posted to the main thread run
// inside the frame, as they do in Unity.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Frame phases other stand-ins hook into, in the order they run.</summary>
        public static event Action EarlyUpdate;
        public static event Action Update;
        public static event Action LateUpdate;
        public static event Action EndOfFrame;

        public static readonly MainThreadContext Context = new MainThreadContext();
        public static float FrameTime = 1f / 60f;

        /// <summary>Makes the calling thread the main thread: SynchronizationContext.Current posts here.</summary>
        public static void Install()
        {
            Context.thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        /// <summary>Runs one frame: time advances, then each phase, with posted continuations in between:
        /// Start and Update of scripts, Update hooks, coroutines, LateUpdate of scripts, LateUpdate hooks,
        /// EndOfFrame hooks, then the objects destroyed during the frame.</summary>
        public static void RunFrame()
        {
            Time.Advance(FrameTime);
            Context.Drain();
            EarlyUpdate?.Invoke();
            Context.Drain();
            MonoBehaviour.RunUpdate();
            Context.Drain();
            Update?.Invoke();
            Context.Drain();
            MonoBehaviour.RunCoroutines();
            Context.Drain();
            MonoBehaviour.RunLateUpdate();
            Context.Drain();
            LateUpdate?.Invoke();
            Context.Drain();
            EndOfFrame?.Invoke();
            Context.Drain();
            Object.ProcessPendingDestroys();
            Context.Drain();
        }

        public sealed class MainThreadContext : SynchronizationContext
        {
            internal Thread thread;
            private readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (posted) {
                    posted.Enqueue((d, state));
                }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == thread) {
                    d(state);
                } else {
                    using (var done = new ManualResetEventSlim()) {
                        Post(s => { try { d(s); } finally { done.Set(); } }, state);
                        done.Wait();
                    }
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            /// <summary>Runs everything posted so far, and what that posts in turn.</summary>
            public void Drain()
            {
                while (true) {
                    (SendOrPostCallback d, object state) item;
                    lock (posted) {
                        if (posted.Count == 0) {
                            return;
                        }
                        item = posted.Dequeue();
                    }
                    item.d(item.state);
                }
            }
        }
    }
}
