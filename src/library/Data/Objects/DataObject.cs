/*
 * Keeps a scene object's transform as named data parameters ("position", "rotation", "scale") plus
 * a "parentId" setting, and syncs them with a Unity GameObject in both directions. Data to object:
 * SetProperty stores a value through the base class, then SetObjectProperty writes it to the
 * GameObject's local transform. Object to data: SetPropertiesFromObject, SetPropertyTransform and
 * related methods read the transform back. The IsMovable, IsOrientable and IsScalable flags must
 * be set before Initialize, because Initialize only creates the parameters whose flag is true;
 * DataObjectTarget clears two of them in its constructor for this reason. Animation ids are a
 * plain list, and each change to it raises AnimationListChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalteTix
{
	/// <summary>
	/// Data ancêtre des objets 3D de la scène : position, rotation, scale, parent, layer, animations.
	/// </summary>
	[Serializable]
    public class DataObject: DataItem
    {
        //Properties
        public bool IsMovable { get; set; }
        /// <summary>
        /// Read by Initialize and by every transform method. Setting this to true after Initialize
        /// leaves no "rotation" parameter for GetPropertyRotation to find.
        /// </summary>
        public bool IsOrientable { get; set; }
        public bool IsScalable { get; set; }
		//Locks axes
		public bool XAxisLocked { get; set; }
		public bool YAxisLocked { get; set; }
		public bool ZAxisLocked { get; set; }
		public bool XRotationLocked { get; set; }
		public bool YRotationLocked { get; set; }
		public bool ZRotationLocked { get; set; }
		public bool XScaleLocked { get; set; }
		public bool YScaleLocked { get; set; }
		public bool ZScaleLocked { get; set; }
        public bool Imported { get; set; }
        public bool Deleted { get; set; }
        public DataParameterLayerMask LayerMask { get; set; }
        public List<Guid> AnimationIds { get; set; }
    
        public DataObject() {
            IsMovable = true;
            IsOrientable = true;
            IsScalable = true;

            // The mask starts at 15. UpdateGameObjectLayer adds 10 to its Value to choose a Unity
            // layer.
            LayerMask = new DataParameterLayerMask("Layer Mask", "layerMask", (UnityEngine.LayerMask)15);
            AnimationIds = new List<Guid>();
		}

		public event EventHandler AnimationListChanged;

		[System.Xml.Serialization.XmlIgnore]
		public GameObject GameObject { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public bool ShowChildren { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public SelectableObject SelectableObject { get; set; }

		/// <summary>
		/// Runs after the constructor and any subclass constructor, so their flag values decide
		/// which transform parameters exist. Scale defaults to one so an object is not collapsed to
		/// zero size.
		/// </summary>
		public override void Initialize()
        {
            base.Initialize();
            
            Settings.Add(new DataParameterGuid("Parent Id", "parentId", Guid.Empty));

            if(IsMovable) {
                Properties.Add(new DataParameterVector3("Position", "position", Vector3.zero));
            }

            if(IsOrientable) {
                Properties.Add(new DataParameterVector3("Rotation", "rotation", Vector3.zero));
            }

            if(IsScalable) {
                Properties.Add(new DataParameterVector3("Scale", "scale", Vector3.one));
            }
        }

        /// <summary>
        /// Copies the capability flags so the clone exposes the same transform parameters. The
        /// layer mask and animation ids are copied into the clone's own members.
        /// </summary>
        public override DataItem Clone() {
            DataObject clone = base.Clone() as DataObject;
            clone.IsMovable = IsMovable;
            clone.IsOrientable = IsOrientable;
            clone.IsScalable = IsScalable;
            clone.LayerMask.Copy(LayerMask);
            clone.AnimationIds.AddRange(AnimationIds);
            return clone;
        }

		//Override Game methods
		public override void SetProperty(DataParameter property)
        {
            if(property != null) {

                //If property rotation, turn angle between -180 and 180
                if(property.Name == "rotation")
                {
                    // Rewrites the caller's parameter before it is stored. For example, (270, 90,
                    // 360) becomes (-90, 90, 0).
                    RotationToOrientation(property as DataParameterVector3);
                }

                // The order matters: the value is stored first, then pushed to the GameObject.
                base.SetProperty(property);
                SetObjectProperty(property);
		    }
	    }

		/// <summary>
		/// Subtracts 360 once from any component above 180. Values at or below 180, including ones
		/// below -180 such as -270, are left as they are, and 540 becomes 180.
		/// </summary>
		public void RotationToOrientation(DataParameterVector3 propertyRotation)
		{
			if(propertyRotation != null)
			{
				Vector3 valueRotation = propertyRotation.Value;
				float valueRotationX = (valueRotation.x > 180) ? valueRotation.x - 360 : valueRotation.x;
				float valueRotationY = (valueRotation.y > 180) ? valueRotation.y - 360 : valueRotation.y;
				float valueRotationZ = (valueRotation.z > 180) ? valueRotation.z - 360 : valueRotation.z;
				propertyRotation.Value = new Vector3(valueRotationX, valueRotationY, valueRotationZ);
		    }
	    }

		public override void ResetProperty(string propertyName)
        {
            base.ResetProperty(propertyName);
            // After the base reset, the restored value is pushed back so the GameObject matches
            // the data.
            SetObjectProperty(GetProperty(propertyName));
	    }

        public override void SetSetting(DataParameter setting)
        {
            base.SetSetting(setting);
            if(setting != null) {
                // Reads the stored setting back by name and applies that copy, not the argument.
                SetObjectSetting(GetSetting(setting.Name));
		    }
	    }

		public override void ResetSetting(string settingName)
        {
            base.ResetSetting(settingName);
            SetObjectSetting(GetSetting(settingName));
	    }

        /// <summary>
        /// Re-applies every stored property. Useful after a GameObject is attached.
        /// </summary>
        public void UpdateObjectProperties()
        {
            foreach(DataParameter property in Properties) {
                SetObjectProperty(property);
		    }
	    }
        
        /// <summary>
        /// Does nothing when no GameObject is attached. Only the three transform names have an
        /// effect, and each is written in local space; rotation is treated as Euler degrees. The
        /// parameter is cast to DataParameterVector3, so these names must carry that type.
        /// </summary>
        public virtual void SetObjectProperty(DataParameter property)
        {
            //Set GameObject property
            if(property != null && GameObject != null)
            {
                switch(property.Name)
                {
                    case "position":
                        if(IsMovable) {
                            GameObject.transform.localPosition = (property as DataParameterVector3).Value;
		                }
		                break;
                    case "rotation":
                        if(IsOrientable) {
                            GameObject.transform.localRotation = Quaternion.Euler((property as DataParameterVector3).Value);
		                }
		                break;
                    case "scale":
                        if(IsScalable) {
                            GameObject.transform.localScale = (property as DataParameterVector3).Value;
		                }
		                break;
		        }
		    }
	    }

        /// <summary>
        /// Adds the parameter's value to the stored value and applies the sum to the GameObject
        /// only; the stored data stays unchanged. Example: stored position (1,0,0) and parameter
        /// (0,2,0) give a localPosition of (1,2,0).
        /// </summary>
        public virtual void SetObjectPropertyRelative(DataParameter property)
        {
            if(property != null)
            {
                switch(property.Name)
                {
                    case "position":
                        if(IsMovable) {
                            SetObjectPropertyPosition((property as DataParameterVector3).Value + GetPosition());
		                }
		                break;
                    case "rotation":
                        if(IsOrientable) {
                            SetObjectPropertyRotation((property as DataParameterVector3).Value +  GetRotation());
		                }
		                break;
                    case "scale":
                        if(IsScalable) {
                            SetObjectPropertyScale((property as DataParameterVector3).Value + GetScale());
		                }
		                break;
		        }
		    }
	    }
        
        /// <summary>
        /// Captures the current transform as both Value and DefaultValue, so a later ResetProperty
        /// returns to it. Parented objects use local values. Root objects use world position,
        /// eulerAngles and lossyScale. Values are assigned directly rather than through
        /// SetProperty, so rotations stay in Unity's 0 to 360 range.
        /// </summary>
        public virtual void SetPropertiesFromObject()
        {
            if(GameObject != null)
            {
                if(IsMovable)
                {
                    // Guid.Empty in the parentId setting means the object has no parent.
                    if(GetParentId() != Guid.Empty) {
						GetPropertyPosition().Value = GameObject.transform.localPosition;
                        GetPropertyPosition().DefaultValue = GameObject.transform.localPosition;
					} else {
				        GetPropertyPosition().Value = GameObject.transform.position;
                        GetPropertyPosition().DefaultValue = GameObject.transform.position;
					}
                }

                if(IsOrientable) {
                    if(GetParentId() != Guid.Empty) {
						GetPropertyRotation().Value = GameObject.transform.localEulerAngles;
                        GetPropertyRotation().DefaultValue = GameObject.transform.localEulerAngles;
					} else {
                        GetPropertyRotation().Value = GameObject.transform.eulerAngles;
                        GetPropertyRotation().DefaultValue = GameObject.transform.eulerAngles;
					}
                }

                if(IsScalable) {
                    if(GetParentId() != Guid.Empty) {
						GetPropertyScale().Value = GameObject.transform.localScale;
						GetPropertyScale().DefaultValue = GameObject.transform.localScale;
					} else {
						GetPropertyScale().Value = GameObject.transform.lossyScale;
						GetPropertyScale().DefaultValue = GameObject.transform.lossyScale;
					}
                }
            }
	    }
        
        public void UpdateObjectSettings()
        {
            foreach(DataParameter setting in Settings) {
                SetObjectSetting(setting);
		    }
	    }

		/// <summary>
		/// Of the settings, only "name" reaches the GameObject. It is cast to DataParameterString.
		/// </summary>
		public virtual void SetObjectSetting(DataParameter setting)
		{
			if (setting?.Name == "name" && GameObject != null) GameObject.name = (setting as DataParameterString).Value;
		}

        /// <summary>
        /// A no-op hook for subclasses that read settings back from their GameObject.
        /// </summary>
        public virtual void SetSettingsFromObject() {}

		/// <summary>
		/// Applies the layer to each GameObject listed in the SelectableObject's Components and to
		/// their direct children only; grandchildren are not visited. Objects already on the "UI"
		/// layer keep it. Example: a mask Value of 3 puts the objects on layer 13.
		/// </summary>
		public void UpdateGameObjectLayer()
        {
            if(GameObject != null) {
                SelectableObject selectableCam = GameObject.GetComponent<SelectableObject>();
                if(selectableCam != null) {
                    List<GameObject> Components = selectableCam.Components;
                    if (Components != null)
                    {   
                        foreach (GameObject comp in Components)
                        {
                            if (comp.layer != UnityEngine.LayerMask.NameToLayer("UI")) {
                                comp.layer = LayerMask.Value + 10;
                            }
                            for (int i = 0; i < comp.transform.childCount; i++)
                            {
                                if (comp.transform.GetChild(i).gameObject.layer != UnityEngine.LayerMask.NameToLayer("UI")) {
                                    comp.transform.GetChild(i).gameObject.layer = LayerMask.Value + 10;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Duplicates are not checked, so the same id can be added twice.
        /// </summary>
        public void AddAnimation(Guid animationId)
        {
            AnimationIds.Add(animationId);
            AnimationListChanged?.Invoke(this, null);
		}
        
        public void AddAnimations(List<Guid> animationIds)
        {
            // The event fires once for the whole batch, not once per id.
            AnimationIds.AddRange(animationIds);
            AnimationListChanged?.Invoke(this, null);
        }

		/// <summary>
		/// Removes only the first matching id. The event fires even when nothing was removed.
		/// </summary>
		public void RemoveAnimation(Guid dataAnimationId)
		{
			int index = AnimationIds.FindIndex(animationId => animationId == dataAnimationId);
            if (index > -1)
            {
                AnimationIds.RemoveAt(index);
            }

            AnimationListChanged?.Invoke(this, null);
		}

	    /// <summary>
	    /// Falls back to zero when the object cannot move, so callers such as
	    /// SetObjectPropertyRelative can still add to it.
	    /// </summary>
	    public Vector3 GetPosition() {
            return IsMovable ? (GetProperty("position") as DataParameterVector3).Value : Vector3.zero;
	    }

        public Vector3 GetRotation() {
            return IsOrientable ? (GetProperty("rotation") as DataParameterVector3).Value : Vector3.zero;
	    }

        public Vector3 GetScale() {
            // Falls back to one, the neutral scale, when scaling is disabled.
            return IsScalable ? (GetProperty("scale") as DataParameterVector3).Value : Vector3.one;
	    }

        public Guid GetParentId() {
            // Assumes Initialize has added the "parentId" setting.
            return (GetSetting("parentId") as DataParameterGuid).Value;
	    }

	    public DataParameterVector3 GetPropertyPosition() {
		    return GetProperty("position") as DataParameterVector3;
	    }
        
        public DataParameterVector3 GetPropertyRotation() {
		    return GetProperty("rotation") as DataParameterVector3;
	    }
        
        public DataParameterVector3 GetPropertyScale() {
		    return GetProperty("scale") as DataParameterVector3;
	    }

        public DataParameterGuid GetSettingParentId() {
		    return GetSetting("parentId") as DataParameterGuid;
	    }

	    /// <summary>
	    /// Always reads local-space values. It uses SetValueWithoutNotify, so no change
	    /// notification is raised, and the rotation is stored without being wrapped to the -180 to
	    /// 180 range. DefaultValue is also updated, so a reset returns to this captured pose.
	    /// </summary>
	    public void SetPropertyTransformFromObjectTarget()
	    {
		    if(GameObject != null)
		    {
                //Set data properties
                if(IsMovable)
                {
                    GetPropertyPosition().SetValueWithoutNotify(new DataParameterVector3("position", GameObject.transform.localPosition));
                    GetPropertyPosition().DefaultValue = GameObject.transform.localPosition;
                }

                if(IsOrientable)
                {
                    GetPropertyRotation().SetValueWithoutNotify(new DataParameterVector3("rotation", GameObject.transform.localRotation.eulerAngles));
                    GetPropertyRotation().DefaultValue = GameObject.transform.localRotation.eulerAngles;
                }

                if(IsScalable)
                {
                    GetPropertyScale().SetValueWithoutNotify(new DataParameterVector3("scale", GameObject.transform.localScale));
                    GetPropertyScale().DefaultValue = GameObject.transform.localScale;
                }
            }
	    }

		/// <summary>
		/// Requires an attached GameObject. Each value goes through SetProperty, so rotation is
		/// wrapped to the -180 to 180 range and the result is written back to the same GameObject.
		/// </summary>
		public void SetPropertyTransformFromObject()
		{
			if(IsMovable) {
                SetPropertyPosition(GameObject.transform.localPosition);
            }

            if(IsOrientable) {
                SetPropertyRotation(GameObject.transform.localRotation.eulerAngles);
            }

            if(IsScalable) {
                SetPropertyScale(GameObject.transform.localScale);
            }
		}
        
        /// <summary>
        /// With a transform, its local values are copied into the data and then, through
        /// SetProperty, onto this object's own GameObject. With null, the GameObject's own
        /// transform is used instead; if there is no GameObject either, nothing happens.
        /// </summary>
        public virtual void SetPropertyTransform(Transform transform)
        {
            if(transform != null)
            {
                if(IsMovable) {
                    SetPropertyPosition(transform.localPosition);
                }

                if(IsOrientable) {
                    SetPropertyRotation(transform.localRotation.eulerAngles);
                }

                if(IsScalable) {
                    SetPropertyScale(transform.localScale);
                }
            }
            else
            {
                if(GameObject != null)
                {
                    if(IsMovable) {
                        SetPropertyPosition(GameObject.transform.localPosition);
                    }

                    if(IsOrientable) {
                        SetPropertyRotation(GameObject.transform.localRotation.eulerAngles);
                    }

                    if(IsScalable) {
                        SetPropertyScale(GameObject.transform.localScale);
                    }
                }
            }
	    }

	    /// <summary>
	    /// The flag check keeps SetProperty from being given a parameter that Initialize never
	    /// created.
	    /// </summary>
	    public void SetPropertyPosition(Vector3 position) {
		    if(IsMovable) {
                SetProperty(new DataParameterVector3("position", position));
            }
	    }
        
        public void SetPropertyRotation(Vector3 rotation) {
		    if(IsOrientable) {
                SetProperty(new DataParameterVector3("rotation", rotation));
            }
	    }
        
	    public void SetPropertyScale(Vector3 scale) {
		    if(IsScalable) {
                SetProperty(new DataParameterVector3("scale", scale));
            }
	    }

	    /// <summary>
	    /// Changes only the GameObject; the stored properties are not modified. With a transform,
	    /// the GameObject ends up at that transform's world position but takes its local rotation
	    /// and local scale. Without one, the stored data is applied again in local space.
	    /// </summary>
	    public void SetObjectPropertyTransform(Transform transform = null)
	    {
            if (GameObject == null)
            {
                Debug.LogWarning($"SetObjectPropertyTransform appelé sur {GetType().Name} mais GameObject est null. Transformations non appliquées.");
                return;
            }

            if (transform != null)
            {
                if (IsMovable)
                {
                    SetObjectPropertyPosition(transform.position);
                    // SetObjectPropertyPosition has just written this world position into
                    // localPosition; this line sets it as a world position instead.
                    GameObject.transform.position = transform.position;
                }

                if (IsOrientable)
                {
                    SetObjectPropertyRotation(transform.localRotation.eulerAngles);
                    GameObject.transform.localRotation = transform.localRotation;
                }

                if (IsScalable)
                {
                    SetObjectPropertyScale(transform.localScale);
                    GameObject.transform.localScale = transform.localScale;
                }
            }
            else
            {
                if (IsMovable)
                {
                    Vector3 position = GetPosition();
                    SetObjectPropertyPosition(position);
                    GameObject.transform.localPosition = position;
                }

                if (IsOrientable)
                {
                    Vector3 rotation = GetRotation();
                    SetObjectPropertyRotation(rotation);
                    // The stored Euler degrees are converted to a quaternion, the same way
                    // SetObjectProperty does it.
                    GameObject.transform.localRotation = Quaternion.Euler(rotation);
                }

                if (IsScalable)
                {
                    Vector3 scale = GetScale();
                    SetObjectPropertyScale(scale);
                    GameObject.transform.localScale = scale;
                }
            }
        }

	    /// <summary>
	    /// Wraps the vector in a temporary parameter so the switch in SetObjectProperty can route
	    /// it. Only the GameObject is updated, not the data.
	    /// </summary>
	    public void SetObjectPropertyPosition(Vector3 position) {
		    if(IsMovable) {
                SetObjectProperty(new DataParameterVector3("position", position));
            }
	    }

        public void SetObjectPropertyRotation(Vector3 rotation) {
		    if(IsOrientable) {
                SetObjectProperty(new DataParameterVector3("rotation", rotation));
            }
	    }

        /// <summary>
        /// Scale is applied as localScale. A parent's scale still multiplies the object's final
        /// size.
        /// </summary>
        public void SetObjectPropertyScale(Vector3 scale) {
		    if(IsScalable) {
                SetObjectProperty(new DataParameterVector3("scale", scale));
            }
	    }
    }
}
