// Stand-in for the Promises library (not available here): a promise of one value whose Then callbacks run when it is resolved.
using System;
using UnityEngine;

namespace Promises
{
    public enum PromiseState
    {
        Pending,
        Resolved,
        Rejected
    }

    public interface IPromise<T>
    {
        PromiseState CurState { get; }

        IPromise<T> Then(Action<T> onResolved);

        IPromise<TResult> Then<TResult>(Func<T, TResult> onResolved);

        IPromise<T> Catch(Action<Exception> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        private T value;
        private Exception error;
        private Action onSettled;

        public PromiseState CurState { get; private set; }

        public void Resolve(T value)
        {
            Settle(PromiseState.Resolved);
            this.value = value;
            Flush();
        }

        // A rejection that nothing handles is logged.
        public void Reject(Exception ex)
        {
            Settle(PromiseState.Rejected);
            error = ex;
            if (onSettled == null)
            {
                Debug.LogException(ex);
            }
            Flush();
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            return Then(v =>
            {
                onResolved(v);
                return v;
            });
        }

        public IPromise<TResult> Then<TResult>(Func<T, TResult> onResolved)
        {
            Promise<TResult> next = new Promise<TResult>();
            WhenSettled(() =>
            {
                if (CurState == PromiseState.Rejected)
                {
                    next.Reject(error);
                    return;
                }
                TResult result;
                try
                {
                    result = onResolved(value);
                }
                catch (Exception e)
                {
                    next.Reject(e);
                    return;
                }
                next.Resolve(result);
            });
            return next;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            WhenSettled(() =>
            {
                if (CurState == PromiseState.Rejected)
                {
                    onRejected(error);
                }
            });
            return this;
        }

        private void Settle(PromiseState state)
        {
            if (CurState != PromiseState.Pending)
            {
                throw new InvalidOperationException("The promise is already " + CurState + ".");
            }
            CurState = state;
        }

        private void WhenSettled(Action action)
        {
            if (CurState == PromiseState.Pending)
            {
                onSettled += action;
            }
            else
            {
                action();
            }
        }

        private void Flush()
        {
            Action a = onSettled;
            onSettled = null;
            a?.Invoke();
        }
    }
}
