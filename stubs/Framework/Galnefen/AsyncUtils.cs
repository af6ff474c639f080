// Stand-in for the Galnefen framework's AsyncUtils (framework not available here): fire-and-forget tasks whose faults
// are logged, and waits on game time (Time.time, checked once per frame after Update; no real sleeping).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Galnefen
{
    public static class AsyncUtils
    {
        private static readonly List<KeyValuePair<Func<bool>, TaskCompletionSource<bool>>> waits =
            new List<KeyValuePair<Func<bool>, TaskCompletionSource<bool>>>();

        static AsyncUtils()
        {
            EngineLoop.onUpdate += CheckWaits;
        }

        // Starts the task at once; a fault is logged, never thrown.
        public static async void FireAndForget(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        // Cancellation is expected and not logged.
        public static void HandleException(Exception e)
        {
            if (e is OperationCanceledException)
            {
                return;
            }
            Debug.LogException(e);
        }

        public static Task WaitForSeconds(float seconds)
        {
            float end = Time.time + seconds;
            return WaitUntil(() => Time.time >= end);
        }

        public static Task WaitUntil(Func<bool> condition)
        {
            if (condition())
            {
                return Task.CompletedTask;
            }
            TaskCompletionSource<bool> source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            waits.Add(new KeyValuePair<Func<bool>, TaskCompletionSource<bool>>(condition, source));
            return source.Task;
        }

        private static void CheckWaits()
        {
            foreach (KeyValuePair<Func<bool>, TaskCompletionSource<bool>> wait in waits.ToArray())
            {
                bool done;
                try
                {
                    done = wait.Key();
                }
                catch (Exception e)
                {
                    waits.Remove(wait);
                    wait.Value.SetException(e);
                    continue;
                }
                if (done)
                {
                    waits.Remove(wait);
                    wait.Value.SetResult(true);
                }
            }
        }
    }
}
