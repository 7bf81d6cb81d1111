using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using TalteTix;
using TalteTix.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using States = TalteTix.DataUILayout.WindowProperties.States;

namespace TalteTix.Tests
{
    public class UiTests
    {
        [Fact]
        public void TheMenuAddsAPlaneThatTheInspectorSizeSliderResizes()
        {
            using Program program = new Program().Start();
            Person person = new Person(System.Console.Out);
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            DataObjectMeshCameraFacingPlane plane = program.Get<ManagerObjects>().GetDataObjects().OfType<DataObjectMeshCameraFacingPlane>().Single();
            Assert.Equal(plane, program.Get<ManagerObjects>().GetDataObjectSelected());

            ParameterEditorFloatSlider size = UnityEngine.Object.FindObjectsOfType<ParameterEditorFloatSlider>().Single(e => e.name == "Size");
            person.Run("type \"" + Person.PathOf(size.GetComponentInChildren<TMPro.TMP_InputField>().transform) + "\" 5");
            program.Frames(60);

            Assert.Equal(5f, (plane.GetProperty("size") as DataParameterFloat).Value);
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(3.2f, (plane.GetProperty("size") as DataParameterFloat).Value);

            // A value beyond the slider's range is shown and set at its end
            person.Run("type \"" + Person.PathOf(size.GetComponentInChildren<TMPro.TMP_InputField>().transform) + "\" 50");
            program.Frames(60);
            Assert.Equal(20f, (plane.GetProperty("size") as DataParameterFloat).Value);
            Assert.Equal("20", size.GetComponentInChildren<TMPro.TMP_InputField>().text);
        }

        // What the program writes on standard output while it acts
        static string Output(Action act)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try { act(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        static int Planes(Program program) => program.Get<ManagerObjectsMeshes>().Meshes.Count(mesh => mesh.GameObject != null);

        static void Key(Program program, string keys)
        {
            InputSimulation.PressKeys(keys);
            program.Frames(3);
        }

        [Fact]
        public void EachMenuBarButtonOpensItsWindowWithoutAnError()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerUI ui = program.Get<ManagerUI>();
            ui.CloseWindows();
            string[] buttons = { "buttonFileWindow", "buttonInspectorWindow", "buttonSceneWindow", "buttonRemoteWindow", "buttonAnimationWindow", "buttonSourcesWindow",
                "buttonRenderingWindow", "buttonMixersWindow", "buttonControlPanelWindow", "buttonAddObjectFromLibrary", "buttonPreferences", "buttonHelp" };

            string output = Output(() =>
            {
                foreach (string button in buttons)
                {
                    person.Run("click " + button);
                    program.Frames(2);
                }
                person.Run("click buttonAddMixer");
                program.Frames(2);
                person.Run("click contentOutputWindowButtons/ButtonOutputWindow(Clone)");
                program.Frames(2);
            });

            Assert.DoesNotContain("Exception", output);
            Assert.All(new[] { "FileWindow", "InspectorWindow", "SceneWindow", "CameraRemoteWindow", "AnimationWindow", "SourcesWindow", "RenderingWindow",
                "MixersWindow", "ControlPanelWindow", "LibraryWindow", "PreferencesWindow", "HelpWindow", "OutputWindow1" }, name => Assert.NotNull(ui.GetWindow(name)));
        }

        [Fact]
        public void AWindowIsDraggedResizedMaximisedPutFullScreenAndClosed()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerUI ui = program.Get<ManagerUI>();
            person.Run("click buttonFileWindow");
            Window window = ui.GetWindow("FileWindow");
            DataUILayout.WindowProperties properties = ui.GetCurrentLayout().GetWindow("FileWindow");
            Transform elements = window.transform.Find("windowElements");

            UserPointer.Drag(elements.Find("background").gameObject, new Vector2(900, 500), new Vector2(700, 400));
            Assert.Equal(States.Minimized, properties.State);
            Assert.Equal(new Vector2(500, 200), properties.Position);
            UserPointer.Drag(elements.Find("borderRight").gameObject, new Vector2(600, 250), new Vector2(750, 250));
            Assert.Equal(new Vector2(250, 100), properties.Size);

            person.Run("click FileWindow(Clone)/buttonMaximize");
            Assert.Equal(States.Maximized, properties.State);
            person.Run("click FileWindow(Clone)/buttonMinimize");
            Assert.Equal(States.Minimized, properties.State);
            person.Run("click FileWindow(Clone)/buttonFullScreen");
            Assert.Equal(States.Fullscreen, properties.State);
            Assert.Equal(ui.DisplayTargets[0].Item1.transform, window.transform.parent);
            Key(program, "escape");
            Assert.Equal(States.Minimized, properties.State);
            Assert.Equal(ui.MainWindow.ContentEditorView, window.transform.parent);

            Key(program, "tab");
            Assert.Null(ui.GetWindow("FileWindow"));
            Assert.True(properties.IsOpen);
            Key(program, "tab");
            window = ui.GetWindow("FileWindow");
            Assert.NotNull(window);
            UserPointer.Click(window.transform.Find("buttonClose").gameObject);
            Assert.Null(ui.GetWindow("FileWindow"));
            Assert.False(properties.IsOpen);
        }

        [Fact]
        public void LayoutsAreAddedSwitchedResetAndDeletedFromTheMenuBar()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerUI ui = program.Get<ManagerUI>();
            States Inspector() => ui.GetCurrentLayout().GetWindow("InspectorWindow").State;
            void Choose(string layout) { person.Run("type dropdownUILayout \"" + layout + "\""); program.Frames(1); }

