/*
 * Drives the editor through a started Program and a scripted Person to check that animations can
 * be added, removed, edited, keyed, played by command line and saved. Most tests build the
 * Animated fixture: it sets the licence flag, adds a plane and one animation through the animation
 * window, and exposes the plane's size. KeySize then gives that size key frames at 0 s (3.2) and 5
 * s (8). Each step that creates UI is followed by Frames, so the next click can look the new
 * objects up by path. ManagerCommands.Undo is checked after most edits, so each user action must
 * reach the command history as one step.
 */
using System.Linq;
using TalteTix;
using TalteTix.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace TalteTix.Tests
{
    public class AnimationTests
    {
        // A plane added from the menu, the animation window open on it and, with the licence flag set by the test, one
        // animation added by its header's add button, the animation's settings and key frames shown.
        sealed class Animated
        {
            public Program Program;
            public Person Person = new Person(System.Console.Out);
            public DataObject Plane;
            public DataAnimation Animation;

            public Animated(Program program)
            {
                Program = program;
                // The flag must be set before the add button is pressed. Without it the add is
                // cancelled, as the licence test below shows, and Single below would find no
                // animation.
                program.Get<ManagerApplication>().DataApplication.AnimationEnable = true;
                Person.Run("click buttonAddObjectMeshCameraFacingPlane");
                // The frames let the new plane become the selected object before
                // GetDataObjectSelected reads it and the window opens on it.
                program.Frames(5);
                Plane = program.Get<ManagerObjects>().GetDataObjectSelected();
                Person.Run("click buttonAnimationWindow");
                program.Frames(5);
                Person.Run("click contentMainHeader/ParameterEditorHeader(Clone)/buttonAdd");
                program.Frames(2);
                // Single also checks that the add made exactly one animation.
                Animation = program.Get<ManagerAnimations>().Animations.Single();
                Person.Run("click contentEditor/ParameterEditorHeader(Clone)/showContent/toggleShowContent");
                // Opens every section inside the animation's editor so that the per-property key
                // frame editors are active. FindObjectsOfType, which Click relies on, returns only
                // active objects.
                foreach (ParameterEditorHeader header in Object.FindObjectsOfType<ParameterEditorHeader>().Where(h => h.transform.parent.name == "parametersEditorBuilder"))
                    UserPointer.Click(header.transform.Find("showContent/toggleShowContent").gameObject);
                program.Frames(2);
            }

            /// <summary>
            /// Single fails unless the animation drives exactly one player, which the first test
            /// shows is the one on the plane.
            /// </summary>
            public AnimationPlayer Player => Animation.AnimationPlayers.Single();
            /// <summary>
            /// The plane's live size value, which the player overwrites from the key frames
            /// whenever the time changes.
            /// </summary>
            public float Size => (Plane.GetProperty("size") as DataParameterFloat).Value;

            /// <summary>
            /// Finds the single key frame editor row whose label reads propertyLabel and clicks its
            /// child button by name. Single throws when no row or several rows match.
            /// </summary>
            public void Click(string propertyLabel, string button) =>
                UserPointer.Click(Object.FindObjectsOfType<AnimatedPropertyKeyFrameEditor>().Single(e => e.transform.Find("textLabel").GetComponent<TMP_Text>().text == propertyLabel).transform.Find(button).gameObject);

            // Key frames of the size at 0 (its value now) and at 5 s (8), set through the size's key frame editor
            public void KeySize()
            {
                // The first key takes the time cursor, still at 0, and the plane's current size,
                // 3.2 in the later assertions.
                Click("Size", "buttonAddKeyFrame");
                // The cursor moves to 5 s before the value changes, so the 8 goes only to the
                // second key.
                Person.Run("type sliderTime/inputField 5");
                (Plane.GetProperty("size") as DataParameterFloat).Value = 8f;
                Click("Size", "buttonAddKeyFrame");
                Program.Frames(2);
            }
        }

        [Fact]
        public void TheWindowAddsAnAnimationThatPlaysOnTheSelectedObjectAndRemovesIt()
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            // The plane lists the animation by id and carries the very AnimationPlayer the
            // animation reports.
            Assert.Equal(new[] { animated.Animation.Id }, animated.Plane.AnimationIds);
            Assert.Same(animated.Player, animated.Plane.GameObject.GetComponent<AnimationPlayer>());
            // The default name joins the object's name with a numbered animation label.
            Assert.Equal("Mesh 1 - Facing plane Animation 1", animated.Animation.GetName());

            // Removal must undo every link: the manager's list, the plane's ids and the player
            // component.
            animated.Person.Run("click contentEditor/ParameterEditorHeader(Clone)/buttonRemove");
            program.Frames(2);
            Assert.Empty(program.Get<ManagerAnimations>().Animations);
            Assert.Empty(animated.Plane.AnimationIds);
            Assert.Null(animated.Plane.GameObject.GetComponent<AnimationPlayer>());

            // One undo brings back the same Id and puts a player back on the plane.
            program.Get<ManagerCommands>().Undo();
            program.Frames(2);
            Assert.Equal(animated.Animation.Id, program.Get<ManagerAnimations>().Animations.Single().Id);
            Assert.NotNull(animated.Plane.GameObject.GetComponent<AnimationPlayer>());
        }

        [Fact]
        public void WithoutTheLicenceFlagNoAnimationIsAddedNorKeptInTheHistory()
        {
            using Program program = new Program().Start();
            Person person = new Person(System.Console.Out);
            person.Run("click buttonAddObjectMeshCameraFacingPlane");
            program.Frames(5);
            person.Run("click buttonAnimationWindow");
            program.Frames(5);
            // The history length is taken after the window is open, so the comparison measures
            // only the cancelled add.
            int history = program.Get<ManagerCommands>().CommandHistory.Count;
            person.Run("click contentMainHeader/ParameterEditorHeader(Clone)/buttonAdd");
            program.Frames(2);

            Assert.Empty(program.Get<ManagerAnimations>().Animations);
            Assert.Equal(history, program.Get<ManagerCommands>().CommandHistory.Count);
            // The cancellation is reported through the status line.
            Assert.Equal("Command cancelled", program.Status);
        }

        [Fact]
        public void SettingsEditedInTheWindowAreResetAndTheResetsAreUndone()
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            animated.KeySize();
            // Duration 20 and Loop differ from the defaults 10 and Once, which the resets below
            // are expected to restore.
            animated.Person.Run("type Duration/inputField 20");
            animated.Person.Run("type \"Play mode/dropdown\" Loop");
            Assert.Equal(20f, animated.Animation.GetDuration());
            Assert.Equal(DataAnimation.PlayModes.Loop, animated.Animation.GetPlayMode());

            // Only headers whose parent is parametersEditorBuilder are sections inside the editor.
            // The one labelled Animation settings has its own reset button.
            ParameterEditorHeader[] headers = Object.FindObjectsOfType<ParameterEditorHeader>().Where(h => h.transform.parent.name == "parametersEditorBuilder").ToArray();
            UserPointer.Click(headers.Single(h => h.transform.Find("label").GetComponent<TMP_Text>().text == "Animation settings").transform.Find("buttonReset").gameObject);
            Assert.Equal(10f, animated.Animation.GetDuration());
            Assert.Equal(DataAnimation.PlayModes.Once, animated.Animation.GetPlayMode());
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(20f, animated.Animation.GetDuration());
            Assert.Equal(DataAnimation.PlayModes.Loop, animated.Animation.GetPlayMode());

            // The main header's reset clears the key frames as well as the settings. A single undo
            // must restore both the two size keys and the duration of 20.
            animated.Person.Run("click contentEditor/ParameterEditorHeader(Clone)/buttonReset");
            Assert.Empty(animated.Animation.AnimatedProperties);
            Assert.Equal(10f, animated.Animation.GetDuration());
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(2, animated.Animation.GetAnimatedProperty("size").KeyFrames.Count);
            Assert.Equal(20f, animated.Animation.GetDuration());
        }

        [Fact]
        public void KeyFramesAddedAtTheCursorAreSteppedThroughStoredAndDeleted()
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            animated.KeySize();
            DataAnimation.AnimatedProperty size = animated.Animation.GetAnimatedProperty("size");
            // Keys come back in time order with the values KeySize gave them.
            Assert.Equal(new[] { 0f, 5f }, size.KeyFrames.Select(k => k.GetTime()));
            Assert.Equal(new[] { 3.2f, 8f }, size.KeyFrames.Select(k => (k.Value as DataParameterFloat).Value));

            animated.Person.Run("type sliderTime/inputField 2.5");
            program.Frames(1);
            // 2.5 s is halfway between the keys, so the size is (3.2 + 8) / 2 = 5.6, compared to 3
            // decimals.
            Assert.Equal(5.6f, animated.Size, 3);
            // From 2.5 s, previous jumps to the key at 0 and next to the key at 5, and each jump
            // sets the size to that key's value.
            animated.Click("Size", "buttonPreviousKeyFrame");
            program.Frames(1);
            Assert.Equal(3.2f, animated.Size, 3);
            animated.Click("Size", "buttonNextKeyFrame");
            program.Frames(1);
            Assert.Equal(8f, animated.Size, 3);

            (animated.Plane.GetProperty("size") as DataParameterFloat).Value = 9f;
            // Store overwrites the key under the cursor, now at 5 s, with the plane's current 9.
            animated.Click("Size", "buttonStoreKeyFrame");
            Assert.Equal(9f, (size.GetKeyFrame(5f).Value as DataParameterFloat).Value);
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(8f, (size.GetKeyFrame(5f).Value as DataParameterFloat).Value);

            // Delete acts on the key at the cursor, still 5 s, which leaves only the key at 0.
            animated.Click("Size", "buttonDeleteKeyFrame");
            Assert.Equal(new[] { 0f }, size.KeyFrames.Select(k => k.GetTime()));
            program.Get<ManagerCommands>().Undo();
            // The sort means the test makes no assumption about where the undone key is put back
            // in the list.
            Assert.Equal(new[] { 0f, 5f }, size.KeyFrames.Select(k => k.GetTime()).OrderBy(t => t));
        }

        [Fact]
        public void TheKeyFrameMenuCopiesPastesAndSetsAKeyThatADragMovesInTime()
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            animated.KeySize();
            DataAnimation.AnimatedProperty size = animated.Animation.GetAnimatedProperty("size");
            // Sorted by horizontal position, sprites[0] is the key at 0 s and sprites[1] the key
            // at 5 s.
            KeyFrameSprite[] sprites = Object.FindObjectsOfType<KeyFrameSprite>().OrderBy(s => s.GetComponent<RectTransform>().anchoredPosition.x).ToArray();
            // Hovering a sprite and pressing the right button opens a contextual menu as a child
            // of that sprite.
            Transform Menu(KeyFrameSprite sprite)
            {
                UserPointer.Hover(sprite.gameObject);
                animated.Person.Run("key rightButton");
                program.Frames(2);
                return sprite.GetComponentInChildren<KeyFrameContextualMenu>().transform;
            }

            // Copying the key at 5 s and pasting onto the key at 0 s gives the first key the value
            // 8.
            UserPointer.Click(Menu(sprites[1]).Find("buttonCopyKeyframe").gameObject);
            Transform menu = Menu(sprites[0]);
            UserPointer.Click(menu.Find("buttonPasteKeyframe").gameObject);
            Assert.Equal(8f, (size.GetKeyFrame(0f).Value as DataParameterFloat).Value);

            // The menu's settings editor edits the key at 0 s. The paths are quoted because
            // setting names contain spaces.
            animated.Person.Run("type \"" + Person.PathOf(menu) + "/Content/ParameterEditorHeader(Clone)/parametersEditorBuilder/ListContent/Acceleration out/dropdown\" Ease");
            animated.Person.Run("type \"" + Person.PathOf(menu) + "/Content/ParameterEditorHeader(Clone)/parametersEditorBuilder/ListContent/Size/inputField\" 2");
            Assert.Equal(DataKeyFrame.AccelerationModes.Ease, size.GetKeyFrame(0f).GetAccelerationOut());
            Assert.Equal(new[] { 2f, 8f }, size.KeyFrames.Select(k => (k.Value as DataParameterFloat).Value));
            // Two undos, one per typed edit, return the acceleration to Linear.
            program.Get<ManagerCommands>().Undo();
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(DataKeyFrame.AccelerationModes.Linear, size.GetKeyFrame(0f).GetAccelerationOut());

            // 30 of the time line's 100 units, of a 10 s animation
            UserPointer.Drag(sprites[0].gameObject, Vector2.zero, new Vector2(30, 0));
            // 30 / 100 × 10 s = 3 s, so the key at 0 s lands at 3 s, still ahead of the key at 5
            // s.
            Assert.Equal(new[] { 3f, 5f }, size.KeyFrames.Select(k => k.GetTime()));
            program.Get<ManagerCommands>().Undo();
            Assert.Equal(new[] { 0f, 5f }, size.KeyFrames.Select(k => k.GetTime()));
        }

        [Fact]
        public void TheAnimationCommandLinesSeekStepPlayPauseAndStop()
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            animated.KeySize();
            ManagerCommands commands = program.Get<ManagerCommands>();

            // "0" addresses the first animation. The seek time is written with a decimal comma and
            // lands at 2.5 s, where the size is 5.6.
            commands.ProcessCommandLine("animation: 0 seek 2,5");
            program.Frames(1);
            Assert.Equal(5.6f, animated.Size, 3);
            commands.ProcessCommandLine("animation: 0 next");
            Assert.Equal(5f, animated.Player.CurrentTime);
            commands.ProcessCommandLine("animation: 0 previous");
            Assert.Equal(0f, animated.Player.CurrentTime);
            // Previous at the first key stays at 0 instead of wrapping round.
            commands.ProcessCommandLine("animation: 0 previous");
            Assert.Equal(0f, animated.Player.CurrentTime);
            // A seek past the 10 s duration leaves the time at 0, where it already was.
            commands.ProcessCommandLine("animation: 0 seek 11");
            Assert.Equal(0f, animated.Player.CurrentTime);

            commands.ProcessCommandLine("animation: 0 play");
            // After more than 1 s of playing, the size lies between the first and the last key
            // values.
            program.RunUntil(() => animated.Player.CurrentTime > 1f);
            Assert.InRange(animated.Size, 3.2f, 8f);
            commands.ProcessCommandLine("animation: 0 pause");
            float paused = animated.Player.CurrentTime;
            // Five frames pass while paused, yet the time must not move.
            program.Frames(5);
            Assert.Equal(paused, animated.Player.CurrentTime);
            // playfrombeginning restarts at 0 and keeps playing, so one frame later the time is
            // still under 0.1 s.
            commands.ProcessCommandLine("animation: 0 playfrombeginning");
            program.Frames(1);
            Assert.False(animated.Player.IsPaused);
            Assert.InRange(animated.Player.CurrentTime, 0f, 0.1f);
            // Stop both pauses and rewinds, and the size returns to the first key's 3.2.
            commands.ProcessCommandLine("animation: 0 stop");
            program.Frames(1);
            Assert.True(animated.Player.IsPaused);
            Assert.Equal(0f, animated.Player.CurrentTime);
            Assert.Equal(3.2f, animated.Size, 3);
        }

        /// <summary>
        /// Each line fails at a different field: the animation number, the action word, then the
        /// seek time.
        /// </summary>
        [Theory]
        [InlineData("animation: x play", "ANIMATION - Failed to parse animation number")]
        [InlineData("animation: 0 jump", "ANIMATION - failed to parse animation action")]
        [InlineData("animation: 0 seek soon", "ANIMATION - failed to parse seek time")]
        public void AWrongAnimationCommandLineIsReportedAndChangesNothing(string line, string error)
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            animated.KeySize();
            program.Get<ManagerCommands>().ProcessCommandLine(line);
            program.Frames(2);
            Assert.Equal(error, program.Status);
            // Nothing has moved: the player is still paused at 5 s, where KeySize left the cursor.
            Assert.True(animated.Player.IsPaused);
            Assert.Equal(5f, animated.Player.CurrentTime);
        }

        [Fact]
        public void PlayModesStopLoopAndAStopKeyPausesThePlayback()
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            // A 1 s animation with keys at 0 and 0.5 s keeps each play run short.
            animated.Person.Run("type Duration/inputField 1");
            animated.Click("Size", "buttonAddKeyFrame");
            animated.Person.Run("type sliderTime/inputField 0.5");
            (animated.Plane.GetProperty("size") as DataParameterFloat).Value = 8f;
            animated.Click("Size", "buttonAddKeyFrame");
            AnimationPlayer player = animated.Player;

            // Once: the end pauses it, play starts again from the beginning
            player.Seek(0f);
            player.Play();
            program.RunUntil(() => player.IsPaused);
            // By the time the pause is seen, the time has already passed the 1 s end.
            Assert.True(player.CurrentTime > 1f);
            // Playing again after the end restarts from the beginning, so one frame later the time
            // is near 0.
            player.Play();
            program.Frames(1);
            Assert.InRange(player.CurrentTime, 0f, 0.1f);

            // Loop: the end goes back to the beginning and it plays on
            animated.Person.Run("type \"Play mode/dropdown\" Loop");
            // Waiting for a late time and then an early one proves the time wrapped from the end
            // back to the start.
            program.RunUntil(() => player.CurrentTime > 0.9f);
            program.RunUntil(() => player.CurrentTime < 0.1f);
            // After the wrap the player is still playing instead of pausing.
            Assert.False(player.IsPaused);

            // A key whose action is Stop pauses the playback on reaching it
            player.Stop();
            // Sets the Action setting of the key at 0.5 s to Stop. The value is given as the
            // enum's index, with an empty option list.
            animated.Animation.GetAnimatedProperty("size").GetKeyFrame(0.5f).SetSetting(new DataParameterList("Action", "action", new System.Collections.Generic.List<string>(), (int)DataKeyFrame.Actions.Stop));
            player.Play();
            program.RunUntil(() => player.IsPaused);
            // Playback pauses at or just before 0.5 s, never past it.
            Assert.InRange(player.CurrentTime, 0.4f, 0.5f);
        }

        [Fact]
        public void TheWindowsTransportStepsPlaysAndPausesAndSpaceOverTheWindowPlays()
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            animated.KeySize();
            // The window's own transport steps from the cursor at 5 s back to the key at 0, then
            // forward to 5.
            animated.Person.Run("click AnimationController(Clone)/buttonPreviousKeyFrame");
            Assert.Equal(0f, animated.Player.CurrentTime);
            animated.Person.Run("click AnimationController(Clone)/buttonNextKeyFrame");
            Assert.Equal(5f, animated.Player.CurrentTime);
            animated.Person.Run("click playPause/togglePlayAnimation");
            program.Frames(3);
            // Three frames of playing move the time past the key at 5 s.
            Assert.True(animated.Player.CurrentTime > 5f);
            animated.Person.Run("click playPause/togglePauseAnimation");
            Assert.True(animated.Player.IsPaused);

            // Space plays only while the pointer is over the window's content, hence the hover
            // first.
            UserPointer.Hover(Person.Find("AnimationWindow(Clone)/contentNormal"));
            program.Frames(1);
            animated.Person.Run("key space");
            program.Frames(3);
            Assert.False(animated.Player.IsPaused);
        }

        [Fact]
        public void AnAnimationSavedWithItsProjectReadsBackWithItsKeyFramesAndStartsByItself()
        {
            using Program program = new Program().Start();
            Animated animated = new Animated(program);
            animated.KeySize();
            animated.Person.Run("type \"Auto start/toggleValue\" true");
            Assert.True(animated.Animation.GetAutoStart());

            // The project is saved into a fresh directory under program.Home.
            string directory = System.IO.Path.Combine(program.Home, "Auto");
            bool saved = false;
            // Saving completes later through its callback, so the test runs frames until the
            // callback has set the flag.
            program.Get<ManagerProject>().SaveProjectAs(directory, () => saved = true);
            program.RunUntil(() => saved);
            program.Get<ManagerProject>().LoadProject(directory);
            // Loading is done once the project reports Initialized and its one animation reports
            // Loaded.
            program.RunUntil(() => program.Get<ManagerProject>().Initialized && program.Get<ManagerAnimations>().Animations.Count == 1 && program.Get<ManagerAnimations>().Animations[0].Loaded);
            Assert.Equal(new[] { 0f, 5f }, program.Get<ManagerAnimations>().Animations[0].GetAnimatedProperty("size").KeyFrames.Select(k => k.GetTime()));
            AnimationPlayer player = program.Get<ManagerAnimations>().Animations[0].AnimationPlayers.Single();
            // No play call is made, yet the player is running and its time grows over three
            // frames, so Auto start took effect.
            float time = player.CurrentTime;
            program.Frames(3);
            Assert.False(player.IsPaused);
            Assert.True(player.CurrentTime > time);
        }
    }
}
