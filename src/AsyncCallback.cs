/*
 * Stores handler delegates in a list held by the base class and calls them through a Run method
 * that each derived class supplies for its own number of arguments. The + and - operators are
 * static and receive the field itself, which may be null, so += on an unassigned field creates the
 * instance and -= on one leaves it null. Run tells the two delegate kinds apart: a Func hands back
 * its task to be awaited, while an Action runs synchronously and yields null, which both invoke
 * loops skip.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BeastBreaker
{
    // An awaitable event list. Handlers are added with += and removed with -=; they may return a
    // Task (awaited) or nothing. Invoke runs them one after another in the order they were added,
    // awaiting each before starting the next; InvokeParallel starts them all and awaits them together.
    // Each call works on a snapshot, so handlers added or removed during an invoke apply to the next one.
    public abstract class AsyncCallbackBase
    {
        /// <summary>
        /// Holds only Func-returning-Task and Action delegates of one arity, added through the
        /// subclass operators; the same delegate may be present more than once, and each copy runs.
        /// </summary>
        private readonly List<Delegate> handlers = new List<Delegate>();

        protected void Add(Delegate handler)
        {
            // A null handler is dropped here, so the invoke loops never meet a null entry.
            if (handler != null)
            {
                handlers.Add(handler);
            }
        }

        protected void Remove(Delegate handler)
        {
            if (handler == null)
            {
                return;
            }
            // Removes the most recently added equal handler, as delegate -= does.
            for (int i = handlers.Count - 1; i >= 0; i--)
            {
                // Delegates are equal when they wrap the same method on the same target, so a
                // lambda written again at the removal site does not match the one added earlier,
                // and a handler with no match is ignored without error.
                if (handlers[i].Equals(handler))
                {
                    handlers.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Each handler's task is awaited before the next handler is called, so a handler that
        /// throws or faults ends the invoke: the returned task faults and the later handlers do not
        /// run.
        /// </summary>
        protected async Task InvokeInOrder(Func<Delegate, Task> run)
        {
            foreach (Delegate handler in handlers.ToArray())
            {
                Task task = run(handler);
                // Null comes from an Action handler, or from a Func handler that returned null,
                // and means there is nothing to wait for.
                if (task != null)
                {
                    await task;
                }
            }
        }

        /// <summary>
        /// This method is not async, so an exception thrown synchronously by a handler leaves it at
        /// once and the handlers after it are never started.
        /// </summary>
        protected Task InvokeTogether(Func<Delegate, Task> run)
        {
            List<Task> tasks = new List<Task>();
            foreach (Delegate handler in handlers.ToArray())
            {
                Task task = run(handler);
                if (task != null)
                {
                    tasks.Add(task);
                }
            }
            // With an empty list, WhenAll returns an already completed task; otherwise it finishes
            // when every task has, and faults if any did, carrying all their exceptions.
            return Task.WhenAll(tasks);
        }
    }

    /// <summary>
    /// Handlers with no argument. An async lambda or a method returning Task binds to the Func
    /// overload and is awaited; a void method binds to the Action overload.
    /// </summary>
    public class AsyncCallback : AsyncCallbackBase
    {
        public static AsyncCallback operator +(AsyncCallback callback, Func<Task> handler)
        {
            callback ??= new AsyncCallback();
            callback.Add(handler);
            return callback;
        }

        public static AsyncCallback operator +(AsyncCallback callback, Action handler)
        {
            callback ??= new AsyncCallback();
            callback.Add(handler);
            return callback;
        }

        public static AsyncCallback operator -(AsyncCallback callback, Func<Task> handler)
        {
            callback?.Remove(handler);
            return callback;
        }

        public static AsyncCallback operator -(AsyncCallback callback, Action handler)
        {
            callback?.Remove(handler);
            return callback;
        }

        public Task Invoke()
        {
            return InvokeInOrder(Run);
        }

        public Task InvokeParallel()
        {
            return InvokeTogether(Run);
        }

        /// <summary>
        /// Only the two delegate types the operators accept are ever stored, so anything that is
        /// not a Func is an Action and the cast holds.
        /// </summary>
        private static Task Run(Delegate handler)
        {
            if (handler is Func<Task> func)
            {
                return func();
            }
            ((Action)handler)();
            return null;
        }
    }

    /// <summary>
    /// The same contract with one argument; every handler in an invoke receives the same arg value.
    /// </summary>
    public class AsyncCallback<T> : AsyncCallbackBase
    {
        public static AsyncCallback<T> operator +(AsyncCallback<T> callback, Func<T, Task> handler)
        {
            callback ??= new AsyncCallback<T>();
            callback.Add(handler);
            return callback;
        }

        public static AsyncCallback<T> operator +(AsyncCallback<T> callback, Action<T> handler)
        {
            callback ??= new AsyncCallback<T>();
            callback.Add(handler);
            return callback;
        }

        public static AsyncCallback<T> operator -(AsyncCallback<T> callback, Func<T, Task> handler)
        {
            callback?.Remove(handler);
            return callback;
        }

        public static AsyncCallback<T> operator -(AsyncCallback<T> callback, Action<T> handler)
        {
            callback?.Remove(handler);
            return callback;
        }

        public Task Invoke(T arg)
        {
            return InvokeInOrder(handler => Run(handler, arg));
        }

        public Task InvokeParallel(T arg)
        {
            return InvokeTogether(handler => Run(handler, arg));
        }

        private static Task Run(Delegate handler, T arg)
        {
            if (handler is Func<T, Task> func)
            {
                return func(arg);
            }
            ((Action<T>)handler)(arg);
            return null;
        }
    }

    /// <summary>
    /// Two-argument form, with the same binding and null rules.
    /// </summary>
    public class AsyncCallback<T1, T2> : AsyncCallbackBase
    {
        public static AsyncCallback<T1, T2> operator +(AsyncCallback<T1, T2> callback, Func<T1, T2, Task> handler)
        {
            callback ??= new AsyncCallback<T1, T2>();
            callback.Add(handler);
            return callback;
        }

        public static AsyncCallback<T1, T2> operator +(AsyncCallback<T1, T2> callback, Action<T1, T2> handler)
        {
            callback ??= new AsyncCallback<T1, T2>();
            callback.Add(handler);
            return callback;
        }

        public static AsyncCallback<T1, T2> operator -(AsyncCallback<T1, T2> callback, Func<T1, T2, Task> handler)
        {
            callback?.Remove(handler);
            return callback;
        }

        public static AsyncCallback<T1, T2> operator -(AsyncCallback<T1, T2> callback, Action<T1, T2> handler)
        {
            callback?.Remove(handler);
            return callback;
        }

        public Task Invoke(T1 arg1, T2 arg2)
        {
            return InvokeInOrder(handler => Run(handler, arg1, arg2));
        }

        public Task InvokeParallel(T1 arg1, T2 arg2)
        {
            return InvokeTogether(handler => Run(handler, arg1, arg2));
        }

        private static Task Run(Delegate handler, T1 arg1, T2 arg2)
        {
            if (handler is Func<T1, T2, Task> func)
            {
                return func(arg1, arg2);
            }
            ((Action<T1, T2>)handler)(arg1, arg2);
            return null;
        }
    }

    /// <summary>
    /// Three-argument form, built the same way.
    /// </summary>
    public class AsyncCallback<T1, T2, T3> : AsyncCallbackBase
    {
        public static AsyncCallback<T1, T2, T3> operator +(AsyncCallback<T1, T2, T3> callback, Func<T1, T2, T3, Task> handler)
        {
            callback ??= new AsyncCallback<T1, T2, T3>();
            callback.Add(handler);
            return callback;
        }

        public static AsyncCallback<T1, T2, T3> operator +(AsyncCallback<T1, T2, T3> callback, Action<T1, T2, T3> handler)
        {
            callback ??= new AsyncCallback<T1, T2, T3>();
            callback.Add(handler);
            return callback;
        }

        public static AsyncCallback<T1, T2, T3> operator -(AsyncCallback<T1, T2, T3> callback, Func<T1, T2, T3, Task> handler)
        {
            callback?.Remove(handler);
            return callback;
        }

        public static AsyncCallback<T1, T2, T3> operator -(AsyncCallback<T1, T2, T3> callback, Action<T1, T2, T3> handler)
        {
            callback?.Remove(handler);
            return callback;
        }

        public Task Invoke(T1 arg1, T2 arg2, T3 arg3)
        {
            return InvokeInOrder(handler => Run(handler, arg1, arg2, arg3));
        }

        public Task InvokeParallel(T1 arg1, T2 arg2, T3 arg3)
        {
            return InvokeTogether(handler => Run(handler, arg1, arg2, arg3));
        }

        private static Task Run(Delegate handler, T1 arg1, T2 arg2, T3 arg3)
        {
            if (handler is Func<T1, T2, T3, Task> func)
            {
                return func(arg1, arg2, arg3);
            }
            ((Action<T1, T2, T3>)handler)(arg1, arg2, arg3);
            return null;
        }
    }
}
