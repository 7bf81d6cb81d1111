/*
 * Covers sources: video inputs (NDI, DeckLink, AVPro DeckLink, webcam) and media players. Each is
 * added through the Sources window or as a ManagerCommands command, then checked in the manager
 * lists, the texture sources, the control panel, the capture and player components in the scene,
 * and the editor UI. Adding, removing and undoing must keep all of these in step: a removed input
 * or player leaves no texture source and no component behind, and undo restores the same data
 * object. Licences and limits are checked through whether a newly built AddInput or AddMediaPlayer
 * command is Cancelled. Clips writes small files under Home so media players have paths to play.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using RenderHeads.Media.AVProVideo;
using TalteTix;
using TalteTix.Player;
using TMPro;
using UnityEngine.UI;
using Xunit;

namespace TalteTix.Tests
{
    public class SourceTests
    {
        [Theory]
        [InlineData("buttonAddInputNDI", typeof(DataInputNDI))]
        [InlineData("buttonAddInputDeckLink", typeof(DataInputDeckLink))]
        [InlineData("buttonAddInputAvProDeckLink", typeof(DataInputAvProDeckLink))]
        public void AnInputAddedFromTheSourcesWindowGetsItsEditorATextureAndAControlPanelSource(string button, Type inputType)
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataApplication dataApplication = program.Get<ManagerApplication>().DataApplication;
            // Both switches are turned on so NDI and DeckLink inputs are allowed. The next test
            // shows that without them an NDI input is cancelled.
            dataApplication.NdiEnable = true;
            dataApplication.DeckLinkEnable = true;

            person.Run("click buttonSourcesWindow");
            program.Frames(3);
            person.Run("click buttonAddInput");
            program.Frames(3);
            person.Run("click " + button);
            // Twenty frames give the input time to load.
            program.Frames(20);

            DataInput input = program.Get<ManagerInputs>().Inputs.Single();
            Assert.IsType(inputType, input);
            Assert.True(input.Loaded);
            // The texture source stored under the input's Id is a RenderTexture.
            Assert.IsType<UnityEngine.RenderTexture>(program.Get<ManagerTextures>().GetDataTextureSource(input.Id).Texture);
            // The current control panel layout gets exactly one source item, and it points at the
            // new input.
            Assert.Equal(input.Id, program.Get<ManagerControlPanel>().GetCurrentLayout().Items.OfType<DataControlPanelSourceInput>().Single().GetSourceId());
            Assert.Equal("Input 1", Person.Find("contentInputEditors/Input 1/label").GetComponent<TMP_Text>().text);
            // The add pop-up has closed once a type was chosen.
            Assert.Null(UnityEngine.Object.FindObjectOfType<PopUpAddInput>());
        }

        [Fact]
        public void NdiAndAvProDeckLinkInputsNeedTheirLicenceAndInputsStopAtTheLimit()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            ManagerInputs inputs = program.Get<ManagerInputs>();

            // Building the command is enough to get Cancelled. With the licence switches left off,
            // both types are refused and nothing is added.
            Assert.True(new ManagerCommands.AddInput(typeof(DataInputNDI)).Cancelled);
            Assert.True(new ManagerCommands.AddInput(typeof(DataInputAvProDeckLink)).Cancelled);
            Assert.Empty(inputs.Inputs);

            int limit = program.Get<ManagerApplication>().DataApplication.InputsLimit;
            // Exactly InputsLimit DeckLink inputs are added; one more is cancelled, and the count
            // stays at the limit.
            for (int i = 0; i < limit; i++)
                commands.AddCommand(new ManagerCommands.AddInput(typeof(DataInputDeckLink)));
            Assert.True(new ManagerCommands.AddInput(typeof(DataInputDeckLink)).Cancelled);
            Assert.Equal(limit, inputs.Inputs.Count);
        }

        [Fact]
        public void ADeckLinkInputCapturesTheCardsBlankFramesInTheDisplayModeChosen()
        {
            using Program program = new Program().Start();
            Person person = AddInputFromTheSourcesWindow(program, "buttonAddInputDeckLink");
            DataInputDeckLink input = program.Get<ManagerInputs>().Inputs.Single() as DataInputDeckLink;
            // The device setting offers one name, which is chosen below.
            Assert.Equal(new[] { "DeckLink stand-in" }, input.GetSettingDeckLinkDeviceName().Values);

            person.Run("type \"Input 1/parametersEditorBuilder/ListContent/Device name/dropdown\" \"DeckLink stand-in\"");
            DeckLinkInputManager capture = program.System.GetComponentInChildren<DeckLinkInputManager>();
            program.RunUntil(() => capture.InputTexture != null);
            // The capture's texture is the same one the input holds, which CaptureTexture reads by
            // reflection.
            Assert.Equal(capture.InputTexture, CaptureTexture(program));
            // Before a display mode is chosen the capture texture is 720 by 486.
            Assert.Equal((720, 486), (capture.InputTexture.width, capture.InputTexture.height));
            // the card is busy while it captures: a second input cannot take it
            person.Run("click buttonAddInput");
            person.Run("click buttonAddInputDeckLink");
            program.Frames(3);
            person.Run("click \"Input 2/showContent/toggleShowContent\"");
            person.Run("type \"Input 2/parametersEditorBuilder/ListContent/Device name/dropdown\" \"DeckLink stand-in\"");
            // The second input's device setting is -1: its choice is refused because the first
            // input is using the device.
            Assert.Equal(-1, (program.Get<ManagerInputs>().Inputs[1] as DataInputDeckLink).GetSettingDeckLinkDeviceName().Value);

            // With 1080p25 the texture becomes 1920 by 1080, and the pixel at its centre (960,
            // 540) is black.
            person.Run("type \"Input 1/parametersEditorBuilder/ListContent/Display mode/dropdown\" 1080p25");
            program.RunUntil(() => capture.InputTexture.width == 1920);
            Assert.Equal(1080, capture.InputTexture.height);
            Assert.Equal(UnityEngine.Color.black, (capture.InputTexture as UnityEngine.Texture2D).GetPixel(960, 540));
        }

        [Fact]
        public void AWebcamInputPlaysTheMachinesCameraAtTheVideoStandardsSize()
        {
            using Program program = new Program().Start();
            AddInputFromTheSourcesWindow(program, "buttonAddInputWDM");

            DataInputWDM input = program.Get<ManagerInputs>().Inputs.Single() as DataInputWDM;
            Assert.True(input.Loaded);
            // The input lists one webcam, which plays under that name at the width and height of
            // the application's video standard.
            Assert.Equal(new[] { "Webcam stand-in" }, input.GetSettingDeviceIndex().Values);
            UnityEngine.WebCamTexture webcam = Assert.IsType<UnityEngine.WebCamTexture>(CaptureTexture(program));
            Assert.True(webcam.isPlaying);
            Assert.Equal("Webcam stand-in", webcam.deviceName);
            VideoUtilities.VideoStandards.VideoStandard standard = program.Get<ManagerApplication>().DataApplication.GetVideoStandard();
            Assert.Equal((standard.Width, standard.Height), (webcam.width, webcam.height));
        }

        [Fact]
        public void AnInputConfiguredAndRemovedInTheSourcesWindowComesBackOnUndo()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            program.Get<ManagerApplication>().DataApplication.NdiEnable = true;
            ManagerTextures textures = program.Get<ManagerTextures>();
            person.Run("click buttonSourcesWindow");
            program.Frames(3);
            person.Run("click buttonAddInput");
            program.Frames(3);
            person.Run("click buttonAddInputNDI");
            program.Frames(3);
            DataInputNDI input = program.Get<ManagerInputs>().Inputs.Single() as DataInputNDI;

            person.Run("click \"contentInputEditors/Input 1/showContent/toggleShowContent\"");
            person.Run("type \"Input 1/parametersEditorBuilder/ListContent/Source Name/inputField\" STUDIO (Camera 1)");
            // The typed source name goes to the NDI receiver in the scene.
            Assert.Equal("STUDIO (Camera 1)", program.System.GetComponentInChildren<Klak.Ndi.NdiReceiver>().ndiName);

            // Removing the input clears the input, its texture source, its receiver and its
            // editor.
            person.Run("click \"contentInputEditors/Input 1/buttonRemove\"");
            program.Frames(1);
            Assert.Empty(program.Get<ManagerInputs>().Inputs);
            Assert.Null(textures.GetDataTextureSource(input.Id));
            Assert.Null(program.System.GetComponentInChildren<Klak.Ndi.NdiReceiver>());
            Assert.Equal(0, Person.Find("contentInputEditors").transform.childCount);
            // Undo brings back the same input object, whose source name appears again in both the
            // receiver and the field.
            program.Get<ManagerCommands>().Undo();
            program.Frames(1);
            Assert.Equal(input, program.Get<ManagerInputs>().Inputs.Single());
            Assert.NotNull(textures.GetDataTextureSource(input.Id));
            Assert.Equal("STUDIO (Camera 1)", program.System.GetComponentInChildren<Klak.Ndi.NdiReceiver>().ndiName);
            Assert.Equal("STUDIO (Camera 1)", Person.Find("Input 1/parametersEditorBuilder/ListContent/Source Name/inputField").GetComponent<TMP_InputField>().text);
        }

        [Fact]
        public void MediaPlayersAndClipsEditedInTheSourcesWindowAreWhatThePlayersPlay()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // Three clip files under Home.
            string[] files = Clips(program, "a.mp4", "b.mp4", "c.mp4");
            person.Run("click buttonSourcesWindow");
            program.Frames(3);
            person.Run("click buttonAddMediaPlayer");
            person.Run("click buttonAddMediaPlayer");
            program.Frames(3);
            // The names of the clips in Media Player 1's clip editor, in list order, joined by
            // spaces.
            string clips() => string.Join(" ", Person.Find("Media Player 1/parametersEditorBuilder/Clips/parametersEditorBuilder").GetComponentsInChildren<ParameterEditorHeader>().Select(header => header.name));

            person.Run("click \"Media Player 1/showContent/toggleShowContent\"");
            person.Run("choose " + string.Join(" ", files));
            // The Add button adds the files from the choose line, in the order a, b, c.
            person.Run("click \"Media Player 1/parametersEditorBuilder/Clips/buttonAdd\"");
            program.Frames(1);
            Assert.Equal("a.mp4 b.mp4 c.mp4", clips());
            // Moving c up one place from the end gives a c b; removing a then leaves c b.
            person.Run("click c.mp4/buttonMoveUp");
            program.Frames(1);
            person.Run("click a.mp4/buttonRemove");
            program.Frames(1);
            Assert.Equal("c.mp4 b.mp4", clips());
            person.Run("click b.mp4/showContent/toggleShowContent");
            person.Run("type b.mp4/parametersEditorBuilder/ListContent/Loop/toggleValue true");
            person.Run("click c.mp4/showContent/toggleShowContent");
            person.Run("type c.mp4/parametersEditorBuilder/ListContent/Volume/sliderWithInputField/inputField 0.25");
            DataMediaPlayer player = program.Get<ManagerMediaPlayers>().MediaPlayers[0];
            // c is now first in the playlist, so its 0.25 volume is awaited on PlayList[0].
            program.RunUntil(() => player.PlayList[0].GetVolume() == 0.25f);
            // The player's own loop is off, as opposed to the per-clip loop set on b.
            person.Run("type \"Media Player 1/parametersEditorBuilder/ListContent/Loop/toggleValue\" false");
            program.Get<ManagerCommands>().ProcessCommandLine("mediaplayer: 0 play");
            program.Frames(3);

            // There are two AVPro players, one for each media player. The first holds c then b,
            // with loop flags false and true, playlist loop mode None and a volume of 0.25 like c;
            // the second has no clips.
            PlaylistMediaPlayer[] avPro = program.System.GetComponentsInChildren<PlaylistMediaPlayer>();
            Assert.Equal(2, avPro.Length);
            Assert.Equal(new[] { files[2], files[1] }, avPro[0].Playlist.Items.Select(item => item.mediaPath.Path));
            Assert.Empty(avPro[1].Playlist.Items);
            Assert.Equal(new[] { false, true }, avPro[0].Playlist.Items.Select(item => item.loop));
            Assert.Equal(PlaylistMediaPlayer.PlaylistLoopMode.None, avPro[0].LoopMode);
            Assert.Equal(0.25f, avPro[0].AudioVolume);
            Assert.True(program.Get<ManagerMediaPlayers>().GetMediaPlayer(player.Id).IsPlaying);
        }

        [Fact]
        public void MediaplayerCommandLinesDriveTheTransport()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddMediaPlayer());
            DataMediaPlayer player = program.Get<ManagerMediaPlayers>().MediaPlayers.Single();
            foreach (string file in Clips(program, "a.mp4", "b.mp4", "c.mp4"))
                commands.AddCommand(new ManagerCommands.AddMediaPlayerClip(player.Id, file));
            ManagerMediaPlayers.MediaPlayer transport = program.Get<ManagerMediaPlayers>().GetMediaPlayer(player.Id);
            (bool, int, float) Run(string line)
            {
                // Each line is sent and three frames are run; the time is rounded to two decimals
                // before comparing.
                commands.ProcessCommandLine(line);
                program.Frames(3);
                return (transport.IsPlaying, transport.CurrentClipIndex, MathF.Round(transport.CurrentTime, 2));
            }

            // Trace: play starts clip 0; pause stops it; next goes to clip 1 at time 0 without
            // playing; seek moves to 2.5; previous at 2.5 goes back to the start of clip 1; a
            // second previous at 0 goes to clip 0; playclip 2 plays clip 2.
            Assert.Equal((true, 0, 0.03f), Run("mediaplayer: 0 play"));
            Assert.Equal((false, 0, 0.03f), Run("mediaplayer: 0 pause"));
            Assert.Equal((false, 1, 0f), Run("mediaplayer: 0 next"));
            Assert.Equal((false, 1, 2.5f), Run("mediaplayer: 0 seek 2.5"));
            Assert.Equal((false, 1, 0f), Run("mediaplayer: 0 previous"));
            Assert.Equal((false, 0, 0f), Run("mediaplayer: 0 previous"));
            Assert.Equal((true, 2, 0.03f), Run("mediaplayer: 0 playclip 2"));
            Assert.Equal((true, 2, 0.05f), Run("mediaplayer: 0 playfrombeginning"));
        }

        [Fact]
        public void TheControlPanelTransportBarPlaysAndStopsAMediaPlayer()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerCommands commands = program.Get<ManagerCommands>();
            commands.AddCommand(new ManagerCommands.AddMediaPlayer());
            DataMediaPlayer player = program.Get<ManagerMediaPlayers>().MediaPlayers.Single();
            commands.AddCommand(new ManagerCommands.AddMediaPlayerClip(player.Id, Clips(program, "a.mp4")[0]));
            ManagerMediaPlayers.MediaPlayer transport = program.Get<ManagerMediaPlayers>().GetMediaPlayer(player.Id);
            person.Run("click buttonControlPanelWindow");
            program.Frames(3);

            // Play starts the player, its time moves past 0, and the play toggle shows on. Stop
            // then halts it, sets the time back to 0 and turns the stop toggle on.
            person.Run("click mediaPlayerTransportBar/transport/togglePlay");
            program.Frames(10);
            Assert.True(transport.IsPlaying);
            Assert.True(transport.CurrentTime > 0);
            Assert.True(Person.Find("mediaPlayerTransportBar/transport/togglePlay").GetComponent<Toggle>().isOn);
            person.Run("click mediaPlayerTransportBar/transport/toggleStop");
            program.Frames(3);
            Assert.False(transport.IsPlaying);
            Assert.Equal(0f, transport.CurrentTime);
            Assert.True(Person.Find("mediaPlayerTransportBar/transport/toggleStop").GetComponent<Toggle>().isOn);
        }

        [Fact]
        public void AMissingClipIsReportedAndLeftOutAndADeletedMediaPlayerComesBackOnUndo()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            ManagerMediaPlayers mediaPlayers = program.Get<ManagerMediaPlayers>();
            commands.AddCommand(new ManagerCommands.AddMediaPlayer());
            DataMediaPlayer player = mediaPlayers.MediaPlayers.Single();
            string[] files = Clips(program, "a.mp4");
            // The clip for a missing file is added first.
            commands.AddCommand(new ManagerCommands.AddMediaPlayerClip(player.Id, Path.Combine(program.Home, "missing.mp4")));
            commands.AddCommand(new ManagerCommands.AddMediaPlayerClip(player.Id, files[0]));

            // The data keeps both clips, but the AVPro playlist holds only the file that exists,
            // and a "File not found" box is shown.
            Assert.Equal(2, player.PlayList.Count);
            Assert.Equal(new[] { files[0] }, program.System.GetComponentInChildren<PlaylistMediaPlayer>().Playlist.Items.Select(item => item.mediaPath.Path));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<ModalBox>(), box => box.GetComponentsInChildren<TMP_Text>().Any(text => text.text == "File not found"));

            // Deleting removes the player, its texture source and its AVPro component; undo brings
            // back the same player object with its one playable clip.
            commands.AddCommand(new ManagerCommands.DeleteMediaPlayer(player.Id));
            program.Frames(1);
            Assert.Empty(mediaPlayers.MediaPlayers);
            Assert.Null(program.Get<ManagerTextures>().GetDataTextureSource(player.Id));
            Assert.Null(program.System.GetComponentInChildren<PlaylistMediaPlayer>());
            commands.Undo();
            Assert.Equal(player, mediaPlayers.MediaPlayers.Single());
            Assert.NotNull(program.Get<ManagerTextures>().GetDataTextureSource(player.Id));
            Assert.Single(program.System.GetComponentInChildren<PlaylistMediaPlayer>().Playlist.Items);

            int limit = program.Get<ManagerApplication>().DataApplication.MediaPlayersLimit;
            // The loop starts at 1 because one player already exists, so the total reaches
            // MediaPlayersLimit.
            for (int i = 1; i < limit; i++)
                commands.AddCommand(new ManagerCommands.AddMediaPlayer());
            Assert.True(new ManagerCommands.AddMediaPlayer().Cancelled);
            Assert.Equal(limit, mediaPlayers.MediaPlayers.Count);
        }

        // The Sources window's input pop-up adds an input, whose editor is then opened
        static Person AddInputFromTheSourcesWindow(Program program, string button)
        {
            Person person = new Person(Console.Out);
            person.Run("click buttonSourcesWindow");
            person.Run("click buttonAddInput");
            person.Run("click " + button);
            program.Frames(3);
            // The toggle opens the new input's editor so its settings can be set.
            person.Run("click \"Input 1/showContent/toggleShowContent\"");
            return person;
        }

        // The texture that the input's capture gives (ManagerInputs keeps its inputs to itself)
        static UnityEngine.Texture CaptureTexture(Program program)
        {
            // Reads the private inputs field by reflection and takes its first element, then that
            // element's public InputTexture field. Index 0 is the input when only one input has
            // been added.
            object input = ((IList)typeof(ManagerInputs).GetField("inputs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(program.Get<ManagerInputs>()))[0];
            return input.GetType().GetField("InputTexture").GetValue(input) as UnityEngine.Texture;
        }

        static string[] Clips(Program program, params string[] names)
        {
            // Each file holds the short text "clip", so paths checked for existence resolve to
            // real files under Home.
            string[] files = names.Select(name => Path.Combine(program.Home, name)).ToArray();
            foreach (string file in files)
                File.WriteAllText(file, "clip");
            return files;
        }
    }
}
