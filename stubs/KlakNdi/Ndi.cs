// Stand-in for Klak NDI (Klak.Ndi: NdiSender, NdiReceiver, NdiResources, CaptureMethod), including the FrameRates table of
// the fork the project uses. No NDI runtime: the receiver finds no source and has no texture, the sender sends nothing;
// both keep what is set on them.
using System;
using UnityEngine;

namespace Klak.Ndi
{
    public class NdiResources : ScriptableObject
    {
    }

    public enum CaptureMethod
    {
        Texture,
    }

    public class NdiSender : MonoBehaviour
    {
        public static class FrameRates
        {
            public class FrameRateData
            {
                public float FrameRate { get; private set; }

                public FrameRateData(float frameRate)
                {
                    FrameRate = frameRate;
                }
            }

            public static readonly FrameRateData FR_23_976 = new FrameRateData(24000f / 1001f);
            public static readonly FrameRateData FR_24 = new FrameRateData(24);
            public static readonly FrameRateData FR_25 = new FrameRateData(25);
            public static readonly FrameRateData FR_29_97 = new FrameRateData(30000f / 1001f);
            public static readonly FrameRateData FR_30 = new FrameRateData(30);
            public static readonly FrameRateData FR_50 = new FrameRateData(50);
            public static readonly FrameRateData FR_59_94 = new FrameRateData(60000f / 1001f);
            public static readonly FrameRateData FR_60 = new FrameRateData(60);
        }

        public string ndiName;
        public CaptureMethod captureMethod;
        public Texture sourceTexture;
        public FrameRates.FrameRateData FrameRate;

        private NdiResources resources;

        public void SetResources(NdiResources resources)
        {
            this.resources = resources;
        }
    }

    public class NdiReceiver : MonoBehaviour
    {
        public string ndiName;
        public RenderTexture targetTexture;

        public event EventHandler TextureSizeChanged;

        private NdiResources resources;

        public RenderTexture texture { get; private set; }

        public void SetResources(NdiResources resources)
        {
            this.resources = resources;
        }
    }
}
