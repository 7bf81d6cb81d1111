/*
 * Defines the shared base for tracking data items. It adds an object-id setting, a delay setting
 * and six tracking parameters for position and rotation on X, Y and Z, each with an enable flag
 * and a response curve. Subclasses call base.Initialize first, look parameters up by Name through
 * GetTrackingParameter to adjust them, may append more, and supply a type string through
 * GetTrackingType. Clone copies the base item and then rebuilds the parameter list from
 * per-parameter copies, so the copy's curves and enable flags are separate objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TalteTix
{
    public abstract class DataTracking : DataItem
    {
        /// <summary>
        /// Each entry's Index is set to its list position when it is added, so the first six are 0
        /// to 5 and any subclass additions continue from 6.
        /// </summary>
        public List<TrackingParameter> TrackingParameters;

        /// <summary>
        /// The list is created here rather than in Initialize, so it exists before Initialize or
        /// Clone touch it.
        /// </summary>
        public DataTracking()
        {
            TrackingParameters = new List<TrackingParameter>();
        }

        /// <summary>
        /// Subclasses rely on the names positionX through rotationZ existing as soon as they call
        /// GetTrackingParameter after base.Initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            GetSettingEnable().ShowOnEditor = false;
            Settings.Add(new DataParameterGuid("Object Id", "dataObjectId", Guid.Empty, false));
            Settings.Add(new DataParameterInt("Delay", "delay", 0, 10, 0));

            // Each curve starts from the range given here; for example, Position X gets points {0,
            // -10, 0} and {1, 10, 1}. Index is read from Count before Add, so it equals the
            // parameter's position in the list.
            TrackingParameter trackingParameter = new TrackingParameter();
            trackingParameter.Initialize("Position X", "positionX", new float[2] { -10, 10 });
            trackingParameter.Index = TrackingParameters.Count;
            TrackingParameters.Add(trackingParameter);
            trackingParameter = new TrackingParameter();
            trackingParameter.Initialize("Position Y", "positionY", new float[2] { -10, 10 });
            trackingParameter.Index = TrackingParameters.Count;
            TrackingParameters.Add(trackingParameter);
            trackingParameter = new TrackingParameter();
            trackingParameter.Initialize("Position Z", "positionZ", new float[2] { -10, 10 });
            trackingParameter.Index = TrackingParameters.Count;
            TrackingParameters.Add(trackingParameter);
            trackingParameter = new TrackingParameter();
            trackingParameter.Initialize("Rotation X", "rotationX", new float[2] { -180, 180 });
            trackingParameter.Index = TrackingParameters.Count;
            TrackingParameters.Add(trackingParameter);
            trackingParameter = new TrackingParameter();
            trackingParameter.Initialize("Rotation Y", "rotationY", new float[2] { -180, 180 });
            trackingParameter.Index = TrackingParameters.Count;
            TrackingParameters.Add(trackingParameter);
            trackingParameter = new TrackingParameter();
            trackingParameter.Initialize("Rotation Z", "rotationZ", new float[2] { -180, 180 });
            trackingParameter.Index = TrackingParameters.Count;
            TrackingParameters.Add(trackingParameter);
        }

        public Guid GetDataObjectId()
        {
            // Throws NullReferenceException if GetSetting yields nothing of type DataParameterGuid
            // for dataObjectId, because the as cast then gives null.
            return GetSettingDataObjectId().Value;
        }

        public DataParameterGuid GetSettingDataObjectId()
        {
            return GetSetting("dataObjectId") as DataParameterGuid;
        }

        public DataParameterInt GetSettingDelay()
        {
            return GetSetting("delay") as DataParameterInt;
        }

        public int GetDelay()
        {
            // Unlike GetSettingDelay, which returns null when the setting is missing or of another
            // type, this throws NullReferenceException in that case.
            return (GetSetting("delay") as DataParameterInt).Value;
        }

        public TrackingParameter GetTrackingParameter(string name)
        {
            // Returns the first parameter whose Name matches exactly, case-sensitively, or null
            // when none matches. Label is not searched, so relabelled parameters are still found
            // by name.
            return TrackingParameters.Find(trackingParameter => trackingParameter.Name == name);
        }

        public abstract string GetTrackingType();

        /// <summary>
        /// Clears the copy's list and refills it with TrackingParameter.Clone results in the same
        /// order, so each Index still matches its list position.
        /// </summary>
        public override DataItem Clone()
        {
            DataTracking dataTracking = base.Clone() as DataTracking;

            dataTracking.TrackingParameters.Clear();

            foreach (TrackingParameter trackingParameter in TrackingParameters)
            {
                TrackingParameter trackingParameterClone = trackingParameter.Clone();

                dataTracking.TrackingParameters.Add(trackingParameterClone);
            }

            return dataTracking;
        }

        /// <summary>
        /// One tracked channel: Name is the lookup key, Label the display text and Index its list
        /// position. TrackingValue is excluded from XML serialization by XmlIgnore.
        /// </summary>
        public class TrackingParameter
        {
            public int Index { get; set; }
            public string Label { get; set; }
            public string Name { get; set; }
            public DataParameterBoolean Enable { get; set; }
            public DataParameterCurve ResponseCurve { get; set; }
            public bool EditEnable { get; set; }
            public bool ShowContent { get; set; }
            [XmlIgnore] public float TrackingValue { get; set; }

            /// <summary>
            /// EditEnable defaults to true; the other properties stay null, zero or false until
            /// Initialize or Clone fills them.
            /// </summary>
            public TrackingParameter()
            {
                EditEnable = true;
            }

            public void Initialize(string label, string name, float[] objectRange)
            {
                Label = label;
                Name = name;
                ResponseCurve = new DataParameterCurve("Response curve", "responseCurve");
                Enable = new DataParameterBoolean("Enable", "enable", false);
                List<float[]> value = new List<float[]>();
                // Each curve point is a three-float array: the first two entries are its
                // coordinates and the third is a point id, the same layout AddResponseCurvePoint
                // writes. The defaults use ids 0 and 1.
                value.Add(new float[3] { 0, objectRange[0], 0 });
                value.Add(new float[3] { 1, objectRange[1], 1 });
                ResponseCurve.Value = value;
            }

            public int AddResponseCurvePoint(float[] point)
            {
                // The new id is one above the last point id, for example 2 when GetLastPointId
                // returns 1. The point is appended at the end of the list rather than sorted into
                // it.
                int id = ResponseCurve.GetLastPointId() + 1;

                ResponseCurve.Value.Add(new float[3] { point[0], point[1], id });
                // Value is changed in place rather than reassigned, so the change notice is raised
                // explicitly.
                ResponseCurve.OnValueChanged();

                return id;
            }

            public void DeleteResponseCurvePoint(int pointId)
            {
                // List.RemoveAt throws ArgumentOutOfRangeException if the position found for the
                // id lies outside the list, such as -1.
                ResponseCurve.Value.RemoveAt(ResponseCurve.GetPointIndex(pointId));
                ResponseCurve.OnValueChanged();
            }

            public TrackingParameter Clone()
            {
                // TrackingValue is not copied, so the copy starts at 0. The curve and the enable
                // parameter are cloned, so the copy does not share them.
                TrackingParameter trackingParameter = new TrackingParameter();

                trackingParameter.Index = Index;
                trackingParameter.ShowContent = ShowContent;
                trackingParameter.Label = Label;
                trackingParameter.Name = Name;
                trackingParameter.ResponseCurve = ResponseCurve.Clone() as DataParameterCurve;
                trackingParameter.Enable = Enable.Clone() as DataParameterBoolean;
                trackingParameter.EditEnable = EditEnable;

                return trackingParameter;
            }
        }
    }
}
