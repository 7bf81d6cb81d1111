/*
 * Holds the data for a camera dolly: a path of waypoints and a cart that travels along it. At
 * runtime these are linked to a CinemachineSmoothPath and a custom dolly cart component.
 * Initialize builds five default waypoints parented to this dolly and adds cart properties and
 * grouped settings. Parameter changes are routed by name to the path or the cart, and the rest go
 * to DataObject; SetSettingsFromObject reads the path resolution back from the component.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Cinemachine;

namespace TalteTix
{
    public class DataObjectDolly : DataObject
    {
        public List<DataObjectDollyWayPoint> WayPoints { get; set; }

        [XmlIgnore]
        public CinemachineDollyCartCustom CinemachineDollyCartCustom;

        [XmlIgnore]
        public CinemachineSmoothPath CinemachineSmoothPath;

        public DataObjectDolly() : base()
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            IsScalable = false;
            GetPropertyScale().ShowOnEditor = false;

            // Default path: five points one unit apart along Z, from z = 1 to z = 5, all with zero
            // roll.
            WayPoints = new List<DataObjectDollyWayPoint>()
            {
                new DataObjectDollyWayPoint("Point 1", new Vector3(0,0,1), 0),
                new DataObjectDollyWayPoint("Point 2", new Vector3(0,0,2), 0),
                new DataObjectDollyWayPoint("Point 3", new Vector3(0,0,3), 0),
                new DataObjectDollyWayPoint("Point 4", new Vector3(0,0,4), 0),
                new DataObjectDollyWayPoint("Point 5", new Vector3(0,0,5), 0)
            };

            foreach (var wayPoint in WayPoints)
            {
                // Initialize writes the constructor's name, position and roll into the waypoint;
                // each waypoint is then linked to this dolly through its parent id setting.
                wayPoint.Initialize();
                wayPoint.GetSettingParentId().Value = Id;
            }

            Properties.Add(new DataParameterFloat("Travel Position", "travelPosition", 0f, 1f, 0));
            Properties.Add(new DataParameterFloat("Speed", "speed", -2, 2, 0.05f));

            // Each parameter after a group entry carries that group's key ("dolly" or "cart") as
            // its last argument.
            Settings.Add(new DataParameterGroup("Dolly", "dolly"));
            Settings.Add(new DataParameterInt("Resolution", "resolution", 1, 100, 14, true, true, "dolly"));
            Settings.Add(new DataParameterGroup("Cart", "cart"));
            Settings.Add(new DataParameterBoolean("Orientation", "banking", true, true, "cart"));
            Settings.Add(new DataParameterBoolean("Loop", "loop", false, true, "cart"));
            Settings.Add(new DataParameterVector3("Rotation", "rotation", new Vector3(4f, 0f, 0f), "cart"));
        }

        /// <summary>
        /// Reads the resolution from the path component before the base reads the shared settings.
        /// </summary>
        public override void SetSettingsFromObject()
        {
            (GetSetting("resolution") as DataParameterInt).Value = CinemachineSmoothPath.m_Resolution;

            base.SetSettingsFromObject();
        }

        public override void SetObjectProperty(DataParameter property)
        {
            // Does nothing unless a property is given and the GameObject exists. travelPosition
            // and speed return even when the cart component is absent, so they never reach the
            // base.
            if (property != null && GameObject != null)
            {
                switch (property.Name)
                {
                    case "travelPosition":
                        if (CinemachineDollyCartCustom != null)
                            CinemachineDollyCartCustom.m_Position = (property as DataParameterFloat).Value;

                        return;

                    case "speed":
                        if (CinemachineDollyCartCustom != null)
                            CinemachineDollyCartCustom.m_Speed = (property as DataParameterFloat).Value;

                        return;
                }

                base.SetObjectProperty(property);
            }
        }

        public override void SetObjectSetting(DataParameter setting)
        {
            if (setting != null && GameObject != null)
            {
                switch (setting.Name)
                {
                    // "banking", labelled Orientation, drives the cart's Bank flag; "loop" drives
                    // the path's looped flag; "rotation" and any other name go to DataObject.
                    case "resolution":
                        CinemachineSmoothPath.m_Resolution = (setting as DataParameterInt).Value;

                        return;
                    case "banking":
                        CinemachineDollyCartCustom.Bank = (setting as DataParameterBoolean).Value;

                        return;
                    case "loop":
                        CinemachineSmoothPath.m_Looped = (setting as DataParameterBoolean).Value;

                        return;
                }

                base.SetObjectSetting(setting);
            }
        }

        public override DataItem Clone()
        {
            var dataPath = base.Clone() as DataObjectDolly;

            return dataPath;
        }

        #region Get & Set

        public float GetSpeed()
        {
            return (GetProperty("speed") as DataParameterFloat).Value;
        }

        #endregion Get & Set

    }
}
