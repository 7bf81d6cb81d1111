// Part of the Addressables and web-request stand-ins: finishes their operations on the main thread, at the start of a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement
{
    internal static class PendingOperations
    {
        static readonly List<Func<bool>> steps = new List<Func<bool>>();
        static bool hooked;

        // The step runs at the start of each frame until it returns true.
        public static void Add(Func<bool> step)
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.FrameStarting += Run;
                EngineLoop.Resetting += steps.Clear;
            }
            steps.Add(step);
        }

        static void Run()
        {
            foreach (var step in steps.ToArray())
                if (step()) steps.Remove(step);
        }
    }
}
