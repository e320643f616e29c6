// Stand-in for UniTask v1's extensions: Forget, awaiting buttons and AsyncOperation, token registration.
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx.Async
{
    public static class UniTaskExtensions
    {
        /// <summary>Runs the task unobserved; an exception other than cancellation is logged.</summary>
        public static void Forget(this UniTask task)
        {
            var a = task.GetAwaiter();
            a.OnCompleted(() => {
                try {
                    a.GetResult();
                } catch (OperationCanceledException) {
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            });
        }
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>Completes on the button's next click; cancelled with the token.</summary>
        public static UniTask OnClickAsync(this Button button, CancellationToken cancellationToken = default)
        {
            var p = new UniTaskCompletionSource();
            if (cancellationToken.IsCancellationRequested) {
                p.TrySetException(new OperationCanceledException(cancellationToken));
                return p.Task;
            }
            CancellationTokenRegistration reg = default;
            UnityAction onClick = null;
            onClick = () => {
                button.onClick.RemoveListener(onClick);
                reg.Dispose();
                p.TrySetResult();
            };
            button.onClick.AddListener(onClick);
            reg = cancellationToken.Register(() => {
                button.onClick.RemoveListener(onClick);
                p.TrySetException(new OperationCanceledException(cancellationToken));
            });
            return p.Task;
        }

        /// <summary>Completes when the operation's completed event fires (at once if it is done).</summary>
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation operation)
        {
            if (operation.isDone) {
                return UniTask.CompletedTask.GetAwaiter();
            }
            var p = new UniTaskCompletionSource();
            operation.completed += _ => p.TrySetResult();
            return p.Task.GetAwaiter();
        }
    }

    public static class CancellationTokenExtensions
    {
        public static CancellationTokenRegistration RegisterWithoutCaptureExecutionContext(
            this CancellationToken cancellationToken, Action callback)
            => cancellationToken.UnsafeRegister(_ => callback(), null);
    }
}

namespace UniRx
{
    /// <summary>Unit value of UniRx; src only imports the namespace.</summary>
    public struct Unit
    {
    }
}
