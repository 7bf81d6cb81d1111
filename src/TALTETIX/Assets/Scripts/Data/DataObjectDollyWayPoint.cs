/*
 * Stores one point of a dolly path: the constructor keeps a name, a position and a roll, and
 * Initialize copies them into the inherited parameters.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    public class DataObjectDollyWayPoint : DataObject
    {
        private string name;

        private Vector3 position;

        private float roll;

        public DataObjectDollyWayPoint() : base()
        {
        }

        public DataObjectDollyWayPoint(string name, Vector3 position, float roll)
        {
            this.name = name;
            this.position = position;
            this.roll = roll;
        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = name;
            GetPropertyPosition().Value = position;
            // Roll is the Z rotation; X and Y are hidden and locked, so only the roll can be
            // edited.
            GetPropertyRotation().Value = new Vector3(0, 0, roll);
            GetPropertyRotation().ShowX = false;
            GetPropertyRotation().ShowY = false;
            GetPropertyScale().ShowOnEditor = false;

            XRotationLocked = true;
            YRotationLocked = true;

            IsScalable = false;

        }
    }
}
