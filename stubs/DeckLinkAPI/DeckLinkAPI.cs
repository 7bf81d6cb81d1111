// Stand-in for Blackmagic Design's DeckLink SDK COM interop (namespace DeckLinkAPI): a machine with one DeckLink card that has
// one input and no output. Discovery reports the card; once its streams start, the input gives blank (opaque black) frames
// of the display mode it was enabled with, at that mode's frame rate, on its own thread as the driver does.
using System;
using System.Collections.Generic;
using System.Threading;

namespace DeckLinkAPI
{
    public enum _BMDPixelFormat { bmdFormat8BitARGB, bmdFormat8BitBGRA }
    public enum _BMDFieldDominance { bmdLowerFieldFirst, bmdProgressiveFrame }
    public enum _BMDDisplayMode { }
    public enum _BMDDeckLinkStatusID { bmdDeckLinkStatusBusy }
    public enum _BMDDeckLinkAttributeID { BMDDeckLinkSupportsInputFormatDetection }
    public enum _BMDNotifications { bmdStatusChanged }
    public enum _BMDVideoInputFlags { bmdVideoInputFlagDefault, bmdVideoInputEnableFormatDetection }
    public enum _BMDVideoOutputFlags { bmdVideoOutputFlagDefault }
    public enum _BMDFrameFlags { bmdFrameFlagDefault }

    public interface IDeckLink
    {
        void GetDisplayName(out string displayName);
    }

    public interface IDeckLinkProfileAttributes
    {
        void GetFlag(_BMDDeckLinkAttributeID cfgID, out int value);
    }

    public interface IDeckLinkStatus
    {
        void GetInt(_BMDDeckLinkStatusID statusID, out long value);
    }

    public interface IDeckLinkNotificationCallback
    {
        void Notify(_BMDNotifications topic, ulong param1, ulong param2);
    }

    public interface IDeckLinkNotification
    {
        void Subscribe(_BMDNotifications topic, IDeckLinkNotificationCallback theCallback);
        void Unsubscribe(_BMDNotifications topic, IDeckLinkNotificationCallback theCallback);
    }

    public interface IDeckLinkDeviceNotificationCallback
    {
        void DeckLinkDeviceArrived(IDeckLink deckLinkDevice);
        void DeckLinkDeviceRemoved(IDeckLink deckLinkDevice);
    }

    public interface IDeckLinkDisplayMode
    {
        void GetName(out string name);
        _BMDDisplayMode GetDisplayMode();
        int GetWidth();
        int GetHeight();
        void GetFrameRate(out long frameDuration, out long timeScale);
        _BMDFieldDominance GetFieldDominance();
    }

    public interface IDeckLinkDisplayModeIterator
    {
        void Next(out IDeckLinkDisplayMode deckLinkDisplayMode);
    }

    public interface IDeckLinkVideoFrame
    {
        int GetWidth();
        int GetHeight();
        int GetRowBytes();
        void GetBytes(out IntPtr buffer);
    }

    public interface IDeckLinkVideoInputFrame : IDeckLinkVideoFrame
    {
    }

    public interface IDeckLinkMutableVideoFrame : IDeckLinkVideoFrame
    {
    }

    public interface IDeckLinkInputCallback
    {
        void VideoInputFormatChanged(IDeckLinkDisplayMode newDisplayMode);
        void VideoInputFrameArrived(IDeckLinkVideoInputFrame videoFrame);
    }

    public interface IDeckLinkInput
    {
        void GetDisplayModeIterator(out IDeckLinkDisplayModeIterator iterator);
        void SetCallback(IDeckLinkInputCallback theCallback);
        void EnableVideoInput(_BMDDisplayMode displayMode, _BMDPixelFormat pixelFormat, _BMDVideoInputFlags flags);
        void DisableVideoInput();
        void StartStreams();
        void StopStreams();
    }

    public interface IDeckLinkOutput
    {
        void GetDisplayModeIterator(out IDeckLinkDisplayModeIterator iterator);
        void DoesSupportVideoMode(_BMDDisplayMode displayMode, _BMDPixelFormat pixelFormat, out int supported);
        void EnableVideoOutput(_BMDDisplayMode displayMode, _BMDVideoOutputFlags flags);
        void DisableVideoOutput();
        void CreateVideoFrame(int width, int height, int rowBytes, _BMDPixelFormat pixelFormat, _BMDFrameFlags flags, out IDeckLinkMutableVideoFrame outFrame);
        void DisplayVideoFrameSync(IDeckLinkVideoFrame theFrame);
    }

