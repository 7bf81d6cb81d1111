/*
 * Edits the inputs and media players, each shown as a foldable header of settings. A media
 * player's header also holds a nested Clips header with one editor per clip. Every edit, add,
 * delete or reorder is queued as a ManagerCommands command. A change to the input list, the media
 * player list or any playlist rebuilds the whole window through BuildEditors, which first closes
 * every editor; each editor removes its own handlers. A rename only relabels its header. The
 * nested editor classes reach the window's managers through the SourcesWindow instance they are
 * given.
 */
using System;
using System.Collections.Generic;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.UI;

public class SourcesWindow : Window
{
    [SerializeField]
    private Button buttonAddInput;
    [SerializeField]
    private Button buttonAddMediaPlayer;
    [SerializeField]
    private Button buttonTextureWindow;
    [SerializeField]
    private Transform contentInputEditors;
    [SerializeField]
    private Transform contentMediaPlayerEditors;

    private List<InputEditor> inputEditors;
    private List<MediaPlayerEditor> mediaPlayerEditors;
    /// <summary>
    /// This stays non-null while a pop-up is referenced, and the add button opens another only when
    /// it compares equal to null.
    /// </summary>
    private PopUpAddInput popUpAddInput;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);

        inputEditors = new List<InputEditor>();
        mediaPlayerEditors = new List<MediaPlayerEditor>();

        buttonAddInput.onClick.AddListener(() =>
        {
            if (popUpAddInput == null)
            {
                // The prefab path depends on the current language. The pop-up is parented to this
                // window.
                popUpAddInput = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/SourcesWindow/PopUpAddInput"), transform) as GameObject).GetComponent<PopUpAddInput>();
                popUpAddInput.Initialize();
            }
        });
        buttonAddMediaPlayer.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddMediaPlayer());
        });
        buttonTextureWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("TextureWindow");
        });

        ManagerInputs.InputsListChanged += OnInputsListChanged;
        ManagerMediaPlayers.MediaPlayersListChanged += OnMediaPlayersListChanged;

        BuildEditors();

        Initialized = true;
    }

    private void BuildEditors()
    {
        // CloseEditors also closes the add-input pop-up. Since adding an input changes the input
        // list, the pop-up closes after each choice made from it.
        CloseEditors();

        foreach (TalteTix.DataInput dataInput in ManagerInputs.Inputs)
            inputEditors.Add(new InputEditor(this, dataInput, contentInputEditors));

        foreach (TalteTix.DataMediaPlayer dataMediaPlayer in ManagerMediaPlayers.MediaPlayers)
            mediaPlayerEditors.Add(new MediaPlayerEditor(this, dataMediaPlayer, contentMediaPlayerEditors));

        RebuildContentLayout();
    }

    private void CloseEditors()
    {
        // The pop-up is closed here but the field is not reset; the null check on the add button
        // then depends on how the closed object compares.
        if (popUpAddInput != null)
            popUpAddInput.Close();

        foreach (InputEditor inputEditor in inputEditors)
            inputEditor.Close();

        inputEditors.Clear();

        foreach (MediaPlayerEditor mediaPlayerEditor in mediaPlayerEditors)
            mediaPlayerEditor.Close();

        mediaPlayerEditors.Clear();
    }

    private void OnInputsListChanged(System.Object obj, EventArgs args)
    {
        BuildEditors();
    }

    private void OnMediaPlayersListChanged(System.Object obj, EventArgs args)
    {
        BuildEditors();
    }

    public override void Close()
    {
        ManagerInputs.InputsListChanged -= OnInputsListChanged;
        ManagerMediaPlayers.MediaPlayersListChanged -= OnMediaPlayersListChanged;

        CloseEditors();

        base.Close();
    }

    /// <summary>
    /// Owns one input's header and its settings editors. It keeps a name handler that Close must
    /// remove.
    /// </summary>
    private class InputEditor
    {
        private TalteTix.DataInput input;
        private ParameterEditorHeader inputEditorHeader;

        public InputEditor(SourcesWindow sourcesWindow, TalteTix.DataInput input, Transform contentInputEditors)
        {
            this.input = input;

            inputEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), contentInputEditors) as GameObject).GetComponent<ParameterEditorHeader>();
            inputEditorHeader.name = input.GetName();
            // The foldout state comes from input.ShowSettings and is written back by the callback
            // below. Nothing is rebuilt when it changes.
            inputEditorHeader.Initialize(input.GetName(), true, false, false, false, false, true, input.ShowSettings, true);
            inputEditorHeader.ToggleShowContentChangedCallBack = (bool value) =>
            {
                input.ShowSettings = value;
            };
            inputEditorHeader.RemovePressedCallBack = () =>
            {
                // A nested class cannot reach the outer instance's members by itself, so commands
                // go through the sourcesWindow that was passed in.
                sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.DeleteInput(input.Id));
            };

            foreach (TalteTix.DataParameter dataParameter in input.Settings)
            {
                inputEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameter,
                    delegate { }, delegate (TalteTix.DataParameter dataParameterResult)
                    {
                        sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.SetInputSetting(input.Id, dataParameterResult));
                    }, input.Id, null);
            }

            // A rename only relabels the header in place and does not rebuild the window.
            input.GetSettingName().ValueChanged += OnNameValueChanged;
        }

        private void OnNameValueChanged(System.Object obj, EventArgs args)
        {
            // The sender is treated as the name parameter and its string Value becomes the label.
            inputEditorHeader.SetLabel((obj as TalteTix.DataParameterString).Value);
        }

        public void Close()
        {
            // The handler is removed before the header closes, so a rename after a rebuild does
            // not reach a closed header.
            input.GetSettingName().ValueChanged -= OnNameValueChanged;

            inputEditorHeader.Close();
        }
    }

    /// <summary>
    /// Owns a media player's header, the nested Clips header and the clip editors. Close tears them
    /// down from the inside out.
    /// </summary>
    private class MediaPlayerEditor
    {
        private SourcesWindow sourcesWindow;
        private TalteTix.DataMediaPlayer mediaPlayer;
        private ParameterEditorHeader mediaPlayerEditorHeader;
        private ParameterEditorHeader clipEditorsHeader;
        private List<ClipEditor> clipEditors = new List<ClipEditor>();

        public MediaPlayerEditor(SourcesWindow sourcesWindow, TalteTix.DataMediaPlayer mediaPlayer, Transform contentMediaPlayerEditors)
        {
            this.sourcesWindow = sourcesWindow;
            this.mediaPlayer = mediaPlayer;

            mediaPlayerEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), contentMediaPlayerEditors) as GameObject).GetComponent<ParameterEditorHeader>();
            mediaPlayerEditorHeader.name = mediaPlayer.GetName();
            mediaPlayerEditorHeader.Initialize(mediaPlayer.GetName(), true, false, false, false, false, true, mediaPlayer.ShowSettings, true);
            mediaPlayerEditorHeader.ToggleShowContentChangedCallBack = (bool value) =>
            {
                mediaPlayer.ShowSettings = value;
            };
            mediaPlayerEditorHeader.RemovePressedCallBack = () =>
            {
                sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.DeleteMediaPlayer(mediaPlayer.Id));
            };

            foreach (TalteTix.DataParameter dataParameter in mediaPlayer.Settings)
            {
                mediaPlayerEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameter,
                    delegate { }, delegate (TalteTix.DataParameter dataParameterResult)
                    {
                        sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.SetMediaPlayerSetting(mediaPlayer.Id, dataParameterResult));
                    }, mediaPlayer.Id, null);
            }

            // The clip editors are built before the handlers are attached, so building does not
            // trigger this editor's own handlers.
            BuildClipsEditor();

            mediaPlayer.GetSettingName().ValueChanged += OnNameValueChanged;
            mediaPlayer.PlayListChanged += OnPlayListChanged;
        }

        private void BuildClipsEditor()
        {
            // The Clips header is placed inside the media player header's builder, so it folds
            // away together with the player's settings.
            clipEditorsHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), mediaPlayerEditorHeader.ParametersEditorBuilder.transform) as GameObject).GetComponent<ParameterEditorHeader>();
            clipEditorsHeader.name = "Clips";
            clipEditorsHeader.Initialize("Clips", true, false, false, false, true, false, true, true);
            // The Clips header's open or closed state is not stored, so it opens again after every
            // rebuild.
            clipEditorsHeader.ToggleShowContentChangedCallBack = delegate { };
            clipEditorsHeader.AddPressedCallBack = OpenAddClipDialog;

            foreach (TalteTix.DataMediaPlayer.Clip clip in mediaPlayer.PlayList)
                clipEditors.Add(new ClipEditor(sourcesWindow, mediaPlayer.Id, clip, clipEditorsHeader.ParametersEditorBuilder.transform));
        }

        private void OpenAddClipDialog()
        {
            string title;
            // The language code "FR" selects the French title; any other language uses the English
            // one.
            if (sourcesWindow.ManagerApplication.DataApplication.GetLanguage() == "FR")
            {
                title = "Sélectionner un média";
            }
            else
            {
                title = "Select a media";
            }

            var extensions = new[]
            {
                new ExtensionFilter("*.*"),
            };
            // The panel allows several files at once and calls OnClipFilesSelected when it
            // finishes.
            StandaloneFileBrowser.OpenFilePanelAsync(title, null, extensions, true, OnClipFilesSelected);
        }

        private void OnClipFilesSelected(IList<ItemWithStream> files)
        {
            // Only the first entry's HasData is checked. A cancelled or empty selection queues
            // nothing; otherwise one command is queued per file, using its Name.
            if (files != null && files.Count > 0 && files[0].HasData)
            {
                foreach (ItemWithStream file in files)
                {
                    sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.AddMediaPlayerClip(mediaPlayer.Id, file.Name));
                }
            }
        }

        private void OnNameValueChanged(System.Object obj, EventArgs args)
        {
            mediaPlayerEditorHeader.SetLabel((obj as TalteTix.DataParameterString).Value);
        }

        private void OnPlayListChanged(System.Object obj, EventArgs args)
        {
            // This rebuilds the whole window, which closes this editor too and removes this
            // handler along with it.
            sourcesWindow.BuildEditors();
        }

        public void Close()
        {
            mediaPlayer.GetSettingName().ValueChanged -= OnNameValueChanged;
            mediaPlayer.PlayListChanged -= OnPlayListChanged;

            // The order is clip editors first, then the Clips header, then the player's header,
            // which holds the other two.
            foreach (ClipEditor clipEditor in clipEditors)
                clipEditor.Close();

            clipEditors.Clear();

            clipEditorsHeader.Close();

            mediaPlayerEditorHeader.Close();
        }

        private class ClipEditor
        {
            private ParameterEditorHeader clipEditorHeader;

            public ClipEditor(SourcesWindow sourcesWindow, Guid dataMediaPlayerId, TalteTix.DataMediaPlayer.Clip clip, Transform content)
            {
                clipEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), content) as GameObject).GetComponent<ParameterEditorHeader>();
                clipEditorHeader.name = clip.GetName();
                clipEditorHeader.Initialize(clip.GetName(), true, false, false, true, false, true, clip.ShowSettings, true);
                clipEditorHeader.ToggleShowContentChangedCallBack = (bool value) =>
                {
                    clip.ShowSettings = value;
                };

                clipEditorHeader.MoveDownPressedCallBack = () =>
                {
                    // The player is looked up by id when the button is pressed, so the index comes
                    // from the current playlist and not from the one at build time.
                    TalteTix.DataMediaPlayer dataMediaPlayer = sourcesWindow.ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId);
                    int clipIndex = dataMediaPlayer.GetClipIndex(clip.Id);

                    // With 3 clips, Count - 2 is 1: index 1 moves to 2, while the last clip at
                    // index 2 gets no command.
                    if (clipIndex <= dataMediaPlayer.PlayList.Count - 2)
                        sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.SetMediaPlayerClipIndex(dataMediaPlayer.Id, clip.Id, clipIndex + 1));
                };
                clipEditorHeader.MoveUpPressedCallBack = () =>
                {
                    TalteTix.DataMediaPlayer dataMediaPlayer = sourcesWindow.ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId);
                    int clipIndex = dataMediaPlayer.GetClipIndex(clip.Id);

                    // The first clip, at index 0, cannot move up.
                    if (clipIndex >= 1)
                        sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.SetMediaPlayerClipIndex(dataMediaPlayer.Id, clip.Id, clipIndex - 1));
                };
                clipEditorHeader.RemovePressedCallBack = () =>
                {
                    sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.DeleteMediaPlayerClip(dataMediaPlayerId, clip.Id));
                };

                foreach (TalteTix.DataParameter dataParameter in clip.Settings)
                {
                    clipEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameter,
                        delegate { }, delegate (TalteTix.DataParameter dataParameterResult)
                        {
                            sourcesWindow.ManagerCommands.AddCommand(new ManagerCommands.SetMediaPlayerClipSetting(dataMediaPlayerId, clip.Id, dataParameterResult));
                        }, clip.Id, null);
                }
            }

            /// <summary>
            /// A clip editor adds no event handlers, so closing its header is all that is needed.
            /// </summary>
            public void Close()
            {
                clipEditorHeader.Close();
            }
        }
    }
}
