// Plays a render texture out of a DeckLink output: device, display mode, pixel format, status.
using System;
using System.Runtime.InteropServices;
using Decklink;
using DeckLinkAPI;
using UnityEngine;

/// <summary>
/// Copies OutputTexture into a DeckLink video frame on each LateUpdate and shows it on the chosen
/// device. Set the device, mode and pixel format first; StartPlayback then allocates the frame and
/// the buffers they need.
/// </summary>
public class DeckLinkOutputManager : MonoBehaviour
{
    #region Attributes

    public DeckLinkManager DeckLinkManager;

    public RenderTexture OutputTexture;

    #endregion

    #region Accessors

    public DeckLinkDevice DeckLinkOutputDevice { get; private set; }
    public IDeckLinkDisplayMode DeckLinkDisplayMode { get; private set; }
    public _BMDPixelFormat BMDPixelFormat { get; set; } = _BMDPixelFormat.bmdFormat8BitBGRA;
    /// <summary>
    /// Text for the UI: "No device", "No display mode", "Playing &lt;mode&gt;" or "Stopped".
    /// </summary>
    public string Status { get; private set; } = "No device";

    #endregion

    #region Variables

    private bool playing;
    private IDeckLinkMutableVideoFrame videoFrame;
    private Texture2D readTexture;
    private byte[] frameBytes;

    #endregion

    #region Methods

    public void SetDevice(DeckLinkDevice deckLinkDevice)
    {
        // Each setter stops playback, so StartPlayback must be called again before the new value
        // is used.
        StopPlayback();
        DeckLinkOutputDevice = deckLinkDevice;
    }

    public void SetDisplayMode(IDeckLinkDisplayMode displayMode)
    {
        StopPlayback();
        DeckLinkDisplayMode = displayMode;
    }

    public void SetPixelFormat(_BMDPixelFormat pixelFormat)
    {
        StopPlayback();
        BMDPixelFormat = pixelFormat;
    }

    public void StartPlayback()
    {
        StopPlayback();
        if (DeckLinkOutputDevice == null)
        {
            Status = "No device";
            return;
        }
        if (DeckLinkDisplayMode == null)
        {
            Status = "No display mode";
            return;
        }

        int width = DeckLinkDisplayMode.GetWidth();
        int height = DeckLinkDisplayMode.GetHeight();
        DeckLinkOutputDevice.DeckLinkOutput.EnableVideoOutput(DeckLinkDisplayMode.GetDisplayMode(), _BMDVideoOutputFlags.bmdVideoOutputFlagDefault);
        // Row bytes of width × 4 mean four bytes per pixel, which holds for both listed 8-bit
        // formats. frameBytes uses the same layout; for example, 1920 × 1080 gives 8,294,400
        // bytes.
        DeckLinkOutputDevice.DeckLinkOutput.CreateVideoFrame(width, height, width * 4, BMDPixelFormat, _BMDFrameFlags.bmdFrameFlagDefault, out videoFrame);
        // readTexture is sized to the display mode, not to OutputTexture.
        readTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        frameBytes = new byte[width * height * 4];
        playing = true;

        DeckLinkDisplayMode.GetName(out string displayModeName);
        Status = "Playing " + displayModeName;
    }

    public void StopPlayback()
    {
        if (!playing)
        {
            return;
        }

        DeckLinkOutputDevice.DeckLinkOutput.DisableVideoOutput();
        playing = false;
        Status = "Stopped";
    }

    // Texture rows from bottom to top into frame rows from top to bottom, in the frame's byte order
    private void SendFrame()
    {
        // ReadPixels reads the active render texture, so OutputTexture is swapped in and the
        // previous one restored.
        RenderTexture previousRenderTexture = RenderTexture.active;
        RenderTexture.active = OutputTexture;
        // A smaller output texture fills only the lower-left part of readTexture, and the rest
        // keeps its earlier content.
        readTexture.ReadPixels(new Rect(0, 0, Mathf.Min(readTexture.width, OutputTexture.width), Mathf.Min(readTexture.height, OutputTexture.height)), 0, 0);
        RenderTexture.active = previousRenderTexture;

        int width = readTexture.width;
        int height = readTexture.height;
        Color32[] pixels = readTexture.GetPixels32();
        bool bgra = BMDPixelFormat == _BMDPixelFormat.bmdFormat8BitBGRA;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Texture row 0 is the bottom and frame row 0 is the top, hence the flip.
                Color32 pixel = pixels[(height - 1 - y) * width + x];
                int i = (y * width + x) * 4;
                // BGRA stores b, g, r, a; any other format gets the ARGB order a, r, g, b.
                frameBytes[i] = bgra ? pixel.b : pixel.a;
                frameBytes[i + 1] = bgra ? pixel.g : pixel.r;
                frameBytes[i + 2] = bgra ? pixel.r : pixel.g;
                frameBytes[i + 3] = bgra ? pixel.a : pixel.b;
            }
        }

        videoFrame.GetBytes(out IntPtr buffer);
        Marshal.Copy(frameBytes, 0, buffer, frameBytes.Length);
        // Shown at once on the main thread, without scheduling.
        DeckLinkOutputDevice.DeckLinkOutput.DisplayVideoFrameSync(videoFrame);
    }

    #endregion

    #region Behaviors

    private void LateUpdate()
    {
        // Runs only between StartPlayback and StopPlayback, and only while a texture is assigned.
        if (playing && OutputTexture != null)
        {
            SendFrame();
        }
    }

    private void OnDestroy()
    {
        StopPlayback();
    }

    #endregion
}
