/*
 * Holds a named window layout as a list of per-window records, each with a name, type, title,
 * position, size, state, open flag and full-screen display. Initialize names the layout Default
 * and fills sixteen default windows, of which MainWindow, ProgressionBox, InspectorWindow and
 * SceneWindow start open. AddOutputWindow appends further windows numbered by output. GetWindow
 * finds windows by Name, so the name strings act as keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalteTix
{
    public class DataUILayout : DataItem
    {
        /// <summary>
        /// A plain data record for one window. Every property is publicly settable, so a record can
        /// also be filled field by field.
        /// </summary>
        public class WindowProperties
        {
            /// <summary>
            /// Reduced is the first member, so it is the state a record gets from the parameterless
            /// constructor.
            /// </summary>
            public enum States
            {
                Reduced,
                Minimized,
                DockedCenter,
                DockedLeft,
                DockedRight,
                DockedTop,
                DockedBottom,
                Maximized,
                Fullscreen,
                TopLeft,
                TopRight,
                BottomLeft,
                BottomRight,
            }

            public enum WindowTypes
            {
                Main,
                Box,
                Resizable,
                Hidden,
            }

            public string Name { get; set; }
            public WindowTypes WindowType { get; set; }
            public string Title { get; set; }
            public Vector2 Position { get; set; }
            public Vector2 Size { get; set; }
            public States State { get; set; }
            public bool IsOpen { get; set; }
            public int FullScreenTargetDisplay { get; set; }

            /// <summary>
            /// Every property is left at its default: null Name and Title, Main type, Reduced
            /// state, zero vectors, IsOpen false and display 0.
            /// </summary>
            public WindowProperties()
            {
                
            }

            /// <summary>
            /// Leaving out the trailing arguments gives a Minimized window that is open and targets
            /// display 0.
            /// </summary>
            public WindowProperties(string name, WindowTypes windowType, string title, Vector2 position, Vector2 size, States state = States.Minimized, bool isOpen = true, int fullScreenFullScreenTargetDisplay = 0)
            {
                Name = name;
                WindowType = windowType;
                Title = title;
                Position = position;
                Size = size;
                State = state;
                IsOpen = isOpen;
                FullScreenTargetDisplay = fullScreenFullScreenTargetDisplay;
            }

            /// <summary>
            /// Each property is copied. Vector2 is a value type and strings are immutable, so
            /// changing the copy never alters the source.
            /// </summary>
            public WindowProperties(WindowProperties windowProperties)
            {
                Name = windowProperties.Name;
                WindowType = windowProperties.WindowType;
                Title = windowProperties.Title;
                Position = windowProperties.Position;
                Size = windowProperties.Size;
                State = windowProperties.State;
                IsOpen = windowProperties.IsOpen;
                FullScreenTargetDisplay = windowProperties.FullScreenTargetDisplay;
            }
        }

        /// <summary>
        /// Entries keep insertion order. GetWindow returns the first match, so a later entry with a
        /// repeated name is never found by it.
        /// </summary>
        public List<WindowProperties> Windows { get; set; }

        public DataUILayout() : base()
        {
            // The list is created in the constructor so it exists before Initialize fills it.
            Windows = new List<WindowProperties>();
        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = "Default";

            // Each Name is the key GetWindow looks up, and titles are display text only.
            // MainWindow alone pairs the Hidden type with the Fullscreen state; the other entries
            // are Box or Resizable.
            Windows.Add(new WindowProperties("MainWindow", WindowProperties.WindowTypes.Hidden, "Main", new Vector2(0, 0), new Vector2(600, 600), WindowProperties.States.Fullscreen, true));
            Windows.Add(new WindowProperties("ProgressionBox", WindowProperties.WindowTypes.Box, "Progression", new Vector2(0, 0), new Vector2(650, 145), WindowProperties.States.Minimized, true));
            Windows.Add(new WindowProperties("AnimationWindow", WindowProperties.WindowTypes.Resizable, "Animations", new Vector2(50, 50), new Vector2(320, 300), WindowProperties.States.DockedBottom, false));
            Windows.Add(new WindowProperties("CameraRemoteWindow", WindowProperties.WindowTypes.Resizable, "Camera remote", new Vector2(320, 220), new Vector2(320, 210), WindowProperties.States.BottomLeft, false));
            Windows.Add(new WindowProperties("ChromaKeyerMonitorWindow", WindowProperties.WindowTypes.Resizable, "Chroma keyer monitor", new Vector2(50, 50), new Vector2(320, 210), WindowProperties.States.DockedCenter, false));
            Windows.Add(new WindowProperties("ControlPanelWindow", WindowProperties.WindowTypes.Resizable, "Control panel", new Vector2(50, 50), new Vector2(800, 480), WindowProperties.States.DockedCenter, false));
            Windows.Add(new WindowProperties("FileWindow", WindowProperties.WindowTypes.Resizable, "File", new Vector2(50, 50), new Vector2(600, 400), WindowProperties.States.DockedCenter, false));
            Windows.Add(new WindowProperties("HelpWindow", WindowProperties.WindowTypes.Resizable, "Help", new Vector2(50, 50), new Vector2(600, 400), WindowProperties.States.DockedCenter, false));
            Windows.Add(new WindowProperties("SourcesWindow", WindowProperties.WindowTypes.Resizable, "Sources", new Vector2(100, 100), new Vector2(600, 400), WindowProperties.States.DockedCenter, false));
            Windows.Add(new WindowProperties("LibraryWindow", WindowProperties.WindowTypes.Resizable, "Object library", new Vector2(350, 350), new Vector2(600, 600), WindowProperties.States.DockedCenter, false));
            // Only four defaults pass true for isOpen: MainWindow, ProgressionBox, this one and
            // SceneWindow. All the rest start closed.
            Windows.Add(new WindowProperties("InspectorWindow", WindowProperties.WindowTypes.Resizable, "Inspector", new Vector2(100, 100), new Vector2(320, 450), WindowProperties.States.TopRight, true));
            Windows.Add(new WindowProperties("PreferencesWindow", WindowProperties.WindowTypes.Resizable, "Preferences", new Vector2(100, 0), new Vector2(600, 400), WindowProperties.States.DockedCenter, false));
            Windows.Add(new WindowProperties("RenderingWindow", WindowProperties.WindowTypes.Resizable, "Rendering", new Vector2(100, 0), new Vector2(350, 350), WindowProperties.States.DockedRight, false));
            Windows.Add(new WindowProperties("SceneWindow", WindowProperties.WindowTypes.Resizable, "Scene", new Vector2(100, 100), new Vector2(200, 400), WindowProperties.States.TopLeft, true));
            Windows.Add(new WindowProperties("TextureWindow", WindowProperties.WindowTypes.Resizable, "Textures", new Vector2(100, 100), new Vector2(350, 350), WindowProperties.States.DockedCenter, false));
            Windows.Add(new WindowProperties("MixersWindow", WindowProperties.WindowTypes.Resizable, "Mixers", new Vector2(100, 100), new Vector2(350, 350), WindowProperties.States.DockedCenter, false));
        }

        public WindowProperties GetWindow(string name)
        {
            // Matches Name exactly and case-sensitively, and returns null when no window matches.
            return Windows.Find(window => window.Name == name);
        }

        public void AddOutputWindow(int outputNumber)
        {
            // Name and title both embed the number; for example, 2 gives OutputWindow2 titled
            // Output 2. Nothing checks for an existing name, so a second call with 2 adds another
            // entry that GetWindow will not return.
            Windows.Add(new WindowProperties("OutputWindow" + outputNumber.ToString(), WindowProperties.WindowTypes.Resizable, "Output " + outputNumber.ToString(), new Vector2(100, 100), new Vector2(600, 400), WindowProperties.States.BottomRight, false));
        }
    }
}
