// Part of the Unity engine stand-in: the frame loop and scene registry that the host and the tests drive (stand-in only).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object target, double due)> destroys = new List<(Object, double)>();
        internal static bool inEndOfFrame;

        // Length of one simulated frame in seconds.
        public static float frameTime = 1f / 60f;

        // Raised every frame after Update and the coroutines, before LateUpdate (tween libraries hook here).
        public static event Action Updating;

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Unregister(GameObject go) => objects.Remove(go);
        internal static GameObject[] SceneObjects() => objects.ToArray();
        internal static GameObject[] RootObjects() => objects.FindAll(go => go.transform.parent == null).ToArray();
        internal static void AddBehaviour(MonoBehaviour mb) => behaviours.Add(mb);
        internal static void RemoveBehaviour(MonoBehaviour mb) => behaviours.Remove(mb);

        internal static void ScheduleDestroy(Object target, float delay)
        {
            destroys.Add((target, Time.clock + delay));
        }

        // Runs one frame: clock, Start, Update, Invoke and coroutines, Updating, LateUpdate, end of frame, Destroy.
        public static void Frame()
        {
            Time.Advance(frameTime);
            foreach (var mb in behaviours.ToArray())
                if (!mb.startCalled && mb.isActiveAndEnabled)
                    mb.RunStart();
            foreach (var mb in behaviours.ToArray())
                if (mb.startCalled && mb.isActiveAndEnabled)
                    Messages.Call(mb, mb.scriptMessages.Update);
            Coroutines.RunInvokes();
            Coroutines.Resume(false);
            try
            {
                Updating?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (var mb in behaviours.ToArray())
                if (mb.startCalled && mb.isActiveAndEnabled)
                    Messages.Call(mb, mb.scriptMessages.LateUpdate);
            inEndOfFrame = true;
            Coroutines.Resume(true);
            inEndOfFrame = false;
            RunDestroys();
            SceneManager.FinishLoad();
        }

        static void RunDestroys()
        {
            for (int i = 0; i < destroys.Count;)
            {
                var (target, due) = destroys[i];
                if (due > Time.clock)
                {
                    i++;
                    continue;
                }
                destroys.RemoveAt(i);
                Object.DestroyImmediate(target);
            }
        }

        // Runs frames until that many seconds of unscaled time have passed.
        public static void Run(float seconds)
        {
            double end = Time.unscaledClock + seconds - 1e-6;
            while (Time.unscaledClock < end)
                Frame();
        }

        // The application goes to the background (true) or comes back (false).
        public static void Pause(bool paused)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.scriptMessages.OnApplicationPause != null && !mb.destroyed && mb.gameObject.IsLive)
                    Messages.Call(mb, mb.scriptMessages.OnApplicationPause, new object[] { paused });
        }

        // Empties the scene and restarts the clock (player prefs stay); loaded assets are loaded afresh.
        public static void Reset()
        {
            // OnDestroy may create objects; they go too.
            GameObject[] roots;
            while ((roots = RootObjects()).Length > 0)
                foreach (var go in roots)
                    go.DestroyNow();
            objects.Clear();
            behaviours.Clear();
            destroys.Clear();
            Coroutines.Clear();
            Time.Reset();
            Resources.ClearCache();
            Input.Reset();
            SceneManager.Reset();
        }
    }
}
