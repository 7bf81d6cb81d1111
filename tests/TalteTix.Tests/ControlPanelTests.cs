/*
 * Exercises the control panel window and its items through clicks, key presses and typed values.
 * Add opens the window's add pop-up and returns the built item, and Settings opens an item's
 * settings pop-up by right click. Set types into one of its settings by path, and Animation gives
 * a new plane an animation through the AddAnimation command. The tests then check the layout's
 * item list, the ControlPanelItem components built for it, the command lines items produce and
 * what running them does to players and mixers. Undo is checked after most edits.
 */
using System;
using System.Linq;
using TalteTix;
using TalteTix.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace TalteTix.Tests
{
    public class ControlPanelTests
    {
        // The control panel window opened from the menu, its edit menu's add button pressed and an item added from the pop-up
        static ControlPanelItem Add(Program program, Person person, string button)
        {
            // The window's add button opens the pop-up; button then picks the item type from it.
            person.Run("click ControlPanelWindow(Clone)/buttonAdd");
            person.Run("click " + button);
            program.Frames(2);
            // The new item is the layout's last entry, and ControlPanelItem is the component built
            // for it.
            return program.Get<ManagerControlPanel>().GetCurrentLayout().Items.Last().ControlPanelItem;
        }

        // The settings pop-up of an item, opened by a right click over it once a click elsewhere has closed any other
        static Transform Settings(Program program, Person person, ControlPanelItem item)
        {
            // Hovering nothing and clicking first closes any open pop-up, so FindObjectOfType
            // below finds only the one just opened.
            UserPointer.Hover(null);
            person.Run("key leftButton");
            program.Frames(2);
            // The right click must land on the item's label for its settings to open.
            UserPointer.Hover(item.transform.Find("label").gameObject);
            program.Frames(1);
            person.Run("key rightButton");
            program.Frames(2);
            return Object.FindObjectOfType<ControlPanelItemSettings>().transform.Find("Content/ParameterEditorHeader(Clone)");
        }

        /// <summary>
        /// Both path and value are quoted, as setting names such as Add command and values such as
        /// NumPad3 - contain spaces.
        /// </summary>
        static void Set(Person person, Transform settings, string setting, string value) =>
            person.Run("type \"" + Person.PathOf(settings) + "/parametersEditorBuilder/ListContent/" + setting + "\" \"" + value + "\"");

        // A plane with an animation, added as the animation window does with the licence flag set by the test
        static DataAnimation Animation(Program program, Person person)
        {
            program.Get<ManagerApplication>().DataApplication.AnimationEnable = true;
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            // Adding through the command skips the animation window but still goes through the
            // command history.
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddAnimation(program.Get<ManagerObjects>().GetDataObjectSelected().Id));
            return program.Get<ManagerAnimations>().Animations.Single();
        }

        [Fact]
        public void TheMenuOpensThePanelThatSwitchesToTheLayoutChosenAndShowsWhatItGets()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerControlPanel manager = program.Get<ManagerControlPanel>();
            // In a project created here, whose DataProject replaces the one present at start
            program.Get<ManagerProject>().CreateProject(System.IO.Path.Combine(program.Home, "Show"));
            // Creating the project replaces the layout list, so the test waits until it holds one
            // layout again.
            program.RunUntil(() => manager.Layouts.Count == 1);
            // A second layout, as a project's ControlPanelLayout.xml may hold
            DataControlPanelLayout show = new DataControlPanelLayout();
            show.Initialize();
            show.GetSettingName().Value = "Show";
            // Cleared items make Show an empty layout, which the checks after the switch rely on.
            show.Items.Clear();
            manager.Layouts.Add(show);
            // saved and opened again: the panel opened while the project loads waits for its layout
            program.Get<ManagerProject>().SaveProject(() => { }, false);
            program.Get<ManagerProject>().LoadProject(program.Get<ManagerProject>().ProjectDirectory);
            program.RunUntil(() => manager.Layouts.Count == 2);
            // The load fills the layout list afresh, so the layout is taken again from it.
            show = manager.Layouts[1];
            person.Run("click buttonControlPanelWindow");
            program.Frames(1);
            // Opened while the load is still running, no item of the first layout has loaded yet.
            Assert.DoesNotContain(manager.Layouts[0].Items, item => item.Loaded);
            program.RunUntil(() => manager.LayoutLoaded);
            program.Frames(3);
            person.Run("click ControlPanelWindow(Clone)/toggleEdit");
            // Two clicks turn edit mode on and back off, which must also hide the edit menu.
            person.Run("click ControlPanelWindow(Clone)/toggleEdit");
            Assert.False(Object.FindObjectOfType<ControlPanelWindow>().EditMode);
            Assert.False(Person.Find("ControlPanelWindow(Clone)/contentNormal/content").transform.Find("contentEditMenu").gameObject.activeSelf);
            ControlPanelItem macro = Add(program, person, "buttonAddTriggerMacro");

            // Choosing Show stores its id in the project and rebuilds the panel, which destroys
            // the macro built for the default layout.
            person.Run("type ControlPanelWindow(Clone)/dropdownLayout Show");
            program.Frames(2);
            Assert.Equal(show.Id, program.Get<ManagerProject>().DataProject.GetSettingControlPanelLayoutId().Value);
            Assert.Same(show, manager.GetCurrentLayout());
            // Unity's == reports a destroyed object as null, whereas Assert.Null checks the plain
            // reference, so a destroyed item is tested this way.
            Assert.True(macro == null);
            ControlPanelItem group = Add(program, person, "buttonAddGroup");
            Assert.NotNull(group);
            // The group is now the only ControlPanelItem in the scene.
            Assert.Equal(new[] { group }, Object.FindObjectsOfType<ControlPanelItem>());

            // The first undo removes the group. The second returns to the default layout, whose
            // macro is built again and whose dropdown shows index 0.
            program.Get<ManagerCommands>().Undo();
            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            Assert.Empty(show.Items);
            Assert.Equal("DefaultLayout", manager.GetCurrentLayout().GetName());
            Assert.IsType<DataControlPanelTriggerMacro>(Object.FindObjectsOfType<ControlPanelItem>().Single().Item);
            Assert.Equal(0, Person.Find("ControlPanelWindow(Clone)/dropdownLayout").GetComponent<TMP_Dropdown>().value);
        }

        [Fact]
        public void ThePopUpAddsItemsAMixerControllerWithItsFiveSubItemsAndUndoRemovesAnItem()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataControlPanelLayout layout = program.Get<ManagerControlPanel>().GetCurrentLayout();
            person.Run("click buttonControlPanelWindow");
            program.Frames(3);
            int count = layout.Items.Count;

            ControlPanelItem mixer = Add(program, person, "buttonAddMixerController");
            // A mixer controller adds itself and five sub-items, six entries in all.
            Assert.Equal(count + 6, layout.Items.Count);
            Assert.IsType<DataControlPanelMixer>(mixer.Item);

            ControlPanelItem macro = Add(program, person, "buttonAddTriggerMacro");
            Assert.IsType<DataControlPanelTriggerMacro>(macro.Item);
            // Undo removes only the macro, the last one added, and leaves the six mixer entries.
            program.Get<ManagerCommands>().Undo();
            program.Frames(1);
            Assert.Equal(count + 6, layout.Items.Count);
            Assert.True(macro == null);
        }

        [Fact]
        public void AnItemsSettingsRenameResizeRegroupMoveAndDeleteIt()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataControlPanelLayout layout = program.Get<ManagerControlPanel>().GetCurrentLayout();
            person.Run("click buttonControlPanelWindow");
            program.Frames(3);
            ControlPanelItem group = Add(program, person, "buttonAddGroup");
            ControlPanelItem macro = Add(program, person, "buttonAddTriggerMacro");
            DataControlPanelItem item = macro.Item;

            Transform settings = Settings(program, person, macro);
            Set(person, settings, "Name/inputField", "Intro");
            // The large size gives the item's content 200 by 100.
            Set(person, settings, "Size/dropdown", "large");
            // Choosing Name puts the macro under the group added above, as the parent check below
            // shows.
            Set(person, settings, "Group/dropdown", "Name");
            program.Frames(2);
            // The component is taken again from the data item after the regroup has moved it under
            // the group's content.
            macro = item.ControlPanelItem;
            Assert.Equal("Intro", macro.transform.Find("label").GetComponent<TMP_Text>().text);
            Assert.Equal(new Vector2(200, 100), macro.Content.GetComponent<RectTransform>().sizeDelta);
            Assert.Same(group.Item.ControlPanelItem.Content, macro.transform.parent);

            int index = layout.GetItemIndex(item.Id);
            // Settings is called again for each action, so the path points at a pop-up opened for
            // the current component.
            person.Run("click \"" + Person.PathOf(Settings(program, person, macro)) + "/buttonMoveUp\"");
            program.Frames(2);
            // Moving up lowers the item's index by one.
            Assert.Equal(index - 1, layout.GetItemIndex(item.Id));
            person.Run("click \"" + Person.PathOf(Settings(program, person, item.ControlPanelItem)) + "/buttonRemove\"");
            program.Frames(2);
            Assert.Null(layout.GetItem(item.Id));
            Assert.True(macro == null);
            // Undoing the removal puts the item back at its moved index, with its name.
            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            Assert.Equal(index - 1, layout.GetItemIndex(item.Id));
            Assert.Equal("Intro", item.ControlPanelItem.transform.Find("label").GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void ATriggersSourceGivesItsCommandLineAndItsNameWhichFollowsTheSource()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataAnimation animation = Animation(program, person);
            person.Run("click buttonControlPanelWindow");
            program.Frames(3);
            ControlPanelItem trigger = Add(program, person, "buttonAddTriggerAnimation");
            // With no source chosen, the trigger has no command line.
            Assert.Equal("", trigger.Item.GetCommandLine());

            Set(person, Settings(program, person, trigger), "Source/dropdown", animation.GetName());
            // The command line addresses animation 0 with the play action, and the item takes the
            // animation's name.
            Assert.Equal("animation: 0 play", trigger.Item.GetCommandLine());
            Assert.Equal(animation.GetName(), trigger.Item.GetName());
            // The trigger the layout added with the animation follows its name
            animation.GetSettingName().Value = "Opening";
            Assert.Equal("Opening", program.Get<ManagerControlPanel>().GetCurrentLayout().Items.OfType<DataControlPanelTriggerAnimation>().First().ControlPanelItem.transform.Find("label").GetComponent<TMP_Text>().text);
            // None clears both: the command line becomes empty and the name becomes the
            // placeholder ---.
            Set(person, Settings(program, person, trigger), "Source/dropdown", "None");
            Assert.Equal("", trigger.Item.GetCommandLine());
            Assert.Equal("---", trigger.Item.GetName());
        }

        [Fact]
        public void AMacroJoinsTheCommandsChosenAndEditedAndRunsThemInOrder()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataAnimation animation = Animation(program, person);
            person.Run("click buttonControlPanelWindow");
            program.Frames(3);
            ControlPanelItem macro = Add(program, person, "buttonAddTriggerMacro");
            Settings(program, person, macro);
            // Waits a frame for the Commands section to be rebuilt, then finds it again, since
            // each edit may replace it.
            Transform Commands()
            {
                program.Frames(1);
                return Object.FindObjectsOfType<ParameterEditorHeader>().Single(h => h.transform.Find("label").GetComponent<TMP_Text>().text == "Commands").transform;
            }
            Set(person, Commands(), "Add command/dropdown", "Play " + animation.GetName());
            Set(person, Commands(), "Add command/dropdown", "Play " + animation.GetName());
            // Each command ends with a newline, so two plays give two terminated lines.
            Assert.Equal("animation: 0 play\nanimation: 0 play\n", macro.Item.GetCommandLine());

            ParameterEditorInputField[] lines = Commands().GetComponentsInChildren<ParameterEditorInputField>();
            // Typing into the first line's field replaces that command in place.
            person.Run("type \"" + Person.PathOf(lines[0].transform) + "/inputField\" \"animation: 0 seek 5\"");
            Assert.Equal("animation: 0 seek 5\nanimation: 0 play\n", macro.Item.GetCommandLine());
            // Deleting the second line, then undoing it, restores it in its place.
            UserPointer.Click(lines[1].transform.Find("buttonDelete").gameObject);
            Assert.Equal("animation: 0 seek 5\n", macro.Item.GetCommandLine());
            program.Get<ManagerCommands>().Undo();
            Assert.Equal("animation: 0 seek 5\nanimation: 0 play\n", macro.Item.GetCommandLine());

            // Clicking the macro runs the seek to 5 s and then the play, in that order, so the
            // player is playing from just past 5 s.
            person.Run("click \"" + Person.PathOf(macro.transform) + "/button\"");
            program.Frames(2);
            AnimationPlayer player = animation.AnimationPlayers.Single();
            Assert.False(player.IsPaused);
            Assert.InRange(player.CurrentTime, 5f, 5.1f);
        }

        [Fact]
        public void ASourceButtonSetsThePreviewAndTheCutButtonTheProgramThatTheTallyShows()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // A mixer and a virtual camera make the panel show a source item for the camera.
            person.Run("click buttonMixersWindow");
            program.Frames(2);
            person.Run("click buttonAddMixer");
            person.Run("click buttonAddObjectVirtualCamera");
            program.Frames(3);
            person.Run("click buttonControlPanelWindow");
            program.Frames(3);
            DataMixer mixer = program.Get<ManagerMixers>().Mixers.Single();
            ControlPanelItem camera = Object.FindObjectOfType<ControlPanelSourceVirtualCamera>();
            // The camera's source item gives a command line that sets the mixer's preview.
            Assert.Equal("setpreview: 0 virtualcamera 0", camera.Item.GetCommandLine());

            // Clicking the button runs that line: the camera becomes the preview and only the
            // preview highlight shows.
            person.Run("click \"" + Person.PathOf(camera.transform) + "/button\"");
            program.Frames(2);
            Assert.Equal(camera.Item.GetSourceId(), mixer.GetPreviewSourceId());
            Assert.True(camera.transform.Find("highlightPreview").gameObject.activeSelf);
            Assert.False(camera.transform.Find("highlightProgam").gameObject.activeSelf);

            person.Run("click \"Control Panel Item ControlPanelTriggerCut/button\"");
            // The cut may take several frames to reach the program, so the test waits on the mixer
            // before checking the highlight.
            program.RunUntil(() => mixer.GetProgramSourceId() == camera.Item.GetSourceId());
            program.Frames(1);
            Assert.True(camera.transform.Find("highlightProgam").gameObject.activeSelf);
        }

        [Fact]
        public void TheTransportBarPlaysStepsAndStopsItsAnimation()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataAnimation animation = Animation(program, person);
            // A key at 4 s gives the transport bar a key to step to.
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddKeyFrame(animation.Id, "size", animation.AnimationPlayers[0].DataObjectId, 4f));
            person.Run("click buttonControlPanelWindow");
            program.Frames(3);
            AnimationPlayer player = animation.AnimationPlayers.Single();

            person.Run("click transport/toggleNext");
            Assert.Equal(4f, player.CurrentTime);
            person.Run("click transport/togglePlay");
            program.Frames(2);
            Assert.True(player.CurrentTime > 4f);
            person.Run("click transport/togglePause");
            Assert.True(player.IsPaused);
            // Previous from the paused time, past 4 s, goes back to the key at 4.
            person.Run("click transport/togglePrevious");
            Assert.Equal(4f, player.CurrentTime);
            // Stop rewinds to 0.
            person.Run("click transport/toggleStop");
            Assert.Equal(0f, player.CurrentTime);
        }

        [Fact]
        public void AShortcutBoundToAnItemFiresItsCommandLineByKeyButNotWhileTypingNorOnceBoundElsewhere()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataAnimation animation = Animation(program, person);
            AnimationPlayer player = animation.AnimationPlayers.Single();
            // The layout binds the animation's trigger to the first free key itself
            person.Run("key 1");
            program.Frames(2);
            Assert.False(player.IsPaused);

            person.Run("click buttonControlPanelWindow");
            program.Frames(3);
            ControlPanelItem macro = Add(program, person, "buttonAddTriggerMacro");
            (macro.Item as DataControlPanelTriggerMacro).AddCommand(new DataParameterString("Stop", "command", "animation: 0 stop"));
            // Shortcut options read as the key name followed by a dash, and the item stores only
            // the key name.
            Set(person, Settings(program, person, macro), "Shortcut/dropdown", "NumPad3 - ");
            Assert.Equal("NumPad3", macro.Item.GetShortcut());
            // NumPad3 runs the macro's stop command.
            person.Run("key numpad3");
            program.Frames(2);
            Assert.True(player.IsPaused);

            player.Play();
            // Rebinding frees NumPad3, so it no longer stops the restarted player, while NumPad4
            // does.
            Set(person, Settings(program, person, macro), "Shortcut/dropdown", "NumPad4 - ");
            person.Run("key numpad3");
            program.Frames(2);
            Assert.False(player.IsPaused);
            person.Run("key numpad4");
            program.Frames(2);
            Assert.True(player.IsPaused);

            // Not while an input field has the focus: the name typed keeps it
            player.Play();
            Set(person, Settings(program, person, macro), "Name/inputField", "Stop");
            // Pressed while the name field is still focused, the key leaves the player running.
            person.Run("key numpad4");
            program.Frames(2);
            Assert.False(player.IsPaused);
        }
    }
}
