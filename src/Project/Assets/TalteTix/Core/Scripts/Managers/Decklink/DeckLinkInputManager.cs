// Captures a DeckLink input into a texture: device, display mode (or its detection), de-interlacing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Decklink;
using DeckLinkAPI;
using UnityEngine;

/// <summary>
/// Captures the selected device's input through driver callbacks. Frames and detected formats
/// arrive on the driver's thread and are kept under frameLock. Update, on the main thread, turns
/// them into a texture or a display mode change.
/// </summary>
public class DeckLinkInputManager : MonoBehaviour, IDeckLinkInputCallback
{
    #region Types

    public enum DeInterlaceModes
    {
        Disable,
        Discard,
        Blend
    }

    #endregion

    #region Attributes

    public DeckLinkManager DeckLinkManager;

    // Capture is allowed
    public bool Enable;

    // Follow the display mode that the card detects on its input
    public bool DisplayModeAuto;

    public DeInterlaceModes DeInterlaceMode;

    #endregion

    #region Accessors

    public List<DeckLinkManager.DisplayModeEntry> DisplayModeList { get; private set; } = new List<DeckLinkManager.DisplayModeEntry>();
    public int DisplayModeIndex { get; private set; } = -1;
    public Texture InputTexture { get { return inputTexture; } }

    #endregion

    #region Events

    public event EventHandler TextureChanged;
    public event EventHandler VideoInputDisplayModeChanged;

    #endregion

    #region Variables

    /// <summary>
    /// Four bytes per pixel in A, R, G, B order, which is the order UpdateTexture unpacks.
    /// </summary>
    private const _BMDPixelFormat pixelFormat = _BMDPixelFormat.bmdFormat8BitARGB;

    private DeckLinkDevice device;
    private bool capturing;
    private Texture2D inputTexture;

    // Filled on the driver's thread, read in Update
    private readonly object frameLock = new object();
    private byte[] frameBytes;
    private int frameWidth;
    private int frameHeight;
    private int frameRowBytes;
    private bool frameArrived;
    private IDeckLinkDisplayMode detectedDisplayMode;

    #endregion

    #region Methods

    public void SetDevice(DeckLinkDevice deckLinkDevice)
    {
        // Stops on the old device first, because StopCapture talks to whichever device is
        // currently set.
        StopCapture();

        device = deckLinkDevice;
        DisplayModeList.Clear();
        if (device != null)
        {
            foreach (IDeckLinkDisplayMode displayMode in device.InputDisplayModes)
            {
                DisplayModeList.Add(new DeckLinkManager.DisplayModeEntry(displayMode));
            }
        }
        // Picks the first mode of the new device, or -1 when the device has no modes or is null,
        // which keeps StartCapture from starting.
        DisplayModeIndex = DisplayModeList.Count > 0 ? 0 : -1;

        StartCapture();
    }

    public void SetDisplayMode(string displayModeName)
    {
        int index = DisplayModeList.FindIndex(entry => entry.ToString() == displayModeName);
        // An unknown name or the mode already chosen changes nothing. While capture is stopped,
        // the choice is only stored for the next start.
        if (index > -1 && index != DisplayModeIndex)
        {
            DisplayModeIndex = index;
            if (capturing)
            {
                StartCapture();
            }
        }
    }

    public void StartCapture()
    {
        // Stopping first lets this method restart capture with a new mode.
        StopCapture();
        if (!Enable || device == null || DisplayModeIndex < 0)
        {
            return;
        }

        device.DeckLinkInput.SetCallback(this);
        device.DeckLinkInput.EnableVideoInput(DisplayModeList[DisplayModeIndex].displayMode.GetDisplayMode(), pixelFormat,
            DisplayModeAuto && device.SupportsFormatDetection ? _BMDVideoInputFlags.bmdVideoInputEnableFormatDetection : _BMDVideoInputFlags.bmdVideoInputFlagDefault);
        device.DeckLinkInput.StartStreams();
        capturing = true;
    }

    public void StopCapture()
    {
        if (!capturing)
        {
            return;
        }

        // Teardown runs in the reverse order of StartCapture: streams, then input, then callback.
        device.DeckLinkInput.StopStreams();
        device.DeckLinkInput.DisableVideoInput();
        device.DeckLinkInput.SetCallback(null);
        capturing = false;
    }

