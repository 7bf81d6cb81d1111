/*
 * Describes a flat mesh that always faces the camera, whose local scale comes from a size and a
 * width:height ratio. Initialize adds both properties and a target mixer setting.
 * SetObjectProperty intercepts changes to "size" and "ratio" and passes every other property to
 * the base class. Each rescale reads the portrait mode of the MaterialScriptChromaKeyer component
 * on the GameObject, so that component must be present before either property is applied.
 */
using System;
using UnityEngine;

namespace TalteTix
{
	/// <summary>
	/// Data représentant un mesh billboard camera facing.
	/// </summary>
	[Serializable]
	public class DataObjectMeshCameraFacingPlane : DataObjectMesh
	{
		/// <summary>
		/// XmlIgnore keeps this runtime component reference out of XML serialization.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public MaterialScriptChromaKeyer MaterialScriptChromaKeyer { get; set; }

		//Mesh default properties
		public DataObjectMeshCameraFacingPlane() : base() {
			IsScalable = false;
			IsOrientable = true;
		}
		
		public override void Initialize() {
            base.Initialize();
			// Both inserts use index 1, so after the next line "ratio" sits at index 1 and "size"
			// at index 2, behind whatever the base put at index 0.
			Properties.Insert(1, new DataParameterFloat("Size", "size", 0, 20, 3.2f, true, "None"));
			Properties.Insert(1, new DataParameterVector2("Ratio", "ratio", new Vector2(16, 9), true, "Width", "Height", "None"));
			// Each ratio component gets a minimum of 1.
			GetPropertyRatio().MinValueX = 1;
			GetPropertyRatio().MinValueY = 1;
			
			Settings.Add(new DataParameterGuid("Target mixer", "targetMixerId", Guid.Empty, false, "None"));
		}

		public override void SetObjectProperty(DataParameter property) {
			if(property != null && GameObject != null) {
				switch(property.Name) {
					case "size":
						// Portrait mode swaps the ratio. For size 3.2 and ratio 16:9, landscape
						// gives a 3.2 x 1.8 plane and portrait gives 3.2 x about 5.69.
						if( GameObject.GetComponent<MaterialScriptChromaKeyer>().DataMaterialChromaKeyer.GetPortraitMode() > 0 )
						{
							GameObject.transform.localScale = new Vector3((property as DataParameterFloat).Value, (property as DataParameterFloat).Value * GetRatio().x / GetRatio().y, 1);
						}
						else
						{
							GameObject.transform.localScale = new Vector3((property as DataParameterFloat).Value, (property as DataParameterFloat).Value * GetRatio().y / GetRatio().x, 1);
						}
						break;
					case "ratio":
						if( GameObject.GetComponent<MaterialScriptChromaKeyer>().DataMaterialChromaKeyer.GetPortraitMode() > 0 )
						{
							// Takes the incoming ratio from the parameter and the current stored
							// size, and applies the same portrait rule as the "size" case.
							GameObject.transform.localScale = new Vector3(GetSize(), GetSize() * (property as DataParameterVector2).Value.x / (property as DataParameterVector2).Value.y, 1);
						}
						else
						{
							GameObject.transform.localScale = new Vector3(GetSize(), GetSize() * (property as DataParameterVector2).Value.y / (property as DataParameterVector2).Value.x, 1);
						}
						break;
					default:
						base.SetObjectProperty(property);
						break;
				}
			}
		}
		
		public override DataItem Clone() {
			return base.Clone() as DataObjectMeshCameraFacingPlane;
		}
		
		//Custom methods
		public float GetSize() {
			return GetPropertySize().Value;
		}
		public DataParameterFloat GetPropertySize() {
			return GetProperty("size") as DataParameterFloat;
		}
		public Vector2 GetRatio() {
			return GetPropertyRatio().Value;
		}
		public DataParameterVector2 GetPropertyRatio() {
			return GetProperty("ratio") as DataParameterVector2;
		}
		
		//Setting getters
		public Guid GetTargetMixerId() {
			return GetSettingTargetMixerId().Value;
		}
		public DataParameterGuid GetSettingTargetMixerId() {
			return GetSetting("targetMixerId") as DataParameterGuid;
		}
	}
}
