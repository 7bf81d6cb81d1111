// Stand-in for RenderHeads AVPro Video's MediaPlayer and its control/info/texture interfaces: a player that opens files
// without decoding them; its clock runs with Time.deltaTime while playing and its texture is a blank RenderTexture.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaControl
    {
        bool IsPlaying();
        bool IsPaused();
        double GetCurrentTime();
        void SeekFast(double time);
        void Stop();
        void CloseMedia();
    }

    public interface IMediaInfo
    {
        int GetVideoWidth();
        int GetVideoHeight();
        float GetVideoFrameRate();
        double GetDuration();
    }

    public interface ITextureProducer
    {
        Texture GetTexture(int index = 0);
    }

    public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo, ITextureProducer
    {
        public bool AutoStart = true;
        public bool Loop;
        public float AudioVolume = 1f;

        // What an opened file reports. Nothing is decoded, so these stay as set; a duration of 0 means unknown (never ends).
        public int VideoWidth = 1920;
        public int VideoHeight = 1080;
        public float VideoFrameRate;
        public double Duration;

        private MediaPlayerEvent events = new MediaPlayerEvent();
        private Queue<KeyValuePair<MediaPlayerEvent.EventType, ErrorCode>> pendingEvents = new Queue<KeyValuePair<MediaPlayerEvent.EventType, ErrorCode>>();
        private string pathToOpen;
        private bool open;
        private bool playing;
        private bool started;
        private double time;
        private RenderTexture texture;

        public MediaPlayerEvent Events { get { return events; } }
        public IMediaControl Control { get { return this; } }
        public IMediaInfo Info { get { return this; } }
        public ITextureProducer TextureProducer { get { return this; } }

        // Opening completes on the next Update, as a real player opens asynchronously: then the events go out.
        protected void OpenMedia(MediaPath mediaPath)
        {
            CloseMedia();
            pathToOpen = mediaPath.Path;
        }

        public void Play()
        {
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        public bool IsPlaying()
        {
            return open && playing;
        }

        public bool IsPaused()
        {
            return !IsPlaying();
        }

        public double GetCurrentTime()
        {
            return time;
        }

        public void SeekFast(double seekTime)
        {
            // The clock lands exactly on the requested time here; AVPro Video's SeekFast may stop
            // at a nearby keyframe instead.
            time = Duration > 0 ? System.Math.Clamp(seekTime, 0, Duration) : System.Math.Max(seekTime, 0);
        }

        public void CloseMedia()
        {
            if (open)
                pendingEvents.Enqueue(new KeyValuePair<MediaPlayerEvent.EventType, ErrorCode>(MediaPlayerEvent.EventType.Closing, ErrorCode.None));

            if (texture != null)
                texture.Release();

            pathToOpen = null;
            open = false;
            started = false;
            playing = false;
            time = 0;
            texture = null;
        }

        public int GetVideoWidth()
        {
            return open ? VideoWidth : 0;
        }

        public int GetVideoHeight()
        {
            return open ? VideoHeight : 0;
        }

        public float GetVideoFrameRate()
        {
            return open ? VideoFrameRate : 0;
        }

        public double GetDuration()
        {
            return open ? Duration : 0;
        }

        public Texture GetTexture(int index = 0)
        {
            return texture;
        }

        protected void Raise(MediaPlayerEvent.EventType eventType)
        {
            pendingEvents.Enqueue(new KeyValuePair<MediaPlayerEvent.EventType, ErrorCode>(eventType, ErrorCode.None));
        }

        // Called when the clock reaches a known duration without looping.
        protected virtual void OnFinished()
        {
            Raise(MediaPlayerEvent.EventType.FinishedPlaying);
        }

        protected virtual void Update()
        {
            if (pathToOpen != null)
            {
                if (File.Exists(pathToOpen))
                {
                    open = true;
                    texture = new RenderTexture(VideoWidth, VideoHeight, 0);
                    if (AutoStart)
                        playing = true;
                    Raise(MediaPlayerEvent.EventType.FirstFrameReady);
                }
                else
                    pendingEvents.Enqueue(new KeyValuePair<MediaPlayerEvent.EventType, ErrorCode>(MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed));

                pathToOpen = null;
            }
            else if (IsPlaying())
            {
                if (!started)
                {
                    started = true;
                    Raise(MediaPlayerEvent.EventType.Started);
                }

                time += Time.deltaTime;

                if (Duration > 0 && time >= Duration)
                {
                    if (Loop)
                        time %= Duration;
                    else
                    {
                        time = Duration;
                        playing = false;
                        OnFinished();
                    }
                }
            }

            for (int count = pendingEvents.Count; count > 0; count--)
            {
                KeyValuePair<MediaPlayerEvent.EventType, ErrorCode> pending = pendingEvents.Dequeue();
                events.Invoke(this, pending.Key, pending.Value);
            }
        }
    }
}