            Choose("> New");
            Assert.Equal("Layout 2", ui.GetCurrentLayout().GetName());
            person.Run("click InspectorWindow(Clone)/buttonMaximize");
            Assert.Equal(States.Maximized, Inspector());
            Choose("Layout 1");
            Assert.Equal(States.TopRight, Inspector());
            Choose("Layout 2");
            Assert.Equal(States.Maximized, Inspector());

            Choose("> Reset current");
            Assert.Equal(States.TopRight, Inspector());
            Assert.Equal("Layout 2", ui.GetCurrentLayout().GetName());
            Choose("> Delete current");
            Assert.Equal(new[] { "Layout 1" }, ui.GetUserLayoutNames());
            Choose("> Delete current");
            Assert.Equal(new[] { "Layout 1" }, ui.GetUserLayoutNames());
            TMP_Dropdown dropdown = Person.Find("dropdownUILayout").GetComponent<TMP_Dropdown>();
            Assert.Equal("Layout 1", dropdown.options[dropdown.value].text);
            Assert.Equal(2, File.ReadAllText(Path.Combine(program.Get<ManagerApplication>().CommonFilePath, "UILayouts.xml")).Split("<DataUILayout>").Length - 1);
        }

        [Fact]
        public void ThePreferencesWindowOpensAndAChangedRemotePortMovesTheRemote()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            person.Run("click buttonPreferences");
            Assert.NotNull(program.Get<ManagerUI>().GetWindow("PreferencesWindow"));

            int port = new System.Random().Next(20000, 60000);
            program.Get<ManagerApplication>().DataApplication.GetSettingRemotePort().Value = port;
            using TcpClient client = new TcpClient("127.0.0.1", port);
            client.GetStream().Write(Encoding.UTF8.GetBytes("setpreview: 1\n"));
            byte[] reply = new byte[3];
            client.GetStream().ReadExactly(reply);
            Assert.Equal("ack", Encoding.UTF8.GetString(reply));
        }

        [Fact]
        public void TheHelpWindowButtonsOpenTheProductPages()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            person.Run("click buttonHelp");

            string output = Output(() =>
            {
                person.Run("click buttonFAQ");
                person.Run("click buttonTutorial");
                person.Run("click buttonContact");
            });

            Assert.Equal(new[] { "faq", "tutorial", "contact" }.Select(page => "Application.OpenURL: https://www.product-site.example/" + page + "/"),
                output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void TheUndoAndRedoButtonsRevertAndReapplyTheLastCommandUntilANewOne()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerCommands commands = program.Get<ManagerCommands>();
            Button undo = Person.Find("buttonUndo").GetComponent<Button>();
            Button redo = Person.Find("buttonRedo").GetComponent<Button>();
            Assert.False(undo.interactable);
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            Assert.True(undo.interactable);

            person.Run("click buttonUndo");
            program.Frames(3);
            Assert.Equal(0, Planes(program));
            Assert.False(undo.interactable);
            Assert.Equal(commands.CommandHistory[0].DoCommandName, redo.GetComponentInChildren<TMP_Text>(true).text);
            person.Run("click buttonRedo");
            program.Frames(5);
            Assert.Equal(1, Planes(program));

            person.Run("click buttonUndo");
            program.Frames(3);
            person.Run("click buttonAddObjectGroup");
            program.Frames(3);
            Assert.False(redo.interactable);
            Assert.Single(commands.CommandHistory);
        }

        [Fact]
        public void KeysUndoRedoDeleteSaveAndPickTheTransformTool()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerUI ui = program.Get<ManagerUI>();
            Assert.DoesNotContain("Exception", Output(() => Key(program, "ctrl+z")));
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);

            Key(program, "e");
            Assert.Equal(ManagerUI.TransformTools.Rotate, ui.TransformTool);
            Key(program, "w");
            Assert.Equal(ManagerUI.TransformTools.Move, ui.TransformTool);
            Key(program, "delete");
            Assert.Equal(0, Planes(program));
            Key(program, "ctrl+z");
            Assert.Equal(1, Planes(program));
            Key(program, "ctrl+y");
            Assert.Equal(0, Planes(program));

            person.Run("click buttonAddObjectVirtualCamera");
            program.Frames(5);
            program.Get<ManagerObjects>().DataObjectSelectedId = program.Get<ManagerObjectsTargets>().Targets.Single().Id;
            Key(program, "delete");
            Assert.Single(program.Get<ManagerObjectsTargets>().Targets);

            Key(program, "ctrl+s");
            Assert.NotNull(ui.GetWindow("FileWindow"));
        }

        [Fact]
        public void WhileAFieldHasTheFocusTabMovesItAndTheOtherKeysLeaveTheObjectAlone()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerUI ui = program.Get<ManagerUI>();
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            TMP_InputField x = Person.Find("Position/inputFieldX").GetComponent<TMP_InputField>();
            TMP_InputField y = Person.Find("Position/inputFieldY").GetComponent<TMP_InputField>();

            person.Run("type Position/inputFieldX 2");
            Assert.Equal(x, ui.InputFieldSelected);
            Key(program, "tab");
            Assert.Equal(y, ui.InputFieldSelected);
            Assert.NotNull(ui.GetWindow("InspectorWindow"));
            Key(program, "shift+tab");
            Assert.Equal(x, ui.InputFieldSelected);
            Key(program, "delete");
            Assert.Equal(1, Planes(program));

            person.Run("click EditorView");
            Assert.Null(ui.InputFieldSelected);
            Key(program, "delete");
            Assert.Equal(0, Planes(program));
        }
    }
}
