// Stand-in for RenderHeads AVPro Video's PlaylistMediaPlayer and MediaPlaylist: plays the playlist items one after the other
// on itself (it is its own current player), moving on when an item of known duration ends; transitions and progress
// times are kept as set and not drawn.
using System.Collections.Generic;

namespace RenderHeads.Media.AVProVideo
{
    public enum ProgressMode
    {
        BeforeFinish,
    }

    public class MediaPlaylist
    {
        public class MediaItem
        {
            public MediaPath mediaPath;
            public ProgressMode progressMode;
            public float progressTimeSeconds;
            public bool loop;
        }

        public List<MediaItem> Items { get; private set; } = new List<MediaItem>();
    }

    public class PlaylistMediaPlayer : MediaPlayer
    {
        public enum Transition
        {
            None,
            Fade,
        }

        public enum PlaylistLoopMode
        {
            None,
            Loop,
        }

        public bool AutoProgress = true;
        public PlaylistLoopMode LoopMode;
        public Transition DefaultTransition;
        public float DefaultTransitionDuration;
        public bool AutoCloseVideo = true;

        private MediaPlaylist playlist = new MediaPlaylist();

        public MediaPlaylist Playlist { get { return playlist; } }
        public int PlaylistIndex { get; private set; } = -1;
        public MediaPlaylist.MediaItem PlaylistItem { get; private set; }
        public MediaPlayer CurrentPlayer { get { return this; } }

        public bool JumpToItem(int index)
        {
            if (index < 0 || index >= playlist.Items.Count)
                return false;

            PlaylistIndex = index;
            PlaylistItem = playlist.Items[index];
            Loop = PlaylistItem.loop;
            // The same player reopens, so the previous item is closed before the next one is
            // opened; AVPro Video's playlist player opens the next item in a second player.
            OpenMedia(PlaylistItem.mediaPath);
            Raise(MediaPlayerEvent.EventType.PlaylistItemChanged);
            return true;
        }

        public bool NextItem()
        {
            if (PlaylistIndex + 1 < playlist.Items.Count)
                return JumpToItem(PlaylistIndex + 1);

            return LoopMode == PlaylistLoopMode.Loop && JumpToItem(0);
        }

        public bool PrevItem()
        {
            if (PlaylistIndex > 0)
                return JumpToItem(PlaylistIndex - 1);

            return LoopMode == PlaylistLoopMode.Loop && JumpToItem(playlist.Items.Count - 1);
        }

        protected override void OnFinished()
        {
            base.OnFinished();

            if (AutoProgress)
            {
                if (NextItem())
                    Play();
                else
                    Raise(MediaPlayerEvent.EventType.PlaylistFinished);
            }
        }
    }
}
