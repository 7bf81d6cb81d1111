// Stand-in for RenderHeads AVPro Video's MediaPlayerEvent, ErrorCode, MediaPath/MediaPathType and Windows.VideoApi.
using System;
using System.Collections.Generic;

namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// Keeps listeners in its own list, where AVPro's class derives from UnityEvent, so no listener
    /// set in the Inspector is ever called and there is no RemoveListener.
    /// </summary>
    public class MediaPlayerEvent
    {
        public enum EventType
        {
            FirstFrameReady,
            Started,
            FinishedPlaying,
            Closing,
            Error,
            SubtitleChange,
            Stalled,
            PlaylistItemChanged,
            PlaylistFinished,
        }

        private List<Action<MediaPlayer, EventType, ErrorCode>> listeners = new List<Action<MediaPlayer, EventType, ErrorCode>>();

        public void AddListener(Action<MediaPlayer, EventType, ErrorCode> listener)
        {
            listeners.Add(listener);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(MediaPlayer mediaPlayer, EventType eventType, ErrorCode errorCode)
        {
            foreach (Action<MediaPlayer, EventType, ErrorCode> listener in listeners.ToArray())
                listener(mediaPlayer, eventType, errorCode);
        }
    }

    public enum ErrorCode
    {
        None,
        LoadFailed,
    }

    public enum MediaPathType
    {
        AbsolutePathOrURL,
    }

    public class MediaPath
    {
        public string Path { get; private set; }
        public MediaPathType PathType { get; private set; }

        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }
    }

    public static class Windows
    {
        public enum VideoApi
        {
            MediaFoundation,
            DirectShow,
        }
    }
}
