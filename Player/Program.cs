// The start: stands in for the Unity player. It loads what the scene would hold, then runs the player loop
// until Application.Quit() or the end of standard input, with the person's commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace TalteTix.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Add(line); lines.Add("quit"); }) { IsBackground = true }.Start();

            Person person = new Person(Console.Out);
            Scene.Load();
            Stopwatch clock = Stopwatch.StartNew();
            while (!EngineLoop.QuitRequested)
            {
                EngineLoop.RunFrame();
                person.FrameRan();
                while (person.FramesToWait == 0 && !EngineLoop.QuitRequested && lines.TryTake(out string line)) person.Run(line);
                int sleep = (int)(Time.frameCount * 1000L / 60 - clock.ElapsedMilliseconds);
                if (sleep > 0) Thread.Sleep(sleep);
            }
            EngineLoop.Shutdown();
            Console.Out.Flush();
            return 0;
        }
    }
}
