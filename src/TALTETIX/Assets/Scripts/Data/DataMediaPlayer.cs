/*
 * Holds the data for a media player: a group of player settings and an ordered playlist of clips.
 * Each clip is its own DataItem with a file path, a loop flag and a volume. Initialize must run
 * before any getter, because the getters look settings up by key and cast them to the concrete
 * parameter type added there. Changes leave through two events: SettingsChanged after SetSetting,
 * with the changed parameter as sender, and PlayListChanged after each playlist edit. Clips are
 * found by their Id, and reordering works on the list in place.
 */
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TalteTix
{
    public class DataMediaPlayer : DataItem
    {
        /// <summary>
        /// Raised after AddClip, DeleteClip, RestoreClip and SetClipIndex; the sender is the clip
        /// concerned, except in DeleteClip, which sends this player.
        /// </summary>
        public event EventHandler PlayListChanged;

        public event EventHandler SettingsChanged;

        public List<Clip> PlayList { get; set; }

        #region Constructors

        public DataMediaPlayer()
        {
            // The list exists from construction, so the playlist methods work before Initialize;
            // the settings do not.
            PlayList = new List<Clip>();
        }

        public override void Initialize()
        {
            base.Initialize();

            // The stored list value is an index into the enum's names, and GetVideoApi reads it
            // back with a straight cast, so it relies on the enum values matching their
            // declaration order.
            Settings.Add(new DataParameterList("Video Api", "videoApi", new List<string>(Enum.GetNames(typeof(Windows.VideoApi))), 0, false, "", ""));
            Settings.Add(new DataParameterBoolean("Hardware Acceleration", "hardwareAcceleration", true, false));
            Settings.Add(new DataParameterBoolean("Auto Start", "autoStart", false, true));
            Settings.Add(new DataParameterBoolean("Auto Next", "autoNext", true, true));
            Settings.Add(new DataParameterBoolean("Loop", "loop", true, true));
            Settings.Add(new DataParameterList("Transition", "transition", new List<string>(Enum.GetNames(typeof(PlaylistMediaPlayer.Transition))), 0));
            Settings.Add(new DataParameterFloat("Transition Duration", "transitionDuration", 0.1f, 10, 1, true));
        }

        #endregion Constructors

        #region Get & Set

        /// <summary>
        /// Runs the base handling first, then notifies with the parameter as sender.
        /// </summary>
        public override void SetSetting(DataParameter setting)
        {
            base.SetSetting(setting);

            SettingsChanged?.Invoke(setting, null);
        }

        public Windows.VideoApi GetVideoApi()
        {
            // A missing key or a parameter of another type makes the as-cast null, and this line
            // then throws.
            return (Windows.VideoApi)(GetSetting("videoApi") as DataParameterList).Value;
        }

        public DataParameterList GetSettingVideoApi()
        {
            return GetSetting("videoApi") as DataParameterList;
        }

        public bool GetHardwareAcceleration()
        {
            return (GetSetting("hardwareAcceleration") as DataParameterBoolean).Value;
        }

        public DataParameterBoolean GetSettingHardwareAcceleration()
        {
            return GetSetting("hardwareAcceleration") as DataParameterBoolean;
        }

        public bool GetAutoStart()
        {
            return (GetSetting("autoStart") as DataParameterBoolean).Value;
        }

        public DataParameterBoolean GetSettingAutoStart()
        {
            return GetSetting("autoStart") as DataParameterBoolean;
        }

        public bool GetAutoNext()
        {
            return (GetSetting("autoNext") as DataParameterBoolean).Value;
        }

        public DataParameterBoolean GetSettingAutoNext()
        {
            return GetSetting("autoNext") as DataParameterBoolean;
        }

        public bool GetLoop()
        {
            return (GetSetting("loop") as DataParameterBoolean).Value;
        }

        public DataParameterBoolean GetSettingLoop()
        {
            return GetSetting("loop") as DataParameterBoolean;
        }

        public PlaylistMediaPlayer.Transition GetTransition()
        {
            return (PlaylistMediaPlayer.Transition)(GetSetting("transition") as DataParameterList).Value;
        }

        public DataParameterList GetSettingTransition()
        {
            return GetSetting("transition") as DataParameterList;
        }

        public float GetTransitionDuration()
        {
            return (GetSetting("transitionDuration") as DataParameterFloat).Value;
        }

        public DataParameterFloat GetSettingTransitionDuration()
        {
            return GetSetting("transitionDuration") as DataParameterFloat;
        }

        #endregion Get & Set

        #region Play List

        /// <summary>
        /// Creates and initializes a clip, names it after the file name part of the path
        /// ("videos/intro.mp4" gives "intro.mp4"), appends it and notifies.
        /// </summary>
        public Clip AddClip(string filePath)
        {
            var clip = new Clip();

            clip.Initialize();
            clip.GetSettingName().Value = Path.GetFileName(filePath);
            clip.GetSettingFilepath().Value = filePath;
            PlayList.Add(clip);

            PlayListChanged?.Invoke(clip, null);

            return clip;
        }

        public void DeleteClip(Guid clipId)
        {
            // GetClip returns null for an unknown id, List.Remove then removes nothing, and the
            // event still fires.
            PlayList.Remove(GetClip(clipId));

            PlayListChanged?.Invoke(this, null);
        }

        public void RestoreClip(Clip clip, int index)
        {
            // The index must lie between 0 and the list count, or List.Insert throws
            // ArgumentOutOfRangeException.
            PlayList.Insert(index, clip);

            PlayListChanged?.Invoke(clip, null);
        }

        public Clip GetClip(Guid clipId)
        {
            return PlayList.Find(clip => clip.Id == clipId);
        }

        public int GetClipIndex(Guid clipId)
        {
            return PlayList.FindIndex(clip => clip.Id == clipId);
        }

        public void SetClipIndex(Guid clipId, int index)
        {
            var clip = PlayList.Find(clip => clip.Id == clipId);

            // The index counts positions after the clip is removed: moving A to 2 in [A, B, C]
            // gives [B, C] and then [B, C, A].
            PlayList.Remove(clip);
            PlayList.Insert(index, clip);

            PlayListChanged?.Invoke(clip, null);
        }

        #endregion Play List

        #region Clip

        /// <summary>
        /// A playlist entry. Its Initialize adds the filepath, loop and volume settings; the name
        /// setting that AddClip writes comes from the base item.
        /// </summary>
        public class Clip : DataItem
        {
            public Clip() : base()
            { }

            public override void Initialize()
            {
                base.Initialize();

                Settings.Add(new DataParameterString("Filepath", "filepath", "", true));
                Settings.Add(new DataParameterBoolean("Loop", "loop", false, true));
                Settings.Add(new DataParameterFloat("Volume", "volume", 0, 1f, 1f, true));
            }

            #region Get & Set

            /// <summary>
            /// Each getter goes through its GetSetting partner, so it depends on the settings added
            /// in Initialize.
            /// </summary>
            public string GetFilepath()
            {
                return GetSettingFilepath().Value;
            }

            public DataParameterString GetSettingFilepath()
            {
                return GetSetting("filepath") as DataParameterString;
            }

            public bool GetLoop()
            {
                return GetSettingLoop().Value;
            }

            public DataParameterBoolean GetSettingLoop()
            {
                return GetSetting("loop") as DataParameterBoolean;
            }

            public float GetVolume()
            {
                return GetSettingVolume().Value;
            }

            public DataParameterFloat GetSettingVolume()
            {
                return GetSetting("volume") as DataParameterFloat;
            }

            #endregion Get & Set
        }

        #endregion Clip
    }
}
