/*
 * Base for loading steps that a Unity coroutine can yield on, polling each step until the subclass
 * reports IsDone. Every field marked static is shared by all subclasses and instances: held scene
 * loads, pause, skip and cancel flags, a retry count and wait timings. A change made through one
 * step is therefore seen by every other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public abstract class AsyncLoadEnumerator : IEnumerator
    {
        /// <summary>
        /// Scene loads held with activation off. ActivateAllScenes lets them all finish together
        /// and then empties the list.
        /// </summary>
        public static List<AsyncOperation> PendingOperations = new List<AsyncOperation>();
        protected static float MinWaitSeconds = 0f;
        protected static float ShortWaitSeconds = 3f;
        protected static float LongWaitSeconds = 6f;
        protected static float MidWaitSeconds = 5f;
        protected static float QuickWaitSeconds = 4f;
        protected static float BriefWaitSeconds = 2f;
        protected static float MaxFrameBudget = 1800f;
        protected static float TargetFrameCount = 120f;
        protected static float MaxFrameCount = 120f;
        protected static float PausedFrameCount = 30f;
        protected static float SixtyFrameCount = 60f;
        public static bool IsSkipRequested = false;
        public static bool IsCancelled = false;
        public static int RetryCount = 0;
        public static bool IsInitialized = false;
        public static bool IsPaused = false;
        public static TextureQuality CurrentStatus = TextureQuality.unknown;

        /// <summary>
        /// Yields null, so a coroutine resumes this enumerator once per frame.
        /// </summary>
        public object Current
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true while work remains, and the coroutine ends once IsDone reports true. Reset
        /// does nothing, so a finished instance cannot be rewound.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        public static void ResumeLoading()
        {
            IsPaused = false;
        }

        public void Reset()
        {
        }

        public static void ClearPendingOperations()
        {
            PendingOperations.Clear();
        }

        protected float ProgressTimer;
        protected float ProgressStep;
        protected float ProgressStart;
        protected float ProgressEnd;
        protected int IndexCounter;

        public static void PauseLoading()
        {
            IsPaused = true;
        }

        public abstract string GetLoadingText();
        public abstract bool IsReady();
        public abstract bool HasReachedThreshold();
        public abstract bool IsDone();

        /// <summary>
        /// Returns the count before incrementing, so successive calls on one instance give 0, 1, 2.
        /// </summary>
        public int TakeNextIndex()
        {
            return IndexCounter++;
        }

        protected AsyncLoadEnumerator()
        {
        }

        public static void ActivateAllScenes()
        {
            for (int operationIndex = 0; operationIndex < PendingOperations.Count; operationIndex++)
            {
                PendingOperations[operationIndex].allowSceneActivation = true;
            }

            // Emptied after the loop so a later call does not touch these operations again.
            PendingOperations.Clear();
        }
    }
}
