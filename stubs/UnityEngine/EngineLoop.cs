// Part of the UnityEngine stand-in (host-facing): the player loop. RunFrame runs one frame; Shutdown quits as Unity does; Reset forgets everything.
using System;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static event Action FrameStarting;
        public static event Action FrameEnded;
        public static event Action Resetting;
        public static bool QuitRequested { get; internal set; }

        public static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();
            FrameStarting?.Invoke();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, unlike Unity, which runs it zero or
            // more times per frame to keep a fixed timestep.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            Coroutines.Run(false);
            RunStarts();
            Broadcast("LateUpdate");
            Coroutines.Run(true);
            World.FlushDestroys();
            FrameEnded?.Invoke();
        }

        static void RunStarts()
        {
            while (World.pendingStarts.Count > 0)
            {
                var list = World.pendingStarts.ToArray();
                World.pendingStarts.Clear();
                foreach (var b in list)
                {
                    b.startQueued = false;
                    if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    World.Call(b, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var g in World.gameObjects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.started && b.enabled && !b.destroyed && g.activeInHierarchy) World.Call(b, message);
            }
        }

        public static void Shutdown()
        {
            foreach (var g in World.gameObjects.ToArray())
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.awoken && !b.destroyed) World.Call(b, "OnApplicationQuit");
            foreach (var g in World.gameObjects.ToArray())
                if (!g.destroyed && g.transform.parent == null) World.DestroyNow(g);
            PlayerPrefs.Flush();
        }

        public static void Reset()
        {
            World.Reset();
            Coroutines.running.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            LayerMask.ResetNames();
            PlayerPrefs.Reset();
            Screen.Reset();
            Application.Reset();
            Cursor.Reset();
            QualitySettings.Reset();
            RenderTexture.active = null;
            QuitRequested = false;
            Resetting?.Invoke();
        }
    }

    public static partial class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance()
        {
            int rate = Application.targetFrameRate;
            // Unity measures each frame's real duration, but here every frame advances by a fixed
            // step: 1/targetFrameRate for rates 1 to 240, otherwise 1/60. For example, a rate of
            // 30 gives a step of about 0.0333 s.
            float step = rate > 0 && rate <= 240 ? 1f / rate : 1f / 60f;
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