    // Discovery keeps the callback it is given and tells it of the machine's card.
    public class CDeckLinkDiscovery
    {
        private IDeckLinkDeviceNotificationCallback deviceNotificationCallback;

        public void InstallDeviceNotifications(IDeckLinkDeviceNotificationCallback deviceNotificationCallback)
        {
            this.deviceNotificationCallback = deviceNotificationCallback;
            deviceNotificationCallback.DeckLinkDeviceArrived(new CaptureCard());
        }

        public void UninstallDeviceNotifications()
        {
            deviceNotificationCallback = null;
        }
    }

    // One display mode of the card: name, size, frame rate (frameDuration / timeScale frames a second) and field dominance.
    class DisplayMode : IDeckLinkDisplayMode
    {
        private readonly string name;
        private readonly int width, height;
        private readonly long frameDuration, timeScale;
        private readonly _BMDFieldDominance fieldDominance;
        public readonly _BMDDisplayMode Mode;

        public DisplayMode(int index, string name, int width, int height, long frameDuration, long timeScale, _BMDFieldDominance fieldDominance)
        {
            // Modes here are numbered 0 to 5 by their place in the list, unlike the SDK, whose
            // display mode values are four-character codes.
            Mode = (_BMDDisplayMode)index;
            this.name = name;
            this.width = width;
            this.height = height;
            this.frameDuration = frameDuration;
            this.timeScale = timeScale;
            this.fieldDominance = fieldDominance;
        }

        public void GetName(out string name) { name = this.name; }
        public _BMDDisplayMode GetDisplayMode() { return Mode; }
        public int GetWidth() { return width; }
        public int GetHeight() { return height; }
        public void GetFrameRate(out long frameDuration, out long timeScale) { frameDuration = this.frameDuration; timeScale = this.timeScale; }
        public _BMDFieldDominance GetFieldDominance() { return fieldDominance; }
    }

    class DisplayModeIterator : IDeckLinkDisplayModeIterator
    {
        private readonly IEnumerator<DisplayMode> modes;

        public DisplayModeIterator(IEnumerable<DisplayMode> modes) { this.modes = modes.GetEnumerator(); }

        public void Next(out IDeckLinkDisplayMode deckLinkDisplayMode) { deckLinkDisplayMode = modes.MoveNext() ? modes.Current : null; }
    }

    // A frame with no picture: every pixel black and opaque, in the pixel format the input was enabled with
    class BlankFrame : IDeckLinkVideoInputFrame
    {
        private readonly int width, height;
        private readonly byte[] bytes;

        public BlankFrame(int width, int height, _BMDPixelFormat pixelFormat)
        {
            this.width = width;
            this.height = height;
            bytes = GC.AllocateArray<byte>(width * height * 4, pinned: true);
            int alpha = pixelFormat == _BMDPixelFormat.bmdFormat8BitARGB ? 0 : 3;
            for (int i = alpha; i < bytes.Length; i += 4) bytes[i] = 255;
        }

        public int GetWidth() { return width; }
        public int GetHeight() { return height; }
        public int GetRowBytes() { return width * 4; }
        public void GetBytes(out IntPtr buffer) { buffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(bytes, 0); }
    }

    // The card: one input with no signal on it, no format detection; it is busy while its input streams.
    class CaptureCard : IDeckLink, IDeckLinkInput, IDeckLinkProfileAttributes, IDeckLinkStatus, IDeckLinkNotification
    {
        private static readonly DisplayMode[] displayModes =
        {
            new DisplayMode(0, "NTSC", 720, 486, 1001, 30000, _BMDFieldDominance.bmdLowerFieldFirst),
            new DisplayMode(1, "PAL", 720, 576, 1000, 25000, _BMDFieldDominance.bmdLowerFieldFirst),
            new DisplayMode(2, "720p50", 1280, 720, 1000, 50000, _BMDFieldDominance.bmdProgressiveFrame),
            new DisplayMode(3, "1080i50", 1920, 1080, 1000, 25000, _BMDFieldDominance.bmdLowerFieldFirst),
            new DisplayMode(4, "1080p25", 1920, 1080, 1000, 25000, _BMDFieldDominance.bmdProgressiveFrame),
            new DisplayMode(5, "1080p50", 1920, 1080, 1000, 50000, _BMDFieldDominance.bmdProgressiveFrame)
        };

