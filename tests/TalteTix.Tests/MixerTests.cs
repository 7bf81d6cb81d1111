/*
 * Tests drive a running program through its UI and its command layer to check mixers: adding,
 * renaming, removing and undoing them, their overlays, preview and program sources set by command
 * lines, cut and fade transitions, outputs and output windows. Each test starts a fresh Program
 * inside a using statement, so it is disposed when the test ends. UI input goes either through
 * Person.Run script lines or through the Click, Type and Header helpers at the end of the class,
 * which find a parameter editor header by its label. program.Frames(n) advances n frames before
 * assertions that depend on work done during frames, and ManagerCommands.Undo is used to check
 * that removals are restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Klak.Ndi;
using TalteTix;
using TalteTix.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace TalteTix.Tests
{
    /// <summary>
    /// Every test here builds its own Program, so no state is shared between tests.
    /// </summary>
    public class MixerTests
    {
        /// <summary>
        /// Follows one mixer from the Mixers window through rename, removal, undo and re-adding,
        /// checking its camera, overlay, texture source and output window button along the way.
        /// </summary>
        [Fact]
        public void TheMixersWindowAddsRenamesAndRemovesAMixer()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerMixers mixers = program.Get<ManagerMixers>();
            person.Run("click buttonMixersWindow");
            person.Run("click buttonAddMixer");
            // Two frames pass before the new mixer's camera, texture source and output window
            // button are inspected.
            program.Frames(2);

            DataMixer mixer = mixers.Mixers.Single();
            VideoUtilities.VideoStandards.VideoStandard standard = program.Get<ManagerApplication>().DataApplication.GetVideoStandard();
            // Comparing tuples makes one assertion that reports both width and height when either
            // differs from the application's video standard.
            Assert.Equal((standard.Width, standard.Height), (mixer.Camera.targetTexture.width, mixer.Camera.targetTexture.height));
            Assert.True(mixer.Overlays.Single().GetWatermark());
            Assert.NotNull(program.Get<ManagerTextures>().GetDataTextureSource(mixer.Id));
            // The output window button for the first mixer is labelled "1".
            Assert.Equal("1", Person.Find("contentOutputWindowButtons/ButtonOutputWindow(Clone)").GetComponentInChildren<TMP_Text>().text);

            // The mixer's header is expanded first so that the name editor under it exists for
            // Type to find.
            Click(program, "Mixer 1", "showContent/toggleShowContent");
            Type("Mixer 1", "parametersEditorBuilder/ListContent/Name/inputField", "Studio");
            Assert.Equal("Studio", mixer.GetName());
            // Header finds headers by label text, so this shows the rename reached the UI label as
            // well as the data.
            Assert.NotNull(Header("Studio"));

            Click(program, "Studio", "buttonRemove");
            Assert.Empty(mixers.Mixers);
            Assert.Null(program.Get<ManagerTextures>().GetDataTextureSource(mixer.Id));
            // Unity's overloaded == reports a destroyed object as null while the C# reference is
            // still set, so this comparison is used instead of Assert.Null.
            Assert.True(mixer.Camera == null);
            program.Get<ManagerCommands>().Undo();
            // Undo brings the removed mixer back as the only one in the list and registers its
            // texture source again.
            Assert.Equal(mixer, mixers.Mixers.Single());
            Assert.NotNull(program.Get<ManagerTextures>().GetDataTextureSource(mixer.Id));

            // A mixer added after another is removed takes the free name and layer, not those of the one left
            person.Run("click buttonAddMixer");
            program.Frames(1);
            Click(program, "Studio", "buttonRemove");
            person.Run("click buttonAddMixer");
            // Trace: Studio holds layer 1, so the mixer added next becomes Mixer 2 on layer 2;
            // removing Studio frees name and layer 1, and the following one is appended after
            // Mixer 2 as Mixer 1 on layer 1.
            Assert.Equal(new[] { ("Mixer 2", 2), ("Mixer 1", 1) }, mixers.Mixers.Select(m => (m.GetName(), m.LayerMask)));
        }

        /// <summary>
        /// Fills the project up to MixersLimit through AddCommand, then checks that one more mixer
        /// is refused.
        /// </summary>
        [Fact]
        public void MixersStopAtTheLimit()
        {
            using Program program = new Program().Start();
            int limit = program.Get<ManagerApplication>().DataApplication.MixersLimit;
            for (int i = 0; i < limit; i++)
                program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddMixer());

            // Cancelled is read straight after construction, without AddCommand, and the mixer
            // count stays at the limit.
            Assert.True(new ManagerCommands.AddMixer().Cancelled);
            Assert.Equal(limit, program.Get<ManagerMixers>().Mixers.Count);
        }

        /// <summary>
        /// Adds two overlays to a mixer, sets one's source and opacity, reorders them, removes one
        /// and undoes the removal.
        /// </summary>
        [Fact]
        public void OverlaysAreAddedSetMovedAndRemovedInTheMixersWindow()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // A media player is added first so that it is listed in the texture selector as a
            // source for the overlay.
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddMediaPlayer());
            person.Run("click buttonMixersWindow");
            person.Run("click buttonAddMixer");
            DataMixer mixer = program.Get<ManagerMixers>().Mixers.Single();
            Click(program, "Mixer 1", "showContent/toggleShowContent");
            Click(program, "Overlays", "buttonAdd");
            Click(program, "Overlays", "buttonAdd");
            Click(program, "Overlays", "showContent/toggleShowContent");
            Click(program, "Overlay 2", "showContent/toggleShowContent");

            // the watermark of the demo mode stays last and out of the window's list
            Assert.Equal(new[] { "Overlay 2", "Overlay 3", "Watermark" }, mixer.Overlays.Select(o => o.GetName()));
            Assert.Null(Header("Watermark"));
            // The Source editor's map button opens the TextureSelector, in which the next line
            // picks the media player's toggle.
            Click(program, "Overlay 2", "parametersEditorBuilder/ListContent/Source/buttonMap");
            person.Run("click \"TextureSelector(Clone)/toggleGroupItems/Media Player 1\"");
            Type("Overlay 2", "parametersEditorBuilder/ListContent/Opacity/sliderWithInputField/inputField", "0.5");
            // Sixty frames pass before the overlay's source and opacity are read.
            program.Frames(60);
            DataMixer.Overlay overlay = mixer.Overlays[0];
            // The overlay stores the Id of the texture source that ManagerTextures registered for
            // the media player.
            Assert.Equal(program.Get<ManagerTextures>().GetDataTextureSource(program.Get<ManagerMediaPlayers>().MediaPlayers[0].Id).Id, overlay.GetSourceId());
            Assert.Equal(0.5f, overlay.GetOpacity());

            // Moving Overlay 3 up puts it before Overlay 2, and the watermark stays last.
            Click(program, "Overlay 3", "buttonMoveUp");
            Assert.Equal(new[] { "Overlay 3", "Overlay 2", "Watermark" }, mixer.Overlays.Select(o => o.GetName()));
            Click(program, "Overlay 2", "buttonRemove");
            Assert.Equal(new[] { "Overlay 3", "Watermark" }, mixer.Overlays.Select(o => o.GetName()));
            program.Get<ManagerCommands>().Undo();
            // After undoing the removal, the overlay is found again by its Id.
            Assert.Equal(overlay, mixer.GetOverlay(overlay.Id));
        }

        /// <summary>
        /// Checks that setpreview targets one mixer by its index, or every mixer without one, and
        /// that a trigger it names fires only when the transition is done.
        /// </summary>
        [Fact]
        public void SetpreviewSetsThePreviewOfTheMixerItNamesAndHoldsItsTriggerForTheTransition()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddMediaPlayer());
            DataMediaPlayer player = program.Get<ManagerMediaPlayers>().MediaPlayers[0];
            // Clip writes the file the clip command is given.
            commands.AddCommand(new ManagerCommands.AddMediaPlayerClip(player.Id, Clip(program)));
            commands.AddCommand(new ManagerCommands.AddMixer());
            commands.AddCommand(new ManagerCommands.AddMixer());
            List<DataMixer> mixers = program.Get<ManagerMixers>().Mixers;

            // trigger 0: the control panel's "play" trigger of the media player, added with it
            commands.ProcessCommandLine("setpreview: 1 mediaplayer 0 trigger 0");
            Assert.Equal(Guid.Empty, mixers[0].GetPreviewSourceId());
            Assert.Equal(player.Id, mixers[1].GetPreviewSourceId());
            program.Frames(2);
            // Two frames after setpreview the player is still not playing: setting the preview
            // alone does not fire the trigger.
            Assert.False(program.Get<ManagerMediaPlayers>().GetMediaPlayer(player.Id).IsPlaying);

            commands.ProcessCommandLine("dotransition: 1 cut");
            program.Frames(3);
            // The cut on mixer 1 fires the held trigger, so three frames later the player plays
            // and is that mixer's program source.
            Assert.True(program.Get<ManagerMediaPlayers>().GetMediaPlayer(player.Id).IsPlaying);
            Assert.Equal(player.Id, mixers[1].GetProgramSourceId());
            commands.ProcessCommandLine("setpreview: 1 mixer 0");
            // A mixer can be another mixer's source: mixer 1's preview becomes the Id of mixer 0.
            Assert.Equal(mixers[0].Id, mixers[1].GetPreviewSourceId());
            // Without a mixer number, every mixer's preview
            commands.ProcessCommandLine("setpreview: mediaplayer 0");
            Assert.Equal(new[] { player.Id, player.Id }, mixers.Select(m => m.GetPreviewSourceId()));
        }

        /// <summary>
        /// Compares a cut, which switches the program source within a frame, with a half-second
        /// fade, which switches it only when the fade ends.
        /// </summary>
        [Fact]
        public void DotransitionCutsAtOnceAndFadesOverItsDuration()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddMediaPlayer());
            commands.AddCommand(new ManagerCommands.AddMediaPlayer());
            commands.AddCommand(new ManagerCommands.AddMixer());
            DataMixer mixer = program.Get<ManagerMixers>().Mixers[0];
            List<DataMediaPlayer> players = program.Get<ManagerMediaPlayers>().MediaPlayers;

            commands.ProcessCommandLine("setpreview: 0 mediaplayer 0");
            commands.ProcessCommandLine("dotransition: 0 cut");
            program.Frames(1);
            // One frame after the cut, the previewed player is already the program source.
            Assert.Equal(players[0].Id, mixer.GetProgramSourceId());

            commands.ProcessCommandLine("setpreview: 0 mediaplayer 1");
            commands.ProcessCommandLine("dotransition: 0 fade 0.5");
            program.Frames(20);
            Assert.Equal(players[0].Id, mixer.GetProgramSourceId());
            program.Frames(15);
            // At 20 frames into the fade the program is still the first player and at 35 frames it
            // is the second, so the half second falls between those two frame counts.
            Assert.Equal(players[1].Id, mixer.GetProgramSourceId());
        }

        /// <summary>
        /// Fades a mixer from one virtual camera to another and checks that its camera travels
        /// between the two positions.
        /// </summary>
        [Fact]
        public void AFadeBetweenTwoVirtualCamerasMovesTheMixerCamera()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerCommands commands = program.Get<ManagerCommands>();
            person.Run("click buttonAddObjectVirtualCamera");
            person.Run("click buttonAddObjectVirtualCamera");
            // Five frames let both virtual cameras be created before their list is read.
            program.Frames(5);
            List<DataObjectVirtualCamera> cameras = program.Get<ManagerObjectsVirtualCameras>().VirtualCameras;
            commands.AddCommand(new ManagerCommands.SetObjectProperty(cameras[0].Id, new DataParameterVector3("position", new Vector3(0, 1, 0))));
            commands.AddCommand(new ManagerCommands.SetObjectProperty(cameras[1].Id, new DataParameterVector3("position", new Vector3(10, 1, 0))));
            commands.AddCommand(new ManagerCommands.AddMixer());
            DataMixer mixer = program.Get<ManagerMixers>().Mixers[0];
            program.Frames(1);
            // The new mixer's camera starts at the position given to the first virtual camera.
            Assert.Equal(new Vector3(0, 1, 0), mixer.Camera.transform.position);

            commands.ProcessCommandLine("setpreview: 0 virtualcamera 1");
            commands.ProcessCommandLine("dotransition: 0 fade 1");
            program.Frames(30);
            // Thirty frames into the one-second fade, x lies strictly between 0 and 10; the range
            // 1 to 9 leaves a margin at each end so no exact easing curve is assumed.
            Assert.InRange(mixer.Camera.transform.position.x, 1f, 9f);
            program.Frames(40);
            Assert.Equal(cameras[1].Id, mixer.GetProgramSourceId());
            // After 70 frames in all the fade is over: the second camera is the program source and
            // the mixer camera sits exactly at its position.
            Assert.Equal(new Vector3(10, 1, 0), mixer.Camera.transform.position);
        }

        /// <summary>
        /// Sends one malformed line for each parser error and checks the exact status message, then
        /// that the mixer was left without sources or transition.
        /// </summary>
        [Fact]
        public void MalformedCommandLinesAreReportedAndChangeNothing()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddMediaPlayer());
            commands.AddCommand(new ManagerCommands.AddMixer());
            DataMixer mixer = program.Get<ManagerMixers>().Mixers[0];

            // Messages are compared verbatim, prefix and case included, so changing a message's
            // text breaks this test.
            foreach ((string line, string error) in new[] {
                ("setpreview: 0 camera 0", "PREVIEW - Failed to parse source type"),
                ("setpreview: 0 mediaplayer first", "PREVIEW - Failed to parse source number"),
                ("setpreview: 0 mediaplayer 0 trigger", "dotransition - failed to parse trigger index"),
                ("dotransition: 0 fade soon", "dotransition - failed to parse duration"),
                ("mediaplayer: first play", "MEDIAPLAYER - Failed to parse media player index"),
                ("mediaplayer: 0 rewind", "MEDIAPLAYER - failed to parse media player action"),
                ("mediaplayer: 0 seek later", "MEDIAPLAYER - failed to parse time") })
            {
                commands.ProcessCommandLine(line);
                // One frame passes after each line before program.Status is read.
                program.Frames(1);
                Assert.Equal(error, program.Status);
            }
            Assert.Equal((Guid.Empty, Guid.Empty), (mixer.GetPreviewSourceId(), mixer.GetProgramSourceId()));
            // After every bad line, the mixer has no preview, no program source and no transition
            // pending.
            Assert.False(mixer.DoTransition);
        }

        /// <summary>
        /// Adds a display, an NDI and a DeckLink output through the Outputs pop-up and checks what
        /// each one shows or reports.
        /// </summary>
        [Fact]
        public void ThePopUpAddsDisplayNdiAndDeckLinkOutputsToAMixer()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataApplication dataApplication = program.Get<ManagerApplication>().DataApplication;
            // Both flags are set so that the NDI and DeckLink buttons can add outputs; without
            // them the NDI and AvPro DeckLink outputs are cancelled, as the next test shows.
            dataApplication.NdiEnable = true;
            dataApplication.DeckLinkEnable = true;
            person.Run("click buttonMixersWindow");
            person.Run("click buttonAddMixer");
            DataMixer mixer = program.Get<ManagerMixers>().Mixers.Single();
            // The mixer's texture is what the display canvas and the NDI sender are expected to
            // show.
            Texture texture = program.Get<ManagerTextures>().GetDataTextureSource(mixer.Id).Texture;
            Click(program, "Mixer 1", "showContent/toggleShowContent");
            Click(program, "Outputs", "showContent/toggleShowContent");
            foreach (string button in new[] { "buttonAddOutputDisplay", "buttonAddOutputNDI", "buttonAddOutputDeckLink" })
            {
                // Each pass opens the pop-up through the Outputs header's add button and then
                // picks one output type.
                Click(program, "Outputs", "buttonAdd");
                person.Run("click " + button);
                program.Frames(1);
            }

            // The outputs are listed in the order they were added.
            Assert.Equal(new[] { typeof(DataOutputDisplay), typeof(DataOutputNDI), typeof(DataOutputAvProDeckLink) }, program.Get<ManagerOutputs>().GetMixerOutputs(mixer.Id).Select(o => o.GetType()));
            // the display's own canvas, made by ManagerUI, comes first
            Assert.Equal(texture, program.System.GetComponentsInChildren<DisplayCanvas>().Last().GetComponentInChildren<RawImage>().texture);
            NdiSender sender = program.System.GetComponentInChildren<NdiSender>();
            // The sender is enabled, is named "TALTETIX - " plus the mixer's name, and sends the
            // mixer's texture.
            Assert.Equal((true, "TALTETIX - Mixer 1", texture), (sender.enabled, sender.ndiName, sender.sourceTexture));
            Type("Mixer 1", "parametersEditorBuilder/ListContent/Name/inputField", "Studio");
            // Renaming the mixer renames its NDI sender as well.
            Assert.Equal("TALTETIX - Studio", sender.ndiName);
            Click(program, "Output 3 - DeckLink", "showContent/toggleShowContent");
            // The DeckLink output's info editor reads "Not started".
            Assert.Equal("Not started", Header("Output 3 - DeckLink").GetComponentInChildren<ParameterEditorInfos>().transform.Find("text").GetComponent<TMP_Text>().text);
        }

        /// <summary>
        /// Checks which output types AddOutput refuses at construction, and that only the display
        /// output is added.
        /// </summary>
        [Fact]
        public void OnlyDisplayOutputsAreFreeAndTheProjectsOwnDeckLinkOutputIsNeverAdded()
        {
            using Program program = new Program().Start();
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddMixer());
            Guid mixer = program.Get<ManagerMixers>().Mixers[0].Id;

            Assert.True(new ManagerCommands.AddOutput(mixer, typeof(DataOutputNDI)).Cancelled);
            Assert.True(new ManagerCommands.AddOutput(mixer, typeof(DataOutputAvProDeckLink)).Cancelled);
            program.Get<ManagerApplication>().DataApplication.DeckLinkEnable = true;
            // This DeckLink output type is refused even with DeckLinkEnable set.
            Assert.True(new ManagerCommands.AddOutput(mixer, typeof(DataOutputDeckLink)).Cancelled);
            Assert.False(new ManagerCommands.AddOutput(mixer, typeof(DataOutputDisplay)).Cancelled);
            // ManagerOutputs holds exactly one output here, although none of these commands was
            // passed to AddCommand.
            Assert.Single(program.Get<ManagerOutputs>().Outputs);
        }

        /// <summary>
        /// Changes a display output's target display, removes and restores it, then deletes its
        /// mixer and checks that every output of that mixer goes too.
        /// </summary>
        [Fact]
        public void AnOutputFollowsItsSettingsAndGoesWithItsMixer()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            program.Get<ManagerApplication>().DataApplication.NdiEnable = true;
            ManagerCommands commands = program.Get<ManagerCommands>();
            ManagerOutputs outputs = program.Get<ManagerOutputs>();
            person.Run("click buttonMixersWindow");
            person.Run("click buttonAddMixer");
            DataMixer mixer = program.Get<ManagerMixers>().Mixers.Single();
            commands.AddCommand(new ManagerCommands.AddOutput(mixer.Id, typeof(DataOutputDisplay)));
            // A second display output asked for is the mixer's own one, not a second one running
            commands.AddCommand(new ManagerCommands.AddOutput(mixer.Id, typeof(DataOutputDisplay)));
            // After the second request only one output exists, and it is a display.
            DataOutputDisplay display = outputs.Outputs.Single() as DataOutputDisplay;
            // The display setting is edited on the value returned by Clone and applied through
            // SetOutputSetting, so the change goes through the command layer.
            DataParameterList target = display.GetSettingTargetDisplay().Clone() as DataParameterList;
            target.Value = 1;
            // The canvas count is taken before the change, to show that retargeting keeps the
            // canvas instead of adding one.
            int canvases = program.System.GetComponentsInChildren<DisplayCanvas>().Length;

            commands.AddCommand(new ManagerCommands.SetOutputSetting(display.Id, target));
            program.Frames(1);
            Assert.Equal(1, program.System.transform.Find("Display canvas 1").GetComponent<Canvas>().targetDisplay);
            Assert.Equal(canvases, program.System.GetComponentsInChildren<DisplayCanvas>().Length);
            Click(program, "Mixer 1", "showContent/toggleShowContent");
            Click(program, "Outputs", "showContent/toggleShowContent");
            Click(program, "Output 1 - Display", "buttonRemove");
            Assert.Empty(outputs.Outputs);
            // Removing the output destroys its display canvas, and Undo restores it.
            Assert.Null(program.System.transform.Find("Display canvas 1"));
            commands.Undo();
            Assert.Equal(display, outputs.Outputs.Single());

            commands.AddCommand(new ManagerCommands.AddOutput(mixer.Id, typeof(DataOutputNDI)));
            program.Frames(1);
            Click(program, "Mixer 1", "buttonRemove");
            Assert.Empty(outputs.Outputs);
            // Deleting the mixer removes its outputs, the NDI one included, and destroys the NDI
            // sender.
            Assert.Null(program.System.GetComponentInChildren<NdiSender>());
        }

        /// <summary>
        /// Opens one output window per mixer and checks that the second shows that mixer's texture,
        /// follows its name and closes when it is deleted.
        /// </summary>
        [Fact]
        public void AnOutputWindowShowsItsMixerAndClosesWithIt()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerCommands commands = program.Get<ManagerCommands>();
            ManagerUI ui = program.Get<ManagerUI>();
            commands.AddCommand(new ManagerCommands.AddMixer());
            commands.AddCommand(new ManagerCommands.AddMixer());
            List<DataMixer> mixers = program.Get<ManagerMixers>().Mixers;
            // Every output window button is clicked, one per mixer, opening windows named
            // OutputWindow1 and OutputWindow2.
            foreach (Transform button in Person.Find("contentOutputWindowButtons").transform)
                UserPointer.Click(button.gameObject);
            program.Frames(1);

            Window window = ui.GetWindow("OutputWindow2");
            Assert.Equal(program.Get<ManagerTextures>().GetDataTextureSource(mixers[1].Id).Texture, window.GetComponentInChildren<OutputView>().GetComponentInChildren<RawImage>().texture);
            DataParameterString name = mixers[1].GetSettingName().Clone() as DataParameterString;
            name.Value = "Studio";
            commands.AddCommand(new ManagerCommands.SetMixerSetting(mixers[1].Id, name));
            // Setting the name through SetMixerSetting changes the window's title without a frame
            // passing.
            Assert.Equal("Studio", window.transform.Find("textTitle").GetComponent<TMP_Text>().text);

            commands.AddCommand(new ManagerCommands.DeleteMixer(mixers[1].Id));
            program.Frames(1);
            Assert.Null(ui.GetWindow("OutputWindow2"));
            // Deleting the second mixer closes only its window; the first one stays open.
            Assert.NotNull(ui.GetWindow("OutputWindow1"));
        }

        /// <summary>
        /// Writes the text "clip" to clip.mp4 under program.Home and returns its path, giving
        /// AddMediaPlayerClip a file that exists.
        /// </summary>
        static string Clip(Program program)
        {
            string file = System.IO.Path.Combine(program.Home, "clip.mp4");
            System.IO.File.WriteAllText(file, "clip");
            return file;
        }

        // A click or typing on a child of a header: headers of one list share their path, so they are told apart by label.
        static void Click(Program program, string header, string child)
        {
            // Header throws when no header has the label, so a misspelt label fails the test here
            // rather than at an assertion.
            UserPointer.Click(Header(header).transform.Find(child).gameObject);
            program.Frames(1);
        }

        /// <summary>
        /// Edits an input field under a header as a user would, then lets no frame pass, so callers
        /// see only what the listeners do straight away.
        /// </summary>
        static void Type(string header, string child, string text)
        {
            TMP_InputField input = Header(header).transform.Find(child).GetComponent<TMP_InputField>();
            UserPointer.Select(input.gameObject);
            // Assigning text does not raise onEndEdit or onSubmit, so both are invoked with the
            // same text for listeners that commit only on them.
            input.text = text;
            input.onEndEdit.Invoke(text);
            input.onSubmit.Invoke(text);
        }

        /// <summary>
        /// Matches headers by the text of their "label" child; SingleOrDefault returns null when
        /// none matches and throws when two headers share a label.
        /// </summary>
        static ParameterEditorHeader Header(string label) =>
            UnityEngine.Object.FindObjectsOfType<ParameterEditorHeader>().SingleOrDefault(h => h.transform.Find("label")?.GetComponent<TMP_Text>().text == label);
    }
}
