// Stand-in for Firebase.Extensions: continuations that run on the engine's main thread, at the start
// of the next frame (EngineLoop.Post); a task already done hands its continuation over at once.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(t => OnMainThread(() => continuation(t)), TaskContinuationOptions.ExecuteSynchronously).Unwrap();
        }

        static Task OnMainThread(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            EngineLoop.Post(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    // Shown as the player's console would show it, and kept on the returned task.
                    Debug.LogError(e);
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}
