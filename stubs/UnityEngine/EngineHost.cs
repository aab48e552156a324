// Stands in for the Unity engine's player loop: the host program (player/) drives frames through EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static float DeltaTime = 1 / 30f;
        // each frame waits up to this long for web requests in flight, so replies arrive on the next frame (0: don't wait)
        public static float WebWaitSeconds = 10f;
        public static Action<string> Log = Console.WriteLine;
        public static bool QuitRequested;
        public static readonly List<string> OpenedUrls = new List<string>();
        // called after every frame (the player prints what a user sees change)
        public static Action FrameEnded;
        public static IEnumerable<GameObject> Objects => Engine.objects.Where(g => !g.destroyed).ToList();

        public static void Boot(string firstScene)
        {
            Engine.LoadSceneNow(firstScene, LoadSceneMode.Single);
            // as Unity does when the application starts, after Awake
            Pause(false);
        }

        public static void Step()
        {
            Time.frame++;
            Input.NextFrame();
            Engine.ProcessSceneLoads();
            foreach (var b in Engine.behaviours.ToList())
                if (!b.hasStarted && b.isActiveAndEnabled) { b.hasStarted = true; Engine.CallByName(b, "Start", null, true); }
            foreach (var b in Engine.behaviours.ToList())
                if (b.hasStarted && b.isActiveAndEnabled) Engine.CallByName(b, "Update", null, true);
            UnityEngine.Video.VideoPlayer.TickAll();
            if (WebWaitSeconds > 0)
                foreach (var op in Engine.asyncOps.OfType<UnityEngine.Networking.UnityWebRequestAsyncOperation>().ToList()) op.webRequest.WaitDone(WebWaitSeconds);
            Engine.PollAsync();
            Engine.RunInvokes();
            Engine.RunCoroutines(false);
            foreach (var b in Engine.behaviours.ToList())
                if (b.hasStarted && b.isActiveAndEnabled) Engine.CallByName(b, "LateUpdate", null, true);
            Engine.RunCoroutines(true);
            Engine.ProcessDestroys();
            Time.Advance(DeltaTime);
            FrameEnded?.Invoke();
        }

        // a prefab-like object outside every scene: no lifecycle calls, not found by Find; Instantiate makes live copies.
        // Register it under Resources.Registered[path] for Resources.Load.
        public static GameObject NewPrefab(string name, bool rectTransform = false) => new GameObject(name, rectTransform, true);

        public static void Steps(int n) { for (int i = 0; i < n; i++) Step(); }

        public static void PressKey(KeyCode key) => Input.Press(key);

        static void Broadcast(string method, object arg)
        {
            foreach (var b in Engine.behaviours.ToList())
                if (b.awoken && !b.destroyed && b.go != null && b.go.activeInHierarchy) Engine.CallByName(b, method, arg, true);
        }

        // the application is away for that long: the real-time clock moves, no frame runs
        public static void Away(float seconds) => Time.unscaled += seconds;

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);
        public static void Focus(bool focused)
        {
            Application.isFocused = focused;
            Application.RaiseFocusChanged(focused);
            Broadcast("OnApplicationFocus", focused);
        }

        public static void Quit()
        {
            Broadcast("OnApplicationPause", true);
            Application.RaiseQuitting();
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            foreach (var g in Engine.objects.Where(g => g.tr.parentTr == null).ToList()) Engine.DestroyNow(g);
            Engine.objects.Clear(); Engine.behaviours.Clear(); Engine.pendingDestroy.Clear(); Engine.timedDestroy.Clear();
            Engine.invokes.Clear(); Engine.coroutines.Clear(); Engine.asyncOps.Clear(); Engine.pendingLoads.Clear();
            Engine.scenes.Clear(); Engine.activeScene = default; Engine.loadingScene = default; Engine.dontDestroyScene = default;
            SceneManager.ClearEvents();
            Application.ClearEvents();
            Time.ResetTime();
            Input.ResetInput();
            PlayerPrefs.Unload();
            Resources.loaded.Clear();
            AssetBundle.UnloadAllAssetBundles(true);
            QuitRequested = false; OpenedUrls.Clear(); FrameEnded = null;
        }
    }
}