    public void VideoInputFormatChanged(IDeckLinkDisplayMode newDisplayMode)
    {
        lock (frameLock)
        {
            // Runs on the driver's thread. Only the newest detected mode is kept, and Update
            // applies it.
            detectedDisplayMode = newDisplayMode;
        }
    }

    public void VideoInputFrameArrived(IDeckLinkVideoInputFrame videoFrame)
    {
        if (videoFrame == null)
        {
            return;
        }

        lock (frameLock)
        {
            frameWidth = videoFrame.GetWidth();
            frameHeight = videoFrame.GetHeight();
            frameRowBytes = videoFrame.GetRowBytes();
            // The buffer is reused while the frame size stays the same. For example, 7680 row
            // bytes and 1080 rows give 8,294,400 bytes.
            if (frameBytes == null || frameBytes.Length != frameRowBytes * frameHeight)
            {
                frameBytes = new byte[frameRowBytes * frameHeight];
            }
            videoFrame.GetBytes(out IntPtr buffer);
            Marshal.Copy(buffer, frameBytes, 0, frameBytes.Length);
            // A frame that Update has not read yet is overwritten, so only the latest frame is
            // shown.
            frameArrived = true;
        }
    }

    // ARGB rows from top to bottom into the texture's rows from bottom to top, one field doubled or both blended when de-interlacing
    private void UpdateTexture()
    {
        if (inputTexture == null || inputTexture.width != frameWidth || inputTexture.height != frameHeight)
        {
            inputTexture = new Texture2D(frameWidth, frameHeight, TextureFormat.ARGB32, false);
            // A new texture object replaces the old one when the frame size changes, so listeners
            // must rebind to it.
            TextureChanged?.Invoke(this, EventArgs.Empty);
        }

        bool deInterlace = DeInterlaceMode != DeInterlaceModes.Disable
            && DisplayModeList[DisplayModeIndex].displayMode.GetFieldDominance() != _BMDFieldDominance.bmdProgressiveFrame;
        Color32[] pixels = new Color32[frameWidth * frameHeight];
        for (int y = 0; y < frameHeight; y++)
        {
            int rowA = frameHeight - 1 - y;
            int rowB = rowA;
            if (deInterlace)
            {
                // Clearing the low bit maps rows 2k and 2k+1 to the even row 2k. Discard repeats
                // that row, and Blend averages it with row 2k+1, clamped at the last row. For
                // example, with 1080 rows, texture row 0 reads source rows 1078 and 1079.
                rowA &= ~1;
                rowB = DeInterlaceMode == DeInterlaceModes.Blend ? Math.Min(rowA + 1, frameHeight - 1) : rowA;
            }
            for (int x = 0; x < frameWidth; x++)
            {
                int a = rowA * frameRowBytes + x * 4;
                int b = rowB * frameRowBytes + x * 4;
                // Averaging a row with itself leaves it unchanged, so one formula serves every
                // mode. Source bytes A, R, G, B become Color32 r, g, b, a.
                pixels[y * frameWidth + x] = new Color32((byte)((frameBytes[a + 1] + frameBytes[b + 1]) / 2), (byte)((frameBytes[a + 2] + frameBytes[b + 2]) / 2),
                    (byte)((frameBytes[a + 3] + frameBytes[b + 3]) / 2), (byte)((frameBytes[a] + frameBytes[b]) / 2));
            }
        }
        inputTexture.SetPixels32(pixels);
        inputTexture.Apply();
    }

    #endregion

    #region Behaviors

    private void Update()
    {
        IDeckLinkDisplayMode displayMode;
        lock (frameLock)
        {
            displayMode = detectedDisplayMode;
            detectedDisplayMode = null;
            if (frameArrived)
            {
                frameArrived = false;
                // The conversion stays inside the lock so the driver thread cannot rewrite
                // frameBytes or the frame size while it is being read.
                UpdateTexture();
            }
        }

        if (displayMode != null && DisplayModeAuto)
        {
            displayMode.GetName(out string displayModeName);
            // Called outside the lock, since SetDisplayMode may restart capture through the
            // driver. The event is raised even when the name matches the current mode.
            SetDisplayMode(displayModeName);
            VideoInputDisplayModeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private void OnDestroy()
    {
        StopCapture();
    }

    #endregion
}
