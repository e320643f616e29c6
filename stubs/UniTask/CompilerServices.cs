// Stand-in for UniTask v1's async method builders (async UniTask, UniTask<T> and UniTaskVoid methods).
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UniRx.Async.CompilerServices
{
    /// <summary>Holds the state machine after its first real await; Run resumes it.</summary>
    sealed class Runner<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        public TStateMachine machine;

        public void Run() => machine.MoveNext();

        /// <summary>Sets next in the builder inside machine before the machine is copied into the runner.</summary>
        public static void Box(ref Action next, ref TStateMachine machine)
        {
            if (next == null) {
                var runner = new Runner<TStateMachine>();
                next = runner.Run;
                runner.machine = machine;
            }
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        UniTaskCompletionSource promise;
        Action next;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new UniTask(promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult() => promise?.TrySetResult();

        public void SetException(Exception exception)
        {
            promise = promise ?? new UniTaskCompletionSource();
            promise.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise = promise ?? new UniTaskCompletionSource();
            Runner<TStateMachine>.Box(ref next, ref stateMachine);
            awaiter.OnCompleted(next);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise = promise ?? new UniTaskCompletionSource();
            Runner<TStateMachine>.Box(ref next, ref stateMachine);
            awaiter.UnsafeOnCompleted(next);
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        UniTaskCompletionSource<T> promise;
        Action next;
        T result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => promise != null ? new UniTask<T>(promise) : new UniTask<T>(result);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult(T value)
        {
            if (promise == null) {
                result = value;
            } else {
                promise.TrySetResult(value);
            }
        }

        public void SetException(Exception exception)
        {
            promise = promise ?? new UniTaskCompletionSource<T>();
            promise.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise = promise ?? new UniTaskCompletionSource<T>();
            Runner<TStateMachine>.Box(ref next, ref stateMachine);
            awaiter.OnCompleted(next);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise = promise ?? new UniTaskCompletionSource<T>();
            Runner<TStateMachine>.Box(ref next, ref stateMachine);
            awaiter.UnsafeOnCompleted(next);
        }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        Action next;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;

        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
        }

        public void SetException(Exception exception)
        {
            if (!(exception is OperationCanceledException)) {
                Debug.LogException(exception);
            }
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            Runner<TStateMachine>.Box(ref next, ref stateMachine);
            awaiter.OnCompleted(next);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            Runner<TStateMachine>.Box(ref next, ref stateMachine);
            awaiter.UnsafeOnCompleted(next);
        }
    }
}
