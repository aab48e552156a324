/*
 * Helpers shared by the LevelPlay components. SelectByPlatform picks the Android or the iOS value
 * for the platform the player was built for. RunOnMainThread runs an action at once when called on
 * the main thread, and otherwise queues it for a hidden dispatcher object that runs the queue in
 * its next Update.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Unity.Services.LevelPlay
{
    static class LevelPlayComponentUtility
    {
        static int s_MainThreadId = -1;
        static readonly Queue<Action> s_Pending = new Queue<Action>();
        static MainThreadDispatcher s_Dispatcher;

        internal static string SelectByPlatform(string androidValue, string iosValue)
        {
#if UNITY_IOS
            return iosValue;
#else
            return androidValue;
#endif
        }

        internal static void RunOnMainThread(Action action)
        {
            if (action == null)
            {
                return;
            }

            // The first caller is taken as the main thread: the components call this first from
            // Start or from an SDK event raised on the main thread.
            Interlocked.CompareExchange(ref s_MainThreadId, Thread.CurrentThread.ManagedThreadId, -1);

            if (Thread.CurrentThread.ManagedThreadId == s_MainThreadId)
            {
                EnsureDispatcher();
                action();
                return;
            }

            lock (s_Pending)
            {
                s_Pending.Enqueue(action);
            }
        }

        static void EnsureDispatcher()
        {
            if (s_Dispatcher != null)
            {
                return;
            }

            var go = new GameObject("LevelPlayMainThreadDispatcher");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Dispatcher = go.AddComponent<MainThreadDispatcher>();
        }

        internal static void RunPending()
        {
            while (true)
            {
                Action next;
                lock (s_Pending)
                {
                    if (s_Pending.Count == 0)
                    {
                        return;
                    }
                    next = s_Pending.Dequeue();
                }
                next();
            }
        }

        sealed class MainThreadDispatcher : MonoBehaviour
        {
            void Update()
            {
                RunPending();
            }
        }
    }
}
