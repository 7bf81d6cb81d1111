// Keeps the list of DeckLink cards of the machine (discovery), and reports arrivals, removals and status changes on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Decklink;
using DeckLinkAPI;
using UnityEngine;

/// <summary>
/// Receives device arrival and removal notifications from the driver and keeps DeviceList in step.
/// Every callback is queued and run in Update, so the list and events only change on the main
/// thread.
/// </summary>
public class DeckLinkManager : MonoBehaviour, IDeckLinkDeviceNotificationCallback
{
    #region Types

    /// <summary>
    /// Pairs a label with a value; used for the device list and the pixel format list.
    /// </summary>
    public struct StringObjectPair<T>
    {
        public string Name;
        public T Value;

        public StringObjectPair(string name, T value)
        {
            Name = name;
            Value = value;
        }
    }

    public struct DisplayModeEntry
    {
        public IDeckLinkDisplayMode displayMode;

        public DisplayModeEntry(IDeckLinkDisplayMode displayMode)
        {
            this.displayMode = displayMode;
        }

        public override string ToString()
        {
            // Asks the driver for the name on each call. The input manager's SetDisplayMode
            // matches modes by this text.
            displayMode.GetName(out string name);
            return name;
        }
    }

    #endregion

    #region Accessors

    // Pixel formats that the input and output managers convert from and to textures
    public static List<StringObjectPair<_BMDPixelFormat>> BmdPixelFormatList { get; } = new List<StringObjectPair<_BMDPixelFormat>>()
    {
        new StringObjectPair<_BMDPixelFormat>("8-bit ARGB", _BMDPixelFormat.bmdFormat8BitARGB),
        new StringObjectPair<_BMDPixelFormat>("8-bit BGRA", _BMDPixelFormat.bmdFormat8BitBGRA)
    };

    public List<StringObjectPair<DeckLinkDevice>> DeviceList { get; private set; } = new List<StringObjectPair<DeckLinkDevice>>();

    #endregion

    #region Events

    public event EventHandler DeviceListChanged;
    public event EventHandler DeviceRemoved;
    public event EventHandler<DeckLinkDeviceStatusChangedEventArgs> DeviceStatusChanged;
    public event EventHandler DeviceBusyStateChanged;

    #endregion

    #region Variables

    private CDeckLinkDiscovery deckLinkDiscovery;

    // The driver calls back on its own threads: the work is done in Update
    private ConcurrentQueue<Action> pendingActions = new ConcurrentQueue<Action>();

    #endregion

    #region Methods

    public List<StringObjectPair<DeckLinkDevice>> GetCaptureDeviceList()
    {
        // The capture and playback lists are filtered from DeviceList on each call, so their
        // indexes differ from DeviceList indexes.
        return DeviceList.FindAll(device => device.Value.DeckLinkInput != null);
    }

    public List<StringObjectPair<DeckLinkDevice>> GetPlaybackDeviceList()
    {
        return DeviceList.FindAll(device => device.Value.DeckLinkOutput != null);
    }

    public DeckLinkDevice GetCaptureDevice(int deviceIndex)
    {
        List<StringObjectPair<DeckLinkDevice>> captureDeviceList = GetCaptureDeviceList();
        // The index points into the capture list, and any out-of-range index gives null.
        return deviceIndex > -1 && deviceIndex < captureDeviceList.Count ? captureDeviceList[deviceIndex].Value : null;
    }

    public void DeckLinkDeviceArrived(IDeckLink deckLink)
    {
        // The device is wrapped and listed on the main thread, and the device's own status events
        // also go through the queue.
        pendingActions.Enqueue(() =>
        {
            DeckLinkDevice device = new DeckLinkDevice(deckLink);
            device.StatusChanged += OnDeviceStatusChanged;
            DeviceList.Add(new StringObjectPair<DeckLinkDevice>(device.DeviceName, device));
            DeviceListChanged?.Invoke(this, EventArgs.Empty);
        });
    }

    public void DeckLinkDeviceRemoved(IDeckLink deckLink)
    {
        pendingActions.Enqueue(() =>
        {
            // Devices are matched by the driver's object reference, so an unknown device changes
            // nothing.
            int index = DeviceList.FindIndex(device => device.Value.DeckLink == deckLink);
            if (index > -1)
            {
                // The handler is removed before Close so the closing device's status events no
                // longer reach this manager. DeviceRemoved fires before DeviceListChanged.
                DeviceList[index].Value.StatusChanged -= OnDeviceStatusChanged;
                DeviceList[index].Value.Close();
                DeviceList.RemoveAt(index);
                DeviceRemoved?.Invoke(this, EventArgs.Empty);
                DeviceListChanged?.Invoke(this, EventArgs.Empty);
            }
        });
    }

    private void OnDeviceStatusChanged(object obj, DeckLinkDeviceStatusChangedEventArgs args)
    {
        pendingActions.Enqueue(() =>
        {
            DeviceStatusChanged?.Invoke(obj, args);
            // A busy-status change raises both events, the general one first.
            if (args.StatusId == _BMDDeckLinkStatusID.bmdDeckLinkStatusBusy)
            {
                DeviceBusyStateChanged?.Invoke(obj, EventArgs.Empty);
            }
        });
    }

    #endregion

    #region Behaviors

    private void Awake()
    {
        deckLinkDiscovery = new CDeckLinkDiscovery();
        deckLinkDiscovery.InstallDeviceNotifications(this);
    }

    private void Update()
    {
        while (pendingActions.TryDequeue(out Action action))
        {
            // Drains the whole queue each frame, including actions queued while draining.
            action();
        }
    }

    private void OnDestroy()
    {
        // Notifications are removed before the devices are closed. Queued actions that have not
        // run yet are dropped, since Update stops with the component.
        deckLinkDiscovery.UninstallDeviceNotifications();
        foreach (StringObjectPair<DeckLinkDevice> device in DeviceList)
        {
            device.Value.Close();
        }
    }

    #endregion
}
