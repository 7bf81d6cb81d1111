// One DeckLink card: its name, capabilities, busy state and display modes (enumerating it gives the output display modes).
using System;
using System.Collections;
using System.Collections.Generic;
using DeckLinkAPI;

namespace Decklink
{
    /// <summary>
    /// Wraps one DeckLink device. The constructor subscribes it to the card's status-change
    /// notifications and Close unsubscribes it, so Close is the counterpart each constructed device
    /// needs.
    /// </summary>
    public class DeckLinkDevice : IDeckLinkNotificationCallback, IEnumerable<IDeckLinkDisplayMode>
    {
        #region Accessors

        public IDeckLink DeckLink { get; private set; }
        public IDeckLinkInput DeckLinkInput { get; private set; }
        public IDeckLinkOutput DeckLinkOutput { get; private set; }
        public string DeviceName { get; private set; }
        public bool SupportsFormatDetection { get; private set; }

        public bool IsBusy
        {
            // Queries the card each time it is read. Any non-zero busy state counts as busy.
            get
            {
                ((IDeckLinkStatus)DeckLink).GetInt(_BMDDeckLinkStatusID.bmdDeckLinkStatusBusy, out long busyState);
                return busyState != 0;
            }
        }

        public IEnumerable<IDeckLinkDisplayMode> InputDisplayModes
        {
            get
            {
                // A card without an input interface gives an empty list. Otherwise each read of
                // the property asks for a new iterator, which is read lazily.
                if (DeckLinkInput == null)
                {
                    return new List<IDeckLinkDisplayMode>();
                }
                DeckLinkInput.GetDisplayModeIterator(out IDeckLinkDisplayModeIterator iterator);
                return ReadDisplayModes(iterator);
            }
        }

        #endregion

        #region Events

        // Raised on the driver's thread
        public event EventHandler<DeckLinkDeviceStatusChangedEventArgs> StatusChanged;

        #endregion

        #region Constructor

        public DeckLinkDevice(IDeckLink deckLink)
        {
            DeckLink = deckLink;
            // The as-casts leave an interface null when the card lacks it, which InputDisplayModes
            // and GetEnumerator check.
            DeckLinkInput = deckLink as IDeckLinkInput;
            DeckLinkOutput = deckLink as IDeckLinkOutput;

            deckLink.GetDisplayName(out string deviceName);
            DeviceName = deviceName;

            ((IDeckLinkProfileAttributes)deckLink).GetFlag(_BMDDeckLinkAttributeID.BMDDeckLinkSupportsInputFormatDetection, out int formatDetection);
            SupportsFormatDetection = formatDetection != 0;

            ((IDeckLinkNotification)deckLink).Subscribe(_BMDNotifications.bmdStatusChanged, this);
        }

        #endregion

        #region Methods

        public void Close()
        {
            ((IDeckLinkNotification)DeckLink).Unsubscribe(_BMDNotifications.bmdStatusChanged, this);
        }

        public bool IsVideoModeSupported(IDeckLinkDisplayMode displayMode, _BMDPixelFormat pixelFormat)
        {
            // Asks the output interface whether the mode's display mode works with the given pixel
            // format. A non-zero answer means it does.
            DeckLinkOutput.DoesSupportVideoMode(displayMode.GetDisplayMode(), pixelFormat, out int supported);
            return supported != 0;
        }

        public IEnumerator<IDeckLinkDisplayMode> GetEnumerator()
        {
            // With no output interface, the enumeration is empty, so a foreach over the device
            // runs zero times.
            if (DeckLinkOutput == null)
            {
                return new List<IDeckLinkDisplayMode>().GetEnumerator();
            }
            DeckLinkOutput.GetDisplayModeIterator(out IDeckLinkDisplayModeIterator iterator);
            return ReadDisplayModes(iterator).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Notify(_BMDNotifications topic, ulong param1, ulong param2)
        {
            // Only status-change topics are forwarded. param1 holds the status item that changed
            // and becomes the event's status ID.
            if (topic == _BMDNotifications.bmdStatusChanged)
            {
                StatusChanged?.Invoke(this, new DeckLinkDeviceStatusChangedEventArgs((_BMDDeckLinkStatusID)param1));
            }
        }

        private static IEnumerable<IDeckLinkDisplayMode> ReadDisplayModes(IDeckLinkDisplayModeIterator iterator)
        {
            // As an iterator method, nothing is read until enumeration starts. Modes are then
            // yielded one by one until Next returns null.
            iterator.Next(out IDeckLinkDisplayMode displayMode);
            while (displayMode != null)
            {
                yield return displayMode;
                iterator.Next(out displayMode);
            }
        }

        #endregion
    }
}
