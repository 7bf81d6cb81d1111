// Stand-in for RenderHeads AVPro DeckLink (DeckLinkManager, Device, DeckLinkInput, DeckLinkOutput): no DeckLink card is
// found, so there is no device, no mode and no texture; the inputs and outputs keep what is set on them.
using UnityEngine;

namespace RenderHeads.Media.AVProDeckLink
{
    public class DeviceMode
    {
        public string ModeDescription { get; private set; }
        public string PixelFormatDescription { get; private set; }
    }

    public class Device
    {
        public string Name { get; private set; }
        public bool IsInputBusy { get; private set; }
        public bool IsOutputBusy { get; private set; }
        public bool SupportsInputModeAutoDetection { get; private set; }
        public DeviceMode[] InputModes { get; private set; } = new DeviceMode[0];
        public DeviceMode[] OutputModes { get; private set; } = new DeviceMode[0];
        public int NumInputModes { get { return InputModes.Length; } }
        public int NumOutputModes { get { return OutputModes.Length; } }
        public long DroppedInputSignalCount { get; private set; }
        public string HealthStatus { get; private set; }
    }

    public class DeckLinkManager : MonoBehaviour
    {
        private Device[] devices = new Device[0];

        public int NumDevices { get { return devices.Length; } }

        public Device GetDeviceByDeviceIndex(int index)
        {
            return index >= 0 && index < devices.Length ? devices[index] : null;
        }

        public Device GetDeviceByName(string name)
        {
            return System.Array.Find(devices, device => device.Name == name);
        }
    }

    public class DeckLinkInput : MonoBehaviour
    {
        public int DeviceIndex = -1;
        public int ModeIndex = -1;
        public bool _autoDetectMode;
        public bool _autoDeinterlace;
        public float _audioVolume = 1f;
        public int _modeIndex = -1;

        public bool Initialized { get; private set; }
        public Device Device { get; private set; }
        public Texture OutputTexture { get; private set; }

        private void Start()
        {
            Initialized = true;
        }

        // Looks for the device at DeviceIndex; there is none, so the input does not start.
        public bool Begin(bool delayResourceCreationUntilFramesStart)
        {
            DeckLinkManager manager = FindObjectOfType<DeckLinkManager>();
            Device = manager != null ? manager.GetDeviceByDeviceIndex(DeviceIndex) : null;
            return Device != null;
        }

        public void StopInput()
        {
            Device = null;
        }
    }

    public class DeckLinkOutput : MonoBehaviour
    {
        public int DeviceIndex = -1;
        public int ModeIndex = -1;

        public Device Device { get; private set; }

        private Texture sourceTexture;
        private Texture secondTexture;

        public void SetSourceTexture(Texture texture, Texture second)
        {
            sourceTexture = texture;
            secondTexture = second;
        }

        // Looks for the device at DeviceIndex; there is none, so the output does not start.
        public bool Begin(bool delayResourceCreationUntilFramesStart)
        {
            DeckLinkManager manager = FindObjectOfType<DeckLinkManager>();
            Device = manager != null ? manager.GetDeviceByDeviceIndex(DeviceIndex) : null;
            return Device != null;
        }

        public void StopOutput()
        {
            Device = null;
        }
    }
}
