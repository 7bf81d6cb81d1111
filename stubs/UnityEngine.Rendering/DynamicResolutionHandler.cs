// Stand-in for Unity's UnityEngine.Rendering.DynamicResolutionHandler (SRP Core): keeps the scaler the program sets.
using System;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only stores the scaler; unlike SRP Core, nothing scales any resolution with it.
    /// </summary>
    public enum DynamicResScalePolicyType { ReturnsPercentage, ReturnsMinMaxLerpFactor }

    public class DynamicResolutionHandler
    {
        public static Func<float> scaler { get; private set; }
        public static DynamicResScalePolicyType scalerType { get; private set; }

        public static void SetDynamicResScaler(Func<float> scaler, DynamicResScalePolicyType scalerType = DynamicResScalePolicyType.ReturnsMinMaxLerpFactor)
        {
            DynamicResolutionHandler.scaler = scaler;
            DynamicResolutionHandler.scalerType = scalerType;
        }
    }
}
