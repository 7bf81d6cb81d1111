/*
 * Models a multi-channel light fixture driven by byte channel values. SetChannelValue stores each
 * value under a 1-based channel number, and the Set* methods turn chosen channels into colors,
 * dimmers, angles, focus and gobo state. UpdateLights, UpdatePan, UpdateTilt and UpdateGobo then
 * push that state onto HDRP lights, lens materials, hub transforms and the gobo wheel. Initialize
 * must run first because it sizes ChannelValues, Dimmers and Colors. Once Initialized is true,
 * each frame calls the virtual SetValues and UpdateFixture, which are empty here. A coroutine
 * advances the color wheel while its rotation speed is above zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class LightFixture : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance returns the same values unless a subclass overrides the getters.
    /// </summary>
    public static string VendorName;
    public static string DeviceName;
    public static string[] ChannelLabels;

    public byte[] ChannelValues;

    public bool DimmersEnable;

    /// <summary>
    /// Maps an inclusive channel-value range to one wheel color.
    /// </summary>
    public struct ColorFilter
    {
        public Color Color;
        public int MinValue;
        public int MaxValue;

        public ColorFilter(Color color, int minValue, int maxValue)
        {
            Color = color;
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }

    public ColorFilter[] ColorFilters;

    /// <summary>
    /// Total sweep in degrees, centred on zero by SetPan and SetTilt.
    /// </summary>
    public float PanAngle = 360;
    public float TiltAngle = 360;

    [SerializeField] private HDAdditionalLightData[] lightSources;

    [SerializeField] private GameObject[] lightLenses;

    public float OuterAngleMin = 50;
    public float OuterAngleMax = 150;

    public static bool AttachPanEnable;
    public static bool AttachTiltEnable;

    [SerializeField] private Transform attachPan;
    [SerializeField] private Transform attachTilt;

    [SerializeField] private Transform hubPan;
    [SerializeField] private Transform hubTilt;

    public int NumberOfGobos;
    /// <summary>
    /// Inclusive channel range choosing a fixed slot (Index), forward or reverse rotation, or
    /// shake.
    /// </summary>
    public struct Gobo
    {
        public int MinValue;
        public int MaxValue;
        public int Index;
        public bool Rotation;
        public bool ReverseRotation;
        public bool Shake;

        public Gobo(int minValue, int maxValue, int index, bool rotation = false, bool reverseRotation = false, bool shake = false)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            Index = index;
            Rotation = rotation;
            ReverseRotation = reverseRotation;
            Shake = shake;
        }
    }

    public Gobo[] Gobos;

    [SerializeField] private GameObject goboWheel;
    [SerializeField] private Texture goboMap;

    public float[] Dimmers;
    public Color[] Colors;

    /// <summary>
    /// Base intensity, multiplied by dimmer, Strobe and MasterDimmer in UpdateLights.
    /// </summary>
    public float Intensity { get; set; }

    public float MasterDimmer = 1.0f;

    private float focus;

    private int colorWheelId;

    private float colorWheelRotationSpeed;
    private float colorWheelTimer;

    private int goboId;

    private bool goboRotationEnable;
    private float goboRotationSpeed;

    private bool goboShakeEnable;
    private float goboShakeSpeed;

    public float GoboWheelMinRpm = 5;
    public float GoboWheelMaxRpm = 60;

    public float Strobe = 1.0f;

    public float Pan;
    public float Tilt;

    public bool Initialized;

    public virtual string GetVendorName()
    {
        return VendorName;
    }

    public virtual string GetDeviceName()
    {
        return DeviceName;
    }

    public virtual string[] GetChannelLabels()
    {
        return ChannelLabels;
    }

    public void SetChannelValue(int channelNumber, byte value)
    {
        // Channels are 1-based, so channel 1 is index 0. Channel 0, or one past the label count,
        // throws.
        ChannelValues[channelNumber - 1] = value;
    }

    public virtual void Initialize()
    {
        // Sized from the channel labels, which by default are the static ChannelLabels; a null
        // label array throws here.
        ChannelValues = new byte[GetChannelLabels().Length];

        Dimmers = new float[lightSources.Length];
        Colors = new Color[lightSources.Length];

        if (goboWheel != null)
        {
            goboWheel.GetComponent<Renderer>().material.mainTexture = goboMap;
        }

        if (ColorFilters != null && ColorFilters.Length > 0)
        {
            // Started only when filters exist, because the coroutine indexes ColorFilters.
            StartCoroutine(ColorWheelRotation());
        }
    }

    public void SetRGBColor(int colorIndex, int channelNumber)
    {
        // Reads three consecutive channels and scales each 0–255 byte to 0–1. For example, channel
        // 5 reads indices 4, 5 and 6.
        float r = ChannelValues[channelNumber - 1] * 1f / 255;
        float g = ChannelValues[channelNumber + 1 - 1] * 1f / 255;
        float b = ChannelValues[channelNumber + 2 - 1] * 1f / 255;

        Colors[colorIndex] = new Color(r, g, b);
    }

    public void SetRGBWColor(int colorIndex, int channelNumber)
    {
        float r = ChannelValues[channelNumber - 1] * 1f / 255;
        float g = ChannelValues[channelNumber + 1 - 1] * 1f / 255;
        float b = ChannelValues[channelNumber + 2 - 1] * 1f / 255;

        // The fourth channel is added equally to r, g and b, then clamped. For example, r 200 plus
        // w 100 gives 300/255, which clamps to 1.
        r = Mathf.Clamp01(r + ChannelValues[channelNumber + 3 - 1] * 1f / 255);
        g = Mathf.Clamp01(g + ChannelValues[channelNumber + 3 - 1] * 1f / 255);
        b = Mathf.Clamp01(b + ChannelValues[channelNumber + 3 - 1] * 1f / 255);

        Colors[colorIndex] = new Color(r, g, b);
    }

    public void SetColorWheel(int colorIndex, int channelNumber)
    {
        if (ColorFilters != null)
        {
            for (int i = 0; i < ColorFilters.Length; i++)
            {
                // The first filter whose range contains the value wins. If none matches,
                // colorWheelId keeps its previous value, which may have been advanced by the
                // coroutine.
                if (ChannelValues[channelNumber - 1] >= ColorFilters[i].MinValue && ChannelValues[channelNumber - 1] <= ColorFilters[i].MaxValue)
                {
                    colorWheelId = i;
                    break;
                }
            }

            // Values above the last filter's MaxValue give a speed scaled from 0 to 1. For
            // example, with a last MaxValue of 127, a value of 191 gives 64/128 = 0.5.
            if (ChannelValues[channelNumber - 1] <= ColorFilters[ColorFilters.Length - 1].MaxValue)
            {
                colorWheelRotationSpeed = 0;
            }
            else
            {
                colorWheelRotationSpeed = 1 * 1f / (255 - ColorFilters[ColorFilters.Length - 1].MaxValue) * (ChannelValues[channelNumber - 1] - ColorFilters[ColorFilters.Length - 1].MaxValue);
            }

            Colors[colorIndex] = ColorFilters[colorWheelId].Color;
        }
    }

    IEnumerator ColorWheelRotation()
    {
        while (true)
        {
            // The step interval is 0.0125 + 0.9875·(1 − speed) seconds: 12.5 ms at speed 1 and
            // about 0.506 s at speed 0.5. realtimeSinceStartup makes the interval ignore
            // Time.timeScale.
            if (colorWheelRotationSpeed > 0 && Time.realtimeSinceStartup - colorWheelTimer > 12.5f / 1000f + (1 - 12.5f / 1000f) * (1 - colorWheelRotationSpeed))
            {
                if (colorWheelId < ColorFilters.Length - 1)
                {
                    colorWheelId++;
                }
                else
                {
                    colorWheelId = 0;
                }

                colorWheelTimer = Time.realtimeSinceStartup;
            }

            yield return null;
        }
    }

    public void SetDimmer(int dimmerIndex, int channelNumber)
    {
        Dimmers[dimmerIndex] = ChannelValues[channelNumber - 1] * 1f / 255;
    }

    public void SetMasterDimmer(int channelNumber)
    {
        MasterDimmer = ChannelValues[channelNumber - 1] * 1f / 255;
    }

    public void SetPan(int channelNumber)
    {
        // Maps 0–255 linearly onto −PanAngle/2 to +PanAngle/2. With 360, 0 gives −180 and 255
        // gives 180.
        Pan = PanAngle * ChannelValues[channelNumber - 1] * 1f / 255 - PanAngle / 2;
    }

    public void SetPanFine(int channelNumber)
    {
        // Adds up to one coarse step (PanAngle/255), so it must follow SetPan, which overwrites
        // Pan. A second call without SetPan adds again.
        Pan += PanAngle / 255 * ChannelValues[channelNumber - 1] * 1f / 255;
    }

    public void SetTilt(int channelNumber)
    {
        Tilt = TiltAngle * ChannelValues[channelNumber - 1] * 1f / 255 - TiltAngle / 2;
    }

    public void SetTiltFine(int channelNumber)
    {
        // Like SetPanFine, this must follow SetTilt.
        Tilt += TiltAngle / 255 * ChannelValues[channelNumber - 1] * 1f / 255;
    }

    public void SetAttachPan(float angle)
    {
        if (attachPan != null)
        {
            attachPan.localRotation = Quaternion.Euler(0, angle, 0);
        }
    }

    public void SetAttachTilt(float angle)
    {
        if (attachTilt != null)
        {
            attachTilt.localRotation = Quaternion.Euler(angle, 0, 0);
        }
    }

    public void SetGoboWheel(int channelNumber)
    {
        if (Gobos != null)
        {
            for (int i = 0; i < Gobos.Length; i++)
            {
                // The first gobo whose range contains the value is used. With no match, all gobo
                // state stays unchanged.
                if (ChannelValues[channelNumber - 1] >= Gobos[i].MinValue && ChannelValues[channelNumber - 1] <= Gobos[i].MaxValue)
                {
                    if (Gobos[i].ReverseRotation)
                    {
                        // Speed falls from −MaxRpm at MinValue to −MinRpm at MaxValue. For
                        // example, with a range of 0–100, rpm 5–60 and value 25, the result is
                        // −(55·0.75 + 5) = −46.25.
                        goboRotationSpeed = -((GoboWheelMaxRpm - GoboWheelMinRpm) * (((1.0f * Gobos[i].MaxValue) - ChannelValues[channelNumber - 1]) / ((1.0f * Gobos[i].MaxValue) - Gobos[i].MinValue)) + GoboWheelMinRpm);
                    }
                    else if (Gobos[i].Rotation)
                    {
                        // Speed rises linearly from MinRpm at MinValue to MaxRpm at MaxValue.
                        goboRotationSpeed = (GoboWheelMaxRpm - GoboWheelMinRpm) * ((ChannelValues[channelNumber - 1] - (1.0f * Gobos[i].MinValue)) / ((1.0f * Gobos[i].MaxValue) - Gobos[i].MinValue)) + GoboWheelMinRpm;
                    }
                    else
                    {
                        // An Index of 255 or more keeps the previous goboId but still stops
                        // rotation.
                        if (Gobos[i].Index < 255)
                        {
                            goboId = Gobos[i].Index;
                        }

                        goboRotationSpeed = 0;

                        if (Gobos[i].Shake)
                        {
                            goboShakeSpeed = (ChannelValues[channelNumber - 1] - Gobos[i].MinValue) / (Gobos[i].MaxValue - Gobos[i].MinValue);
                        }
                    }

                    // Reverse rotation also counts as rotation enabled.
                    goboRotationEnable = Gobos[i].Rotation || Gobos[i].ReverseRotation;
                    goboShakeEnable = Gobos[i].Shake;

                    break;
                }
            }
        }
    }

    public void SetFocus(int channelNumber)
    {
        focus = ChannelValues[channelNumber - 1] / 255f;
    }

    public void UpdateLights()
    {
        for (int i = 0; i < lightSources.Length; i++)
        {
            if (Colors != null && i < Colors.Length)
            {
                // Color and dimmer are applied only where the matching array has an entry for this
                // source.
                lightSources[i].SetColor(Colors[i], -1);
            }

            if (DimmersEnable && i < Dimmers.Length)
            {
                lightSources[i].SetIntensity(Intensity * Dimmers[i] * Strobe * MasterDimmer);
            }
            else
            {
                // When DimmersEnable is false, the per-source dimmer is ignored.
                lightSources[i].SetIntensity(Intensity * Strobe * MasterDimmer);
            }

            // Linear in focus: with the defaults 50 and 150, a focus of 0.5 gives 100 degrees.
            lightSources[i].GetComponent<Light>().spotAngle = OuterAngleMin + (OuterAngleMax - OuterAngleMin) * focus;

            if (lightLenses != null && i < lightLenses.Length)
            {
                // Reads back the color and intensity set just above, with alpha 0, and scales by
                // intensity/100 to tint the lens.
                Color color = new Color(lightSources[i].color.r, lightSources[i].color.g, lightSources[i].color.b, 0f) * lightSources[i].intensity / 100;
                lightLenses[i].GetComponent<Renderer>().material.SetColor("_UnlitColor", color);
            }
        }
    }

    public void UpdatePan()
    {
        if (hubPan != null)
        {
            hubPan.localRotation = Quaternion.Euler(0, Pan, 0);
        }
    }

    public void UpdateTilt()
    {
        if (hubTilt != null)
        {
            hubTilt.localRotation = Quaternion.Euler(Tilt, 0, 0);
        }
    }

    public void UpdateGobo()
    {
        if (NumberOfGobos > 0)
        {
            // Each gobo gets a 1/NumberOfGobos slice of the texture's x offset. For example,
            // goboId 2 of 4 gives an offset of 0.5.
            float offset = 1f / NumberOfGobos;

            // A stopped wheel is positioned by texture offset, while a turning wheel is rotated
            // instead. When rotation and shake speed are both nonzero, neither branch runs.
            if (goboRotationSpeed == 0)
            {
                goboWheel.GetComponent<Renderer>().material.SetTextureOffset("_BaseColorMap", new Vector2(offset * goboId, 0));
            }
            else if(goboShakeSpeed == 0)
            {
                // rpm × 6 gives degrees per second (360/60). For example, 10 rpm turns 60°/s,
                // scaled by this frame's deltaTime.
                float rot = -Time.deltaTime * goboRotationSpeed * 6;
                goboWheel.transform.Rotate(0, rot, 0);
            }
        }
    }

    /// <summary>
    /// Hook for subclasses to map channels to the Set* calls; it does nothing here.
    /// </summary>
    public virtual void SetValues()
    {

    }

    public virtual void UpdateFixture()
    {
        
    }

    void Update()
    {
        // Nothing in this class sets Initialized, so it must be set externally, after Initialize.
        if (Initialized)
        {
            SetValues();
            UpdateFixture();
        }
    }

}
