// Boots the program as Player does (Player's own Scene) in a temporary HOME, for the tests to drive it.
using System;
using System.IO;
using TalteTix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalteTix.Tests
{
    /// <summary>
    /// A test that starts one of these in a using statement gets Dispose called even when an
    /// assertion fails, so HOME is restored and the folder removed.
    /// </summary>
    public sealed class Program : IDisposable
    {
        /// <summary>
        /// A new folder for each instance, named from a GUID written as 32 hex digits with no
        /// hyphens, so two instances never share files.
        /// </summary>
        public string Home { get; } = Path.Combine(Path.GetTempPath(), "taltetix-" + Guid.NewGuid().ToString("N"));
        public GameObject System { get; private set; }
        /// <summary>
        /// The HOME value from before the constructor replaced it. Dispose writes it back; if HOME
        /// was unset this is null, and setting null removes the variable again.
        /// </summary>
        readonly string home = Environment.GetEnvironmentVariable("HOME");

        public Program()
        {
            Directory.CreateDirectory(Home);
            // HOME is set before Start loads the scene, so any path the program builds from HOME
            // falls inside this folder.
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        public Program Start()
        {
            // Start can be called again after Quit on the same instance, which is how a test
            // restarts the program under the same HOME.
            EngineLoop.Reset();
            System = Player.Scene.Load();
            // Three frames let the loaded scene run its first updates before a test reads or
            // clicks anything.
            Frames(3);
            return this;
        }

        public T Get<T>() where T : Component => System.GetComponent<T>();

        // The message on the main window's status display
        public string Status => Get<ManagerUI>().MainWindow.StatusDisplay.GetComponentInChildren<TMPro.TMP_InputField>().text;

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) EngineLoop.RunFrame();
        }

        public void RunUntil(Func<bool> done, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !done(); i++) EngineLoop.RunFrame();
            // done is checked once more after the loop, so this fails only if the condition still
            // does not hold after maxFrames frames.
            Assert.True(done(), "not reached after " + maxFrames + " frames");
        }

        public void Quit()
        {
            EngineLoop.Shutdown();
            EngineLoop.Reset();
            System = null;
        }

        public void Dispose()
        {
            // Quit sets System to null, so a program the test already quit is not shut down twice.
            if (System != null) Quit();
            Environment.SetEnvironmentVariable("HOME", home);
            // Deleting can fail while a file is still open; the folder is then left behind and the
            // test does not fail over it.
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
