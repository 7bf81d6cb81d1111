/*
 * Configures tracking read from FreeD data. It adds port and camera id settings, relabels the
 * three rotation parameters as Tilt, Pan and Roll, and appends Zoom and Focus parameters after the
 * six shared ones. Every parameter stays editable and enabled. Each curve gets two points whose
 * first coordinates span one range and whose second span another, such as ±5898240 against ±180
 * for rotations. The accessors read the settings back by name, and GetCameraId narrows the value
 * to a byte.
 */
using System;
using System.Collections.Generic;

namespace TalteTix
{
    public class DataTrackingFreeD : DataTracking
    {
        public static string TrackingType = "FreeD";

        public DataTrackingFreeD() : base()
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = "New FreeD Tracking";

            // Inserting at 2 and then at 3 puts Port before Tracking camera ID. Both go ahead of
            // the settings that were at index 2 or later.
            Settings.Insert(2, new DataParameterInt("Port", "port", 0, int.MaxValue, 0, false, true));
            Settings.Insert(3, new DataParameterInt("Tracking camera ID", "cameraId", 0, 255, 0, false, true));

            TrackingParameter trackingParameter;

            trackingParameter = GetTrackingParameter("positionX");
            trackingParameter.EditEnable = true;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -10, -10, 0 },
                new float[3] { 10, 10, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("positionY");
            trackingParameter.EditEnable = true;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -10, -10, 0 },
                new float[3] { 10, 10, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("positionZ");
            trackingParameter.EditEnable = true;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -10, -10, 0 },
                new float[3] { 10, 10, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("rotationX");
            // Only Label changes; Name stays rotationX, so GetTrackingParameter and other
            // name-based lookups still find this parameter.
            trackingParameter.Label = "Tilt";
            trackingParameter.EditEnable = true;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -5898240, -180, 0 },
                new float[3] { 5898240, 180, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("rotationY");
            trackingParameter.Label = "Pan";
            trackingParameter.EditEnable = true;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -5898240, -180, 0 },
                new float[3] { 5898240, 180, 1 },
            };
            trackingParameter.Enable.Value = true;
            trackingParameter = GetTrackingParameter("rotationZ");
            trackingParameter.Label = "Roll";
            trackingParameter.EditEnable = true;
            trackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { -5898240, -180, 0 },
                new float[3] { 5898240, 180, 1 },
            };
            trackingParameter.Enable.Value = true;

            TrackingParameter zoomTrackingParameter = new TrackingParameter();

            // The range passed to Initialize only seeds a curve that is replaced just below. Index
            // is 6 here because the six base parameters come first, and focus gets 7.
            zoomTrackingParameter.Initialize("Zoom", "zoom", new float[2] { 9.4f, 162 });
            zoomTrackingParameter.Index = TrackingParameters.Count;
            zoomTrackingParameter.EditEnable = true;
            zoomTrackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { 0, 9.4f, 0 },
                new float[3] { 16384, 162, 1 },
            };
            zoomTrackingParameter.Enable.Value = true;
            TrackingParameters.Add(zoomTrackingParameter);

            TrackingParameter focusTrackingParameter = new TrackingParameter();

            focusTrackingParameter.Initialize("Focus", "focus", new float[2] { 0, 10 });
            focusTrackingParameter.Index = TrackingParameters.Count;
            focusTrackingParameter.EditEnable = true;
            // The first coordinate of this curve runs from 1405 to 2048, not from 0, while the
            // second runs from 0 to 10.
            focusTrackingParameter.ResponseCurve.Value = new List<float[]>
            {
                new float[3] { 1405, 0, 0 },
                new float[3] { 2048, 10, 1 },
            };
            focusTrackingParameter.Enable.Value = true;
            TrackingParameters.Add(focusTrackingParameter);
        }

        public override string GetTrackingType()
        {
            return TrackingType;
        }

        public int GetPort()
        {
            // Like the other accessors, this throws NullReferenceException when the port setting
            // is missing or of another type.
            return GetSettingPort().Value;
        }

        public DataParameterInt GetSettingPort()
        {
            return GetSetting("port") as DataParameterInt;
        }

        public byte GetCameraId()
        {
            // The int-to-byte cast is unchecked by default, so only the low 8 bits survive: 256
            // becomes 0 and 300 becomes 44.
            return (byte)GetSettingCameraId().Value;
        }

        public DataParameterInt GetSettingCameraId()
        {
            return GetSetting("cameraId") as DataParameterInt;
        }

        public override DataItem Clone()
        {
            // This only casts the base copy, whose parameter list, including zoom and focus,
            // DataTracking.Clone has already cloned.
            DataTrackingFreeD dataTrackingFreeD = (DataTrackingFreeD)base.Clone();

            return dataTrackingFreeD;
        }
    }
}
