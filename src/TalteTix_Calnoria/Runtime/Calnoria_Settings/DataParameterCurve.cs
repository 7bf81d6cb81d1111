/*
 * Holds a curve as a list of three-float points (time, value, point id), keeps them sorted by
 * time, and lazily builds a Unity AnimationCurve with cached time and value ranges from them.
 * Value, SetValue, Copy and SetValueWithoutNotify sort the list and set a dirty flag; the Curve
 * and range getters call UpdateCurve, which rebuilds only while that flag is set. Only Value and
 * SetValue notify, through the overridden OnValueChanged, which also rebuilds at once.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    public class DataParameterCurve : DataParameter
    {
        /// <summary>
        /// List containing key points.
        /// </summary>
        [XmlIgnoreAttribute]
        private List<float[]> value;

        [XmlIgnoreAttribute]
        private AnimationCurve curve;

        [XmlIgnoreAttribute]
        private float minTime;
        [XmlIgnoreAttribute]
        private float maxTime;
        [XmlIgnoreAttribute]
        private float minValue;
        [XmlIgnoreAttribute]
        private float maxValue;

        /// <summary>
        /// Set by constructors and every edit path; cleared only at the end of UpdateCurve, so
        /// cached curve and ranges stay valid until the next edit.
        /// </summary>
        private bool curveDirty;

        public List<float[]> Value
        {
            get { return value; }
            set
            {
                // Compares list references, so mutating the current list and assigning it back
                // raises no notification.
                if (this.value != value)
                {
                    this.value = value;
                    SortPoints();
                    OnValueChanged();
                }
            }
        }

        [XmlIgnoreAttribute]
        public AnimationCurve Curve { get { UpdateCurve(); return curve; } }
        [XmlIgnoreAttribute]
        public float MinTime { get { UpdateCurve();  return minTime; } }
        [XmlIgnoreAttribute]
        public float MaxTime { get { UpdateCurve(); return maxTime; } }
        [XmlIgnoreAttribute]
        public float MinValue { get { UpdateCurve(); return minValue; } }
        [XmlIgnoreAttribute]
        public float MaxValue { get { UpdateCurve(); return maxValue; } }

        public DataParameterCurve()
        {
            value = new List<float[]>();
            curveDirty = true;
        }

        public DataParameterCurve(string label, string name, bool showOnEditor = true, string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            value = new List<float[]>();
            curveDirty = true;
        }

        /// <summary>
        /// Rebuilds immediately instead of waiting for a getter, so listeners reading Curve or the
        /// ranges see the new points.
        /// </summary>
        public override void OnValueChanged()
        {
            SortPoints();
            curveDirty = true;
            UpdateCurve();
            base.OnValueChanged();
        }

        public override void Copy(DataParameter dataParameter)
        {
            // Call the base copy method.
            base.Copy(dataParameter);

            // Copy specific attributes.
            value.Clear();
            // Each point is copied into a new array, so later edits to either parameter don't
            // affect the other; points need at least three entries.
            foreach (float[] point in (dataParameter as DataParameterCurve).Value)
            {
                value.Add(new float[] { point[0], point[1], point[2] });
            }
            SortPoints();
            curveDirty = true;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            value.Clear();
            foreach (float[] point in (dataParameter as DataParameterCurve).Value)
            {
                value.Add(new float[] { point[0], point[1], point[2] });
            }
            SortPoints();
            curveDirty = true;
            OnValueChanged();
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value.Clear();
            foreach (float[] point in (dataParameter as DataParameterCurve).Value)
            {
                value.Add(new float[] { point[0], point[1], point[2] });
            }
            curveDirty = true;
            SortPoints();
        }

        public void SortPoints()
        {
            // Orders points by ascending time, which AnimationCurve keys and GetPointIndex
            // positions depend on.
            value.Sort((float[] a, float[] b) => { return a[0] > b[0] ? 1 : -1; });
        }

        private void UpdateCurve()
        {
            if (!curveDirty) return;

            Keyframe[] keys = new Keyframe[value.Count];

            // With no points every range is 0 and the curve has no keys; otherwise the first point
            // seeds the min and max.
            minTime = value.Count > 0 ? value[0][0] : 0;
            minValue = value.Count > 0 ? value[0][1] : 0;
            maxTime = value.Count > 0 ? value[0][0] : 0;
            maxValue = value.Count > 0 ? value[0][1] : 0;

            for (int i = 0; i < value.Count; i++)
            {
                keys[i].time = value[i][0];
                keys[i].value = value[i][1];
                keys[i].inTangent = 0;
                keys[i].outTangent = 0;
                keys[i].inWeight = 0;
                keys[i].outWeight = 0;
                // Keys start flat with zero tangents and weights; points (0,5), (1,3), (2,1) give
                // times 0 to 2 and values 1 to 5.
                keys[i].weightedMode = WeightedMode.Both;

                if (value[i][0] <= minTime) minTime = value[i][0];
                if (value[i][1] <= minValue) minValue = value[i][1];
                if (value[i][0] >= maxTime) maxTime = value[i][0];
                if (value[i][1] >= maxValue) maxValue = value[i][1];
            }
            curve = new AnimationCurve(keys);

            // With two or fewer keys the tangents stay flat at zero.
            if (curve.keys.Length > 2)
            {
                for (int i = 0; i < curve.keys.Length; i++)
                {
                    curve.SmoothTangents(i, 0);
                }
            }

            curveDirty = false;
        }

        /// <summary>
        /// Returns the largest id cast to int, or 0 when there are no points or no id exceeds 0;
        /// ids 1, 4, 2 give 4.
        /// </summary>
        public int GetLastPointId()
        {
            int lastPointId = 0;
            foreach (float[] point in Value)
            {
                if (lastPointId < point[2]) lastPointId = (int)point[2];
            }
            return lastPointId;
        }

        /// <summary>
        /// Returns the position in the time-sorted list, or -1 if no point has that id.
        /// </summary>
        public int GetPointIndex(int pointId)
        {
            return Value.FindIndex((float[] point) => { return point[2] == pointId; });
        }
    }
}
