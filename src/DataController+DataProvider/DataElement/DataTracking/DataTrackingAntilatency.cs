/*
 * Configures tracking fed by Antilatency hardware. After the shared base setup it renames the
 * item, inserts a hardware serial number selection setting and overwrites all six default
 * parameters. Each parameter is enabled, locked through EditEnable, and given a two-point curve
 * whose two coordinates are equal at each end: -100 to 100 for positions and 0 to 360 for
 * rotations. GetHardwareSerialNumber turns the selected list index into the chosen serial string
 * and falls back to an empty string.
 */
using System;
using System.Collections.Generic;

namespace TalteTix
{
    public class DataTrackingAntilatency : DataTracking
    {
        /// <summary>
        /// This is a static field shared by all instances and returned by GetTrackingType, so
        /// assigning it changes the reported type of every Antilatency item.
        /// </summary>
        public static string TrackingType = "Antilatency";

        public DataTrackingAntilatency() : base()
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = "New Antilatency Tracking";

            // Inserting at index 2 shifts every setting previously at index 2 or later back by one
            // place. The list starts with no entries and index 0 selected.
            Settings.Insert(2, new DataParameterList("Hardware serial number", "hardwareSerialNumber", new List<string>(), 0));

            TrackingParameter trackingParameter;

            // These lookups depend on base.Initialize having added these names. A missing name
            // would return null, and the next line would then throw.
            trackingParameter = GetTrackingParameter("positionX");
            trackingParameter.EditEnable = false;
            // Replacing Value discards the curve built by TrackingParameter.Initialize, including
            // its -10..10 or -180..180 range.
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -100, -100, 0 },
                new float[3] { 100, 100, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("positionY");
            trackingParameter.EditEnable = false;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -100, -100, 0 },
                new float[3] { 100, 100, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("positionZ");
            trackingParameter.EditEnable = false;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -100, -100, 0 },
                new float[3] { 100, 100, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("rotationX");
            trackingParameter.EditEnable = false;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { 0, 0, 0 },
                new float[3] { 360, 360, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("rotationY");
            trackingParameter.EditEnable = false;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { 0, 0, 0 },
                new float[3] { 360, 360, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("rotationZ");
            trackingParameter.EditEnable = false;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { 0, 0, 0 },
                new float[3] { 360, 360, 1 },
            };
            trackingParameter.Enable.Value = true;
        }

        public override string GetTrackingType()
        {
            return TrackingType;
        }

        public override DataItem Clone()
        {
            // This only casts the base copy, which already holds cloned tracking parameters. The
            // cast throws InvalidCastException if the base copy is of another type.
            DataTrackingAntilatency dataTrackingAntilatency = (DataTrackingAntilatency)base.Clone();

            return dataTrackingAntilatency;
        }

        public string GetHardwareSerialNumber()
        {
            // The selected serial is returned only when the setting exists and its Value is a
            // valid index into Values. Right after Initialize, Values is empty and Value is 0, so
            // 0 < 0 fails and the result is an empty string.
            DataParameterList dataParameterList = GetSetting("hardwareSerialNumber") as DataParameterList;

            if (dataParameterList != null)
            {
                if (dataParameterList.Value > -1 && dataParameterList.Value < dataParameterList.Values.Count)
                {
                    return dataParameterList.Values[dataParameterList.Value];
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }
    }
}
