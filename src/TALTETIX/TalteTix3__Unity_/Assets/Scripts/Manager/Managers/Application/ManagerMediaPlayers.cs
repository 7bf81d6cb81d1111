/*
 * Keeps the media-player data entries and the live playlist players built from them, and lets
 * other code add, load, unload, delete and control them. Each DataMediaPlayer in MediaPlayers is
 * the stored description; LoadMediaPlayer builds a nested MediaPlayer for it, marks the entry
 * Loaded and keeps the player in a private list, matched by the entry's Id. Each MediaPlayer
 * clones a prefab, ties it to a texture entry in ManagerTextures, and copies the entry's settings
 * and clip list into an AVPro PlaylistMediaPlayer. It rebuilds the AVPro playlist when the entry
 * raises SettingsChanged or PlayListChanged. Initialize must run first, because both lists stay
 * null until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalteTix;
using RenderHeads.Media.AVProVideo;
using Unity.Mathematics;
using UnityEngine;
using static RenderHeads.Media.AVProVideo.PlaylistMediaPlayer;

public class ManagerMediaPlayers : Manager
{
    /// <summary>
    /// Live players, one per loaded data entry, found by their DataMediaPlayer.Id rather than by
    /// position; their order need not match MediaPlayers.
    /// </summary>
    private List<MediaPlayer> mediaPlayers = null;

    /// <summary>
    /// Stored entries, loaded or not. The int-index control methods below take positions in this
    /// list, not in the runtime list.
    /// </summary>
    public List<DataMediaPlayer> MediaPlayers { get; set; } = null;

    /// <summary>
    /// Load and Delete raise this with the data entry as sender; RestoreMediaPlayer raises it with
    /// the manager as sender.
    /// </summary>
    public event EventHandler MediaPlayersListChanged;

    public override void Initialize()
    {
        // Runs before the lists are created and before Initialized is set, so nothing sees the
        // manager as ready while the lists are null.
        FindManagers();

        MediaPlayers = new List<DataMediaPlayer>();

        mediaPlayers = new List<MediaPlayer>();

        Initialized = true;
    }

    /// <summary>
    /// Creates and names a new entry but does not build a runtime player; LoadMediaPlayer or
    /// LoadMediaPlayers must follow, and no list-changed event is raised here.
    /// </summary>
    public DataMediaPlayer AddMediaPlayer()
    {
        DataMediaPlayer dataMediaPlayer = new DataMediaPlayer();
        dataMediaPlayer.Initialize();

        // The number is the entry count plus one, so with two entries present the new one is
        // called "Media Player 3"; after deletions two entries can share a name.
        dataMediaPlayer.GetSettingName().Value = "Media Player " + (MediaPlayers.Count + 1);

        MediaPlayers.Add(dataMediaPlayer);

        return dataMediaPlayer;
    }

    public void LoadMediaPlayers()
    {
        // Only entries whose Loaded flag is false are taken, so calling this again after a load
        // skips players that already exist.
        List<DataMediaPlayer> unloadedMediaPlayers = MediaPlayers.FindAll(dataItem => dataItem.Loaded == false);

        // The names are registered as sub-steps first so the progress box knows all of them before
        // any single one is marked current or complete.
        List<string> subSteps = new List<string>();

        foreach (DataMediaPlayer dataMediaPlayer in unloadedMediaPlayers)
            subSteps.Add(dataMediaPlayer.GetSettingName().Value);

        ManagerUI.ProgressionBox.SetSubSteps("Media Players", subSteps);

        foreach (DataMediaPlayer dataMediaPlayer in unloadedMediaPlayers)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Media Players", dataMediaPlayer.GetSettingName().Value);

            LoadMediaPlayer(dataMediaPlayer.Id);

            // Each entry is marked 100% complete once its player is built; there is no partial
            // progress inside a single load.
            ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Media Players", dataMediaPlayer.GetSettingName().Value, 1f);
        }
    }

    /// <summary>
    /// The entry must already be in MediaPlayers: the MediaPlayer constructor looks it up by this
    /// Id and uses the result directly.
    /// </summary>
    public void LoadMediaPlayer(Guid dataMediaPlayerId)
    {
        DataMediaPlayer dataMediaPlayer = GetDataMediaPlayer(dataMediaPlayerId);

        MediaPlayer mediaPlayer = new MediaPlayer(this, dataMediaPlayerId);
        mediaPlayers.Add(mediaPlayer);

        dataMediaPlayer.Loaded = true;

        MediaPlayersListChanged?.Invoke(dataMediaPlayer, null);
    }

    /// <summary>
    /// Closes and drops the runtime player if one exists, then clears Loaded. The entry must still
    /// be in MediaPlayers, since the lookup result is used without a check.
    /// </summary>
    private void UnloadMediaPlayer(Guid dataMediaPlayerId)
    {
        MediaPlayer mediaPlayer = mediaPlayers.Find(mediaPlayer => mediaPlayer.DataMediaPlayer.Id == dataMediaPlayerId);

        if (mediaPlayer != null)
        {
            mediaPlayer.Close();

            mediaPlayers.Remove(mediaPlayer);
        }

        DataMediaPlayer dataMediaPlayer = GetDataMediaPlayer(dataMediaPlayerId);

        dataMediaPlayer.Loaded = false;
    }

    public void DeleteMediaPlayers()
    {
        // Walks backwards because DeleteMediaPlayer removes each entry from MediaPlayers; a
        // forward loop would skip the entry that moves into the freed slot.
        for (int i = MediaPlayers.Count - 1; i >= 0; i--)
            DeleteMediaPlayer(MediaPlayers[i].Id);

        // The list is already empty after the loop; Clear leaves it empty either way.
        MediaPlayers.Clear();
    }

    /// <summary>
    /// An unknown Id does nothing. A known one is unloaded first, so its prefab and texture entry
    /// are released while the entry is still findable, and only then removed from the list.
    /// </summary>
    public void DeleteMediaPlayer(Guid dataMediaPlayerId)
    {
        DataMediaPlayer dataMediaPlayer = GetDataMediaPlayer(dataMediaPlayerId);

        if (dataMediaPlayer != null)
        {
            UnloadMediaPlayer(dataMediaPlayerId);

            MediaPlayers.Remove(dataMediaPlayer);

            MediaPlayersListChanged?.Invoke(dataMediaPlayer, null);
        }
    }

    /// <summary>
    /// Appends the entry and builds its player. LoadMediaPlayer already raises the list-changed
    /// event with the entry as sender, so listeners get a second call here with the manager as
    /// sender.
    /// </summary>
    public void RestoreMediaPlayer(DataMediaPlayer mediaPlayer)
    {
        MediaPlayers.Add(mediaPlayer);

        LoadMediaPlayer(mediaPlayer.Id);

        MediaPlayersListChanged?.Invoke(this, null);
    }

    /// <summary>
    /// Returns null when no stored entry has this Id.
    /// </summary>
    public DataMediaPlayer GetDataMediaPlayer(Guid id)
    {
        return MediaPlayers.Find(mediaPlayer => mediaPlayer.Id == id);
    }

    /// <summary>
    /// Returns null when the entry is not loaded, because only loaded entries have a runtime
    /// player.
    /// </summary>
    public MediaPlayer GetMediaPlayer(Guid dataMediaPlayerId)
    {
        return mediaPlayers.Find(mediaPlayer => mediaPlayer.DataMediaPlayer.Id == dataMediaPlayerId);
    }

    /// <summary>
    /// An out-of-range index is ignored silently. The same pattern is used by every int-index
    /// overload below.
    /// </summary>
    public void MediaPlayerPlay(int mediaPlayerIndex)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerPlay(MediaPlayers[mediaPlayerIndex].Id);
    }

    /// <summary>
    /// The Guid overloads below use the lookup result directly, so the entry must be loaded before
    /// they are called.
    /// </summary>
    public void MediaPlayerPlay(Guid dataMediaPlayerId)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.Play();
    }

    public void MediaPlayerSeekToStart(int mediaPlayerIndex)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerSeekToStart(MediaPlayers[mediaPlayerIndex].Id);
    }

    public void MediaPlayerSeekToStart(Guid dataMediaPlayerId)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.SeekToStart();
    }

    public void MediaPlayerSeek(int mediaPlayerIndex, float time)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerSeek(MediaPlayers[mediaPlayerIndex].Id, time);
    }

    public void MediaPlayerSeek(Guid dataMediaPlayerId, float time)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.Seek(time);
    }

    public void MediaPlayerPlayFromBeginning(int mediaPlayerIndex)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerPlayFromBeginning(MediaPlayers[mediaPlayerIndex].Id);
    }

    public void MediaPlayerPlayFromBeginning(Guid dataMediaPlayerId)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.PlayFromBeginning();
    }

    public void MediaPlayerPause(int mediaPlayerIndex)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerPause(MediaPlayers[mediaPlayerIndex].Id);
    }

    public void MediaPlayerPause(Guid dataMediaPlayerId)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.Pause();
    }

    public void MediaPlayerNext(int mediaPlayerIndex)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerNext(MediaPlayers[mediaPlayerIndex].Id);
    }

    public void MediaPlayerNext(Guid dataMediaPlayerId)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.Next();
    }

    public void MediaPlayerPrevious(int mediaPlayerIndex)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerPrevious(MediaPlayers[mediaPlayerIndex].Id);
    }

    public void MediaPlayerPrevious(Guid dataMediaPlayerId)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.Previous();
    }

    public void MediaPlayerPlayClip(int mediaPlayerIndex, int clipIndex)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerPlayClip(MediaPlayers[mediaPlayerIndex].Id, clipIndex);
    }

    public void MediaPlayerPlayClip(Guid dataMediaPlayerId, int clipIndex)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.PlayClip(clipIndex);
    }

    public void MediaPlayerStop(int mediaPlayerIndex)
    {
        if ((mediaPlayerIndex >= 0) && (mediaPlayerIndex < MediaPlayers.Count))
            MediaPlayerStop(MediaPlayers[mediaPlayerIndex].Id);
    }

    public void MediaPlayerStop(Guid dataMediaPlayerId)
    {
        MediaPlayer mediaPlayer = GetMediaPlayer(dataMediaPlayerId);

        mediaPlayer.Stop();
    }

    /// <summary>
    /// Returns -1 when the Id is not in MediaPlayers.
    /// </summary>
    public int GetDataMediaPlayerIndex(Guid id)
    {
        return MediaPlayers.FindIndex(mediaPlayer => mediaPlayer.Id == id);
    }

    /// <summary>
    /// Unlike the play controls, this and SetMediaPlayerClipVolume do nothing when the player is
    /// not loaded.
    /// </summary>
    public void SetMediaPlayerClipLoop(Guid dataMediaPlayerId, Guid clipId, bool loop)
    {
        MediaPlayer mediaPlayer = mediaPlayers.Find(mediaPlayer => mediaPlayer.DataMediaPlayer.Id == dataMediaPlayerId);

        if (mediaPlayer != null)
            mediaPlayer.SetClipLoop(clipId, loop);
    }

    public void SetMediaPlayerClipVolume(Guid dataMediaPlayerId, Guid clipId, float volume)
    {
        MediaPlayer mediaPlayer = mediaPlayers.Find(mediaPlayer => mediaPlayer.DataMediaPlayer.Id == dataMediaPlayerId);

        if (mediaPlayer != null)
            mediaPlayer.SetClipVolume(clipId, volume);
    }

    /// <summary>
    /// Wraps one AVPro PlaylistMediaPlayer built from a DataMediaPlayer. It keeps the user's play
    /// or pause intent in the playing field and applies it again whenever AVPro changes clips or
    /// reports a ready frame.
    /// </summary>
    public class MediaPlayer
    {
        public event EventHandler PlaylistItemChanged;
        public event EventHandler ClipLoaded;

        private PlaylistMediaPlayer avProPlaylistMediaPlayer;
        private ManagerMediaPlayers managerMediaPlayers;

        public DataMediaPlayer DataMediaPlayer { get; private set; }

        /// <summary>
        /// Size, FrameRate and CurrentClipDuration return zero while the AVPro player or its Info
        /// is missing, for example before any media has opened.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                if (avProPlaylistMediaPlayer != null && avProPlaylistMediaPlayer.Info != null)
                    return new Vector2((float)(avProPlaylistMediaPlayer.Info.GetVideoWidth()), (float)(avProPlaylistMediaPlayer.Info.GetVideoHeight()));

                return Vector2.zero;
            }
        }

        public float FrameRate
        {
            get
            {
                if (avProPlaylistMediaPlayer != null && avProPlaylistMediaPlayer.Info != null)
                    return avProPlaylistMediaPlayer.Info.GetVideoFrameRate();

                return 0.0f;
            }
        }

        public float CurrentClipDuration
        {
            get
            {
                if (avProPlaylistMediaPlayer != null && avProPlaylistMediaPlayer.Info != null)
                    return (float)avProPlaylistMediaPlayer.Info.GetDuration();

                return 0.0f;
            }
        }

        /// <summary>
        /// Counts a missing player or Control as paused, so IsPaused is true and IsPlaying is false
        /// together in that state.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return (avProPlaylistMediaPlayer == null || avProPlaylistMediaPlayer.Control == null || avProPlaylistMediaPlayer.Control.IsPaused());
            }
        }

        public bool IsPlaying
        {
            get
            {
                return avProPlaylistMediaPlayer != null && avProPlaylistMediaPlayer.Control != null && avProPlaylistMediaPlayer.Control.IsPlaying();
            }
        }

        public float CurrentTime
        {
            get
            {
                if (avProPlaylistMediaPlayer != null && avProPlaylistMediaPlayer.Control != null)
                    return (float)avProPlaylistMediaPlayer.Control.GetCurrentTime();

                return 0.0f;
            }
        }

        /// <summary>
        /// Copied from AVPro's PlaylistIndex on each PlaylistItemChanged event; it stays 0 until
        /// the first such event.
        /// </summary>
        public int CurrentClipIndex { get; private set; }

        /// <summary>
        /// The intended state, set by Play, Pause and Stop and by the end-of-clip rules. AVPro may
        /// start or pause items by itself, and the event handler uses this field to bring it back
        /// to what was asked.
        /// </summary>
        private bool playing = false;

        public MediaPlayer(ManagerMediaPlayers managerMediaPlayers, Guid dataMediaPlayerId)
        {
            this.managerMediaPlayers = managerMediaPlayers;

            DataMediaPlayer = managerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId);

            // Clones the "System/MediaPlayer" prefab under the manager's transform and names it
            // after the entry, so every loaded player has its own scene object.
            GameObject gameObject = Instantiate(Resources.Load("System/MediaPlayer"), managerMediaPlayers.transform) as GameObject;

            gameObject.name = DataMediaPlayer.GetSettingName().Value;

            avProPlaylistMediaPlayer = gameObject.GetComponent<PlaylistMediaPlayer>();

            // A texture entry keyed by the player's Id is reused if it exists; otherwise one is
            // added and loaded with an empty callback. Close removes it again.
            DataTexture dataTexture = managerMediaPlayers.ManagerTextures.GetDataTextureSource(DataMediaPlayer.Id);

            if (dataTexture == null)
            {
                dataTexture = managerMediaPlayers.ManagerTextures.AddDataTextureMediaPlayer(DataMediaPlayer.Id);

                managerMediaPlayers.ManagerTextures.LoadTexture(dataTexture, delegate { });
            }

            MediaPlayerTextureUtility mediaPlayerTextureUtility = gameObject.GetComponent<MediaPlayerTextureUtility>();

            mediaPlayerTextureUtility.Initialize(dataTexture.Id);

            // Settings and playlist are pushed to AVPro before the data events are subscribed, so
            // this first build does not come from a change event.
            UpdateMediaPlayerSettings();

            DataMediaPlayer.PlayListChanged += OnPlayListChanged;
            DataMediaPlayer.SettingsChanged += OnSettingsChanged;

            avProPlaylistMediaPlayer.Events.AddListener(OnAvProPlaylistMediaPlayer);

            // Set last, from the AutoStart setting, so the first clip's events play or pause it
            // according to that setting.
            playing = DataMediaPlayer.GetAutoStart();
        }

        private void OnSettingsChanged(object obj, EventArgs ars)
        {
            UpdateMediaPlayerSettings();
        }

        private void OnPlayListChanged(object obj, EventArgs ars)
        {
            UpdatePlayList();
        }

        /// <summary>
        /// Handles AVPro playback events. Clip changes and first-frame or start events apply the
        /// stored clip volume and the playing intent, end events apply the auto-next and loop
        /// rules, and a stall reports the file and stops.
        /// </summary>
        private void OnAvProPlaylistMediaPlayer(RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer, MediaPlayerEvent.EventType mediaPlayerEventType, ErrorCode errorCode)
        {
            int oldClipIndex;

            switch (mediaPlayerEventType)
            {
                // AVPro's own AutoStart or AutoProgress may have started the new item; this keeps
                // it in line with the playing intent.
                case MediaPlayerEvent.EventType.PlaylistItemChanged:
                    if (playing)
                        avProPlaylistMediaPlayer.Play();

                    else
                        avProPlaylistMediaPlayer.Pause();

                    CurrentClipIndex = avProPlaylistMediaPlayer.PlaylistIndex;

                    PlaylistItemChanged?.Invoke(this, null);
                    break;

                case MediaPlayerEvent.EventType.FirstFrameReady:
                    // The current item's position in AVPro's playlist is used to index the entry's
                    // clip list to read the stored volume; -1 means no current item, so the volume
                    // is left as it is.
                    oldClipIndex = avProPlaylistMediaPlayer.Playlist.Items.IndexOf(avProPlaylistMediaPlayer.PlaylistItem);

                    if (oldClipIndex != -1)
                    {
                        avProPlaylistMediaPlayer.AudioVolume = DataMediaPlayer.PlayList[oldClipIndex].GetVolume();

                        Debug.Log(DataMediaPlayer.PlayList[oldClipIndex].GetName() + " " + DataMediaPlayer.PlayList[oldClipIndex].GetVolume());
                    }

                    if (playing)
                        avProPlaylistMediaPlayer.Play();

                    else
                        avProPlaylistMediaPlayer.Pause();

                    ClipLoaded?.Invoke(this, null);
                    break;

                case MediaPlayerEvent.EventType.Started:
                    oldClipIndex = avProPlaylistMediaPlayer.Playlist.Items.IndexOf(avProPlaylistMediaPlayer.PlaylistItem);

                    if (oldClipIndex != -1)
                    {
                        avProPlaylistMediaPlayer.AudioVolume = DataMediaPlayer.PlayList[oldClipIndex].GetVolume();

                        Debug.Log(DataMediaPlayer.PlayList[oldClipIndex].GetName() + " " + DataMediaPlayer.PlayList[oldClipIndex].GetVolume());
                    }

                    // Unlike FirstFrameReady, this only enforces pause; a started clip is already
                    // playing.
                    if (playing == false)
                        avProPlaylistMediaPlayer.Pause();

                    ClipLoaded?.Invoke(this, null);
                    break;

                case MediaPlayerEvent.EventType.FinishedPlaying:
                    // With auto-next off, each clip stops at its end and playing is cleared, so
                    // the next playlist change stays paused until Play is called.
                    if (DataMediaPlayer.GetAutoNext() == false)
                    {
                        avProPlaylistMediaPlayer.Pause();

                        playing = false;
                    }
                    break;

                case MediaPlayerEvent.EventType.PlaylistFinished:
                    // With auto-next on but loop off, the last clip's end leaves the player
                    // paused. With loop on, AVPro wraps to the first item and playing stays true.
                    if (DataMediaPlayer.GetAutoNext() && DataMediaPlayer.GetLoop() == false)
                    {
                        avProPlaylistMediaPlayer.Pause();

                        playing = false;
                    }
                    break;

                case MediaPlayerEvent.EventType.Stalled:
                    string filename = "";

                    // The range check guards against an index outside the entry's clip list, in
                    // which case the message shows no file name.
                    if (CurrentClipIndex > -1 && CurrentClipIndex < DataMediaPlayer.PlayList.Count)
                        filename = DataMediaPlayer.PlayList[CurrentClipIndex].GetFilepath();

                    managerMediaPlayers.ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Media player error " + filename, true);

                    // Stop closes the media and clears playing, so a stalled player stays idle
                    // until the playlist is rebuilt or a clip is started again.
                    Stop();
                    break;

                case MediaPlayerEvent.EventType.Closing:
                case MediaPlayerEvent.EventType.Error:
                case MediaPlayerEvent.EventType.SubtitleChange:
                    break;
            }
        }

        /// <summary>
        /// Copies auto-start, auto-next and loop into AVPro and then rebuilds the playlist, so a
        /// settings change also restarts from the first item.
        /// </summary>
        private void UpdateMediaPlayerSettings()
        {
            avProPlaylistMediaPlayer.AutoStart = DataMediaPlayer.GetAutoStart();
            avProPlaylistMediaPlayer.AutoProgress = DataMediaPlayer.GetAutoNext();

            if (DataMediaPlayer.GetLoop())
                avProPlaylistMediaPlayer.LoopMode = PlaylistMediaPlayer.PlaylistLoopMode.Loop;

            else
                avProPlaylistMediaPlayer.LoopMode = PlaylistMediaPlayer.PlaylistLoopMode.None;

            // A transition of None still gets a 0.1-second fade rather than no transition at all.
            if (DataMediaPlayer.GetTransition() != PlaylistMediaPlayer.Transition.None)
            {
                avProPlaylistMediaPlayer.DefaultTransition = DataMediaPlayer.GetTransition();
                avProPlaylistMediaPlayer.DefaultTransitionDuration = DataMediaPlayer.GetTransitionDuration();
            }

            else
            {
                avProPlaylistMediaPlayer.DefaultTransition = PlaylistMediaPlayer.Transition.Fade;
                avProPlaylistMediaPlayer.DefaultTransitionDuration = 0.1f;
            }

            // Keeping finished videos open leaves the last frame in the texture instead of closing
            // it.
            avProPlaylistMediaPlayer.AutoCloseVideo = false;

            UpdatePlayList();
        }

        /// <summary>
        /// Stops and closes the current media and builds AVPro's item list again from the entry's
        /// clips. Callers should expect playback to jump back to the first item.
        /// </summary>
        public void UpdatePlayList()
        {
            avProPlaylistMediaPlayer.Stop();

            if (avProPlaylistMediaPlayer.Control != null)
                avProPlaylistMediaPlayer.Control.CloseMedia();

            avProPlaylistMediaPlayer.Playlist.Items.Clear();

            foreach (DataMediaPlayer.Clip clip in DataMediaPlayer.PlayList)
            {
                string filepath = clip.GetFilepath();

                // If the stored path is missing, the same file name is looked for in the
                // application's common videos folder; for example a missing "D:/show/intro.mp4" is
                // retried as "intro.mp4" in that folder.
                if (File.Exists(filepath) == false)
                    filepath = Path.Combine(managerMediaPlayers.ManagerApplication.ProjectTemplateCommonVideosLocation, Path.GetFileName(clip.GetFilepath()));

                if (File.Exists(filepath))
                {
                    MediaPath mediaPath = new MediaPath(filepath, MediaPathType.AbsolutePathOrURL);

                    MediaPlaylist.MediaItem mediaItem = new MediaPlaylist.MediaItem
                    {
                        mediaPath = mediaPath,
                    };

                    // Items move on shortly before the end, so a transition can overlap the next
                    // clip. With a 2-second transition, the next item starts 1 second before the
                    // clip ends.
                    mediaItem.progressMode = ProgressMode.BeforeFinish;

                    if (DataMediaPlayer.GetTransition() != PlaylistMediaPlayer.Transition.None)
                        mediaItem.progressTimeSeconds = DataMediaPlayer.GetTransitionDuration() * 0.5f;

                    mediaItem.loop = clip.GetLoop();

                    avProPlaylistMediaPlayer.Playlist.Items.Add(mediaItem);
                }

                else
                     managerMediaPlayers.ManagerUI.ModalBox("Clip error", "File not found", true);
            }

            // Always moves to the first item after a rebuild; the play or pause state then follows
            // from the playing field when AVPro raises its events.
            avProPlaylistMediaPlayer.JumpToItem(0);
        }

        public void Play()
        {
            avProPlaylistMediaPlayer.Play();

            playing = true;
        }

        public void SeekToStart()
        {
            // Seek, SeekToStart and PlayFromBeginning go through Control, so media must be open;
            // after Stop has closed it there is no Control.
            avProPlaylistMediaPlayer.Control.SeekFast(0.0f);
        }

        public void Seek(float time)
        {
            avProPlaylistMediaPlayer.Control.SeekFast(time);
        }

        public void PlayFromBeginning()
        {
            avProPlaylistMediaPlayer.Control.SeekFast(0.0f);

            Play();
        }

        public void Pause()
        {
            avProPlaylistMediaPlayer.Pause();

            playing = false;
        }

        public void Next()
        {
            avProPlaylistMediaPlayer.NextItem();
        }

        public void Previous()
        {
            // Goes to the previous item only when the position is exactly zero; otherwise it
            // returns to the start. At 5 seconds the first press rewinds, and a second press right
            // away goes back one clip.
            if (CurrentTime == 0.0f)
                avProPlaylistMediaPlayer.PrevItem();

            else
                avProPlaylistMediaPlayer.Control.SeekFast(0.0f);
        }

        public void PlayClip(int clipIndex)
        {
            // The range is checked against the entry's clip list, not against AVPro's item list,
            // which can be shorter when files were missing.
            if ((clipIndex >= 0) && (clipIndex < DataMediaPlayer.PlayList.Count))
            {
                avProPlaylistMediaPlayer.JumpToItem(clipIndex);

                Play();
            }
        }

        public void Stop()
        {
            // Unlike Pause, this closes the media, so CurrentTime, Size and the other readings
            // drop to zero until a clip is opened again.
            avProPlaylistMediaPlayer.Control.Stop();
            avProPlaylistMediaPlayer.Control.CloseMedia();

            playing = false;
        }

        /// <summary>
        /// Applies the new loop flag only when the clip is the one now playing, found by matching
        /// its position in the entry's list with AVPro's current index. For other clips, the loop
        /// flag stored on each clip is used the next time UpdatePlayList rebuilds the playlist.
        /// </summary>
        public void SetClipLoop(Guid clipId, bool loop)
        {
            int clipIndex = DataMediaPlayer.PlayList.FindIndex(clip => clip.Id == clipId);

            int oldClipIndex = avProPlaylistMediaPlayer.Playlist.Items.IndexOf(avProPlaylistMediaPlayer.PlaylistItem);

            if ((clipIndex != -1) && (oldClipIndex != -1) && (clipIndex == oldClipIndex))
                avProPlaylistMediaPlayer.CurrentPlayer.Loop = loop;
        }

        /// <summary>
        /// Changes only the current clip's volume; other clips get their stored volume from the
        /// entry when their first frame is ready or when they start.
        /// </summary>
        public void SetClipVolume(Guid clipId, float volume)
        {
            int clipIndex = DataMediaPlayer.PlayList.FindIndex(clip => clip.Id == clipId);

            int oldClipIndex = avProPlaylistMediaPlayer.Playlist.Items.IndexOf(avProPlaylistMediaPlayer.PlaylistItem);

            if ((clipIndex != -1) && (oldClipIndex != -1) && (clipIndex == oldClipIndex))
                avProPlaylistMediaPlayer.CurrentPlayer.AudioVolume = volume;
        }

        /// <summary>
        /// Unsubscribes and removes all listeners before destroying the object, so no data change
        /// or AVPro event reaches a player that is gone. It then removes the texture entry the
        /// constructor reused or created.
        /// </summary>
        public void Close()
        {
            DataMediaPlayer.SettingsChanged -= OnSettingsChanged;
            DataMediaPlayer.PlayListChanged -= OnPlayListChanged;

            avProPlaylistMediaPlayer.Events.RemoveAllListeners();

            Destroy(avProPlaylistMediaPlayer.gameObject);

            DataTexture dataTexture = managerMediaPlayers.ManagerTextures.GetDataTextureSource(DataMediaPlayer.Id);

            if (dataTexture != null)
                managerMediaPlayers.ManagerTextures.Textures.Remove(dataTexture);
        }
    }
}
