/*
 * Keeps a virtual camera's settings in two forms and moves them between a Unity Camera, a scene
 * GameObject and editor parameters. The forms are private cached fields and named entries in the
 * inherited Properties and Settings lists. SetPropertiesFromCamera and SetSettingsFromCamera read
 * a live camera into both. SetObjectProperty and SetObjectSetting copy edited parameters into the
 * cache. UpdateCameraParameters writes the cache back onto a camera. Initialize must run before
 * any parameter getter, because those getters look parameters up by name and cast them to a fixed
 * type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalteTix
{
    public class DataObjectVirtualCamera : DataObject
    {
        /// <summary>
        /// Cached values that UpdateCameraParameters pushes to a Camera. The orientation holds tilt
        /// in x, pan in y and roll in z.
        /// </summary>
        private Vector3 cameraOrientation;
        private Vector3 cameraPosition;
        private float cameraZoom;
        private float cameraFocus;
        private float cameraAperture;
        /// <summary>
        /// The ISO and the other values in this group are kept in the units the Camera uses. The
        /// "shutterSpeed" parameter holds the reciprocal of cameraShutterSpeed.
        /// </summary>
        private int cameraIso;
        private float cameraShutterSpeed;
        private Vector2 cameraSensorSize;

        /// <summary>
        /// Starting values read by Initialize when it creates the ISO, shutter speed and sensor
        /// size parameters. Changing them afterwards does not alter parameters that already exist.
        /// </summary>
        public Vector2 DefaultSensorSize { get; set; }
        public float DefaultShutterSpeed { get; set; }
        public int DefaultIso { get; set; }

        /// <summary>
        /// Starts as Guid.Empty in the constructor and is copied as-is by Clone.
        /// </summary>
        public Guid DataObjectTargetId { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public RenderTexture Thumbnail { get; set; }
        /// <summary>
        /// Raised only through OnThumbnailChanged.
        /// </summary>
        public event EventHandler ThumbnailChanged;

        /// <summary>
        /// The single-axis setters do not write the cached field directly. Each builds a full
        /// vector from the current values of the other two axes and passes it to
        /// SetObjectPropertyRotation, so changing one axis keeps the other two.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public float CameraPan
        {
            get { return cameraOrientation.y; }
            set { Vector3 orientation = new Vector3(CameraTilt, value, CameraRoll); SetObjectPropertyRotation(orientation); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public float CameraTilt
        {
            get { return cameraOrientation.x; }
            set { Vector3 orientation = new Vector3(value, CameraPan, CameraRoll); SetObjectPropertyRotation(orientation); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public float CameraRoll
        {
            get { return cameraOrientation.z; }
            set { Vector3 orientation = new Vector3(CameraTilt, CameraPan, value); SetObjectPropertyRotation(orientation); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public Vector3 CameraOrientation
        {
            get { return cameraOrientation; }
            set { SetObjectPropertyRotation(value); }
        }

        /// <summary>
        /// As with orientation, each single-axis setter rebuilds the whole position from the
        /// current values of the other two axes before calling SetObjectPropertyPosition.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public float CameraPositionX
        {
            get { return cameraPosition.x; }
            set { Vector3 position = new Vector3(value, CameraPositionY, CameraPositionZ); SetObjectPropertyPosition(position); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public float CameraPositionY
        {
            get { return cameraPosition.y; }
            set { Vector3 position = new Vector3(CameraPositionX, value, CameraPositionZ); SetObjectPropertyPosition(position); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public float CameraPositionZ
        {
            get { return cameraPosition.z; }
            set { Vector3 position = new Vector3(CameraPositionX, CameraPositionY, value); SetObjectPropertyPosition(position); }
        }
        [System.Xml.Serialization.XmlIgnore]
        public Vector3 CameraPosition
        {
            get { return cameraPosition; }
            set { SetObjectPropertyPosition(value); }
        }

        /// <summary>
        /// This is the focal length; SetObjectProperty fills it from the "focalLength" parameter.
        /// The setter here writes only the field, not the parameter.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public float CameraZoom
        {
            get { return cameraZoom; }
            set { cameraZoom = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public float CameraFocus
        {
            get { return cameraFocus; }
            set { cameraFocus = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public float CameraAperture
        {
            get { return cameraAperture; }
            set { cameraAperture = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public int CameraIso
        {
            get { return cameraIso; }
            set { cameraIso = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public float CameraShutterSpeed
        {
            get { return cameraShutterSpeed; }
            set { cameraShutterSpeed = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Vector2 CameraSensorSize
        {
            get { return cameraSensorSize; }
            set { cameraSensorSize = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsBeingModified { get; set; }

        /// <summary>
        /// Creates empty Properties and Settings lists; Initialize fills them. Calling Initialize a
        /// second time on the same object would add each entry again.
        /// </summary>
        public DataObjectVirtualCamera() : base()
        {
            IsScalable = false;

            Settings = new List<DataParameter>();
            DefaultSensorSize = new Vector2(36.0f, 24.0f);
            DefaultShutterSpeed = 100.0f;
            DefaultIso = 200;

            Properties = new List<DataParameter>();
            DataObjectTargetId = Guid.Empty;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The numbers are the minimum, maximum and initial value. The shutter speed entry
            // works in reciprocal form, so its default of 100 stands for a camera shutter speed of
            // 1/100 = 0.01.
            Properties.Add(new DataParameterInt("ISO", "iso", 1, 2000, DefaultIso));

            Properties.Add(new DataParameterFloat("Shutter speed", "shutterSpeed", 0.0f, 500.0f, DefaultShutterSpeed));
            Properties.Add(new DataParameterFloat("Aperture", "aperture", 0.7f, 32.0f, 5.6f));
            Properties.Add(new DataParameterFloat("Focal Length", "focalLength", 1.0f, 100.0f, 30.0f));
            Properties.Add(new DataParameterFloat("Focus Distance", "focusDistance", 0.0f, 50.0f, 3.0f));

            // When this flag is true, SetSetting hides the rotation and focus distance parameters
            // from the editor.
            Settings.Add(new DataParameterBoolean("Locked To Target", "lockedToTarget", false));
            Settings.Add(new DataParameterVector2("Sensor Size", "sensorSize", DefaultSensorSize, true, "Width", "Height"));
        }

        /// <summary>
        /// Defaults, target id and cached values are copied after base.Clone. Orientation and
        /// position go through their property setters and so through SetObjectPropertyRotation and
        /// SetObjectPropertyPosition. The remaining values are assigned straight to the clone's
        /// fields.
        /// </summary>
        public override DataItem Clone()
        {
            DataObjectVirtualCamera dataObject = base.Clone() as DataObjectVirtualCamera;
            dataObject.DefaultSensorSize = DefaultSensorSize;
            dataObject.DefaultShutterSpeed = DefaultShutterSpeed;
            dataObject.DefaultIso = DefaultIso;
            dataObject.DataObjectTargetId = DataObjectTargetId;

            dataObject.CameraOrientation = CameraOrientation;
            dataObject.CameraPosition = CameraPosition;
            dataObject.CameraZoom = cameraZoom;
            dataObject.CameraFocus = cameraFocus;
            dataObject.CameraAperture = cameraAperture;
            dataObject.CameraIso = cameraIso;
            dataObject.CameraShutterSpeed = cameraShutterSpeed;
            dataObject.CameraSensorSize = cameraSensorSize;

            return dataObject;
        }

        /// <summary>
        /// The editor visibility is updated before the base method runs. The flag is inverted, so
        /// locking to a target hides "rotation" and "focusDistance" and unlocking shows them again.
        /// </summary>
        public override void SetSetting(DataParameter setting)
        {
            if (setting.Name == "lockedToTarget")
            {

                GetProperty("rotation").ShowOnEditor = !(setting as DataParameterBoolean).Value;
                GetProperty("focusDistance").ShowOnEditor = !(setting as DataParameterBoolean).Value;
            }

            base.SetSetting(setting);
        }

        /// <summary>
        /// Copies the cached camera values into their parameters. Shutter speed is inverted on the
        /// way, so a cached 0.01 becomes 100.
        /// </summary>
        public override void SetPropertiesFromObject()
        {
            base.SetPropertiesFromObject();

            GetPropertyIso().Value = cameraIso;
            GetPropertyShutterSpeed().Value = 1.0f / cameraShutterSpeed;
            GetPropertyAperture().Value = cameraAperture;
            GetPropertyFocalLength().Value = cameraZoom;
            GetPropertyFocusDistance().Value = cameraFocus;
        }

        /// <summary>
        /// Position and rotation come from the camera's local transform. The other values are
        /// written to the parameter and the cached field in one chained assignment, so the two stay
        /// equal.
        /// </summary>
        public void SetPropertiesFromCamera(Camera camera)
        {
            SetPropertyPosition(camera.transform.localPosition);
            SetPropertyRotation(camera.transform.localEulerAngles);

            cameraIso = (GetProperty("iso") as DataParameterInt).Value = camera.iso;
            (GetProperty("shutterSpeed") as DataParameterFloat).Value = 1.0f / camera.shutterSpeed;
            cameraShutterSpeed = camera.shutterSpeed;
            cameraAperture = (GetProperty("aperture") as DataParameterFloat).Value = camera.aperture;
            cameraFocus = (GetProperty("focusDistance") as DataParameterFloat).Value = camera.focusDistance;
            cameraZoom = (GetProperty("focalLength") as DataParameterFloat).Value = camera.focalLength;

            // Puts the GameObject at the cached position and orientation, when a GameObject
            // exists. Without one, only the parameters and fields change.
            if (GameObject != null)
            {
                GameObject.transform.localPosition = cameraPosition;
                GameObject.transform.localEulerAngles = cameraOrientation;
            }
        }

        /// <summary>
        /// Only the sensor size is copied here; it is stored in both the setting and the cache.
        /// </summary>
        public void SetSettingsFromCamera(Camera camera)
        {
            cameraSensorSize = (GetSetting("sensorSize") as DataParameterVector2).Value = camera.sensorSize;
        }

        /// <summary>
        /// A null property is ignored, and the base method is not called for it. Names not listed
        /// below leave the cache unchanged but still reach the base method.
        /// </summary>
        public override void SetObjectProperty(DataParameter property)
        {
            if (property != null)
            {
                switch (property.Name)
                {
                    case "position":
                        cameraPosition = (property as DataParameterVector3).Value;
                        break;
                    case "rotation":
                        // This runs before the cached orientation is taken from the same
                        // parameter.
                        RotationToOrientation(property as DataParameterVector3); // X = tilt, Y = pan, Z = roll
                        cameraOrientation = (property as DataParameterVector3).Value;
                        break;
                    case "aperture":
                        cameraAperture = (property as DataParameterFloat).Value;
                        break;
                    case "focalLength":
                        cameraZoom = (property as DataParameterFloat).Value;
                        break;
                    case "focusDistance":
                        cameraFocus = (property as DataParameterFloat).Value;
                        break;
                    case "shutterSpeed":
                        // Inverts the edited value back to camera units: 250 becomes 0.004.
                        // Because the parameter's range starts at 0.0, a value of 0 gives an
                        // infinite float here.
                        cameraShutterSpeed = 1.0f / (property as DataParameterFloat).Value;
                        break;
                    case "iso":
                        cameraIso = (property as DataParameterInt).Value;
                        break;
                }

                base.SetObjectProperty(property);
            }
        }

        /// <summary>
        /// Only "sensorSize" is cached; every non-null setting is still passed on to the base
        /// method.
        /// </summary>
        public override void SetObjectSetting(DataParameter setting)
        {
            if (setting != null)
            {
                switch (setting.Name)
                {
                    case "sensorSize":
                        cameraSensorSize = (setting as DataParameterVector2).Value;
                        break;
                }

                base.SetObjectSetting(setting);
            }
        }

        /// <summary>
        /// The camera takes the GameObject's world position and rotation, unlike
        /// SetPropertiesFromCamera, which reads local values. Without a GameObject the transform is
        /// left alone. The lens and exposure values always come from the cache, not the parameters.
        /// </summary>
        public void UpdateCameraParameters(Camera camera)
        {
            if (GameObject != null)
            {
                camera.transform.position = GameObject.transform.position;
                camera.transform.rotation = GameObject.transform.rotation;
            }

            camera.aperture = cameraAperture;
            camera.focalLength = cameraZoom;
            camera.focusDistance = cameraFocus;
            camera.iso = cameraIso;
            camera.shutterSpeed = cameraShutterSpeed;
            camera.sensorSize = cameraSensorSize;
        }

        public void OnThumbnailChanged()
        {
            // The event is raised with null arguments; with no subscribers the call does nothing.
            ThumbnailChanged?.Invoke(this, null);
        }

        /// <summary>
        /// The value getters in this group dereference the cast parameter. They therefore need
        /// Initialize to have added an entry with that name and type. The GetProperty... and
        /// GetSetting... variants return the parameter object itself, which can then be changed in
        /// place.
        /// </summary>
        public int GetIso()
        {
            return (GetProperty("iso") as DataParameterInt).Value;
        }

        public DataParameterInt GetPropertyIso()
        {
            return GetProperty("iso") as DataParameterInt;
        }

        /// <summary>
        /// Returns the reciprocal form, for example 100 for a camera shutter speed of 0.01.
        /// </summary>
        public float GetShutterSpeed()
        {
            return (GetProperty("shutterSpeed") as DataParameterFloat).Value;
        }

        public DataParameterFloat GetPropertyShutterSpeed()
        {
            return GetProperty("shutterSpeed") as DataParameterFloat;
        }

        public float GetAperture()
        {
            return (GetProperty("aperture") as DataParameterFloat).Value;
        }

        public DataParameterFloat GetPropertyAperture()
        {
            return GetProperty("aperture") as DataParameterFloat;
        }

        public float GetFocalLength()
        {
            return (GetProperty("focalLength") as DataParameterFloat).Value;
        }

        public DataParameterFloat GetPropertyFocalLength()
        {
            return GetProperty("focalLength") as DataParameterFloat;
        }

        public float GetFocusDistance()
        {
            return (GetProperty("focusDistance") as DataParameterFloat).Value;
        }

        public DataParameterFloat GetPropertyFocusDistance()
        {
            return GetProperty("focusDistance") as DataParameterFloat;
        }

        /// <summary>
        /// Reads the flag that SetSetting uses to show or hide rotation and focus distance.
        /// </summary>
        public bool GetLockedToTarget()
        {
            return (GetSetting("lockedToTarget") as DataParameterBoolean).Value;
        }

        public DataParameterBoolean GetSettingLockedToTarget()
        {
            return GetSetting("lockedToTarget") as DataParameterBoolean;
        }
    }
}
