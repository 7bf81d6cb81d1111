// Stand-in for Blackmagic Design's DeckLink SDK COM interop (namespace DeckLinkAPI): a machine without DeckLink cards, so device discovery never reports one.
using System;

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

    // Discovery keeps the callback it is given; no card arrives on this machine, so it is never called.
    public class CDeckLinkDiscovery
    {
        private IDeckLinkDeviceNotificationCallback deviceNotificationCallback;

        public void InstallDeviceNotifications(IDeckLinkDeviceNotificationCallback deviceNotificationCallback)
        {
            this.deviceNotificationCallback = deviceNotificationCallback;
        }

        public void UninstallDeviceNotifications()
        {
            deviceNotificationCallback = null;
        }
    }
}