        private readonly object streamLock = new object();
        private readonly List<IDeckLinkNotificationCallback> statusCallbacks = new List<IDeckLinkNotificationCallback>();
        private IDeckLinkInputCallback inputCallback;
        private DisplayMode enabledMode;
        private BlankFrame frame;
        private Timer streams;

        /// <summary>
        /// This is a fixed name, where a real device reports its own model name.
        /// </summary>
        public void GetDisplayName(out string displayName) { displayName = "DeckLink stand-in"; }

        /// <summary>
        /// Every attribute reads 0 here, whatever cfgID asks for, where a real card answers each
        /// attribute for itself.
        /// </summary>
        public void GetFlag(_BMDDeckLinkAttributeID cfgID, out int value) { value = 0; }

        /// <summary>
        /// Any statusID gives the busy value here: 1 while the timer runs, else 0.
        /// </summary>
        public void GetInt(_BMDDeckLinkStatusID statusID, out long value) { lock (streamLock) value = streams != null ? 1 : 0; }

        /// <summary>
        /// The topic is not kept, and only busy changes are ever sent, from StartStreams and
        /// StopStreams.
        /// </summary>
        public void Subscribe(_BMDNotifications topic, IDeckLinkNotificationCallback theCallback) { lock (streamLock) statusCallbacks.Add(theCallback); }

        public void Unsubscribe(_BMDNotifications topic, IDeckLinkNotificationCallback theCallback) { lock (streamLock) statusCallbacks.Remove(theCallback); }

        public void GetDisplayModeIterator(out IDeckLinkDisplayModeIterator iterator) { iterator = new DisplayModeIterator(displayModes); }

        public void SetCallback(IDeckLinkInputCallback theCallback) { lock (streamLock) inputCallback = theCallback; }

        public void EnableVideoInput(_BMDDisplayMode displayMode, _BMDPixelFormat pixelFormat, _BMDVideoInputFlags flags)
        {
            lock (streamLock)
            {
                enabledMode = Array.Find(displayModes, mode => mode.Mode == displayMode) ?? throw new ArgumentException("display mode not supported");
                frame = new BlankFrame(enabledMode.GetWidth(), enabledMode.GetHeight(), pixelFormat);
            }
        }

        public void DisableVideoInput() { lock (streamLock) enabledMode = null; }

        public void StartStreams()
        {
            lock (streamLock)
            {
                if (enabledMode == null || streams != null) return;
                enabledMode.GetFrameRate(out long frameDuration, out long timeScale);
                // The period is truncated to whole milliseconds. NTSC's 1001 / 30000 gives 33 ms,
                // about 30.3 frames a second rather than 29.97, while PAL's 1000 / 25000 gives
                // exactly 40 ms.
                int period = (int)(1000 * frameDuration / timeScale);
                // Each tick passes the same BlankFrame object built by EnableVideoInput, rather
                // than a separate frame for each arrival as the SDK does.
                streams = new Timer(_ => { lock (streamLock) inputCallback?.VideoInputFrameArrived(frame); }, null, period, period);
            }
            NotifyBusyChanged();
        }

        public void StopStreams()
        {
            lock (streamLock)
            {
                if (streams == null) return;
                streams.Dispose();
                streams = null;
            }
            NotifyBusyChanged();
        }

        private void NotifyBusyChanged()
        {
            IDeckLinkNotificationCallback[] callbacks;
            lock (streamLock) callbacks = statusCallbacks.ToArray();
            foreach (IDeckLinkNotificationCallback callback in callbacks) callback.Notify(_BMDNotifications.bmdStatusChanged, (ulong)_BMDDeckLinkStatusID.bmdDeckLinkStatusBusy, 0);
        }
    }
}
