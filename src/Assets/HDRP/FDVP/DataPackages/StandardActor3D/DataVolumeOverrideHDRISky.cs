/*
 * Exposes the settings of an HDRP HDRISky volume component as a flat list of named editor
 * parameters and copies values in both directions. Initialize builds the parameter list.
 * SetPropertiesFromVolumeOverride reads a component into those parameters.
 * SetVolumeOverrideProperty writes one changed parameter back into the HDRISky found in a
 * VolumeProfile and then recomputes which parameters the editor shows. Enum settings travel as
 * indexes into Enum.GetNames order, and the sky texture travels as a Guid resolved through
 * ManagerTextures, whose TextureChanged event rebuilds the cubemap. The hdriSky field is shared
 * state written by both sync methods and read by UpdateHdriCubeMap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix {
    public class DataVolumeOverrideHDRISky : DataVolumeOverride {

        public static string Name = "HDRI Sky";
        
        /// <summary>
        /// Returned by GetVolumeOverrideType; the casts and TryGet calls below assume the component
        /// is exactly HDRISky.
        /// </summary>
        public static Type VolumeOverrideType = typeof(HDRISky);

        /// <summary>
        /// Excluded from XML serialization, so it must be assigned again after loading. It must be
        /// set before SetPropertiesFromVolumeOverride meets a sky texture or UpdateHdriCubeMap
        /// runs, because both dereference it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ManagerTextures ManagerTextures;

        /// <summary>
        /// Component currently being edited: set by SetPropertiesFromVolumeOverride, overwritten by
        /// the TryGet in SetVolumeOverrideProperty, and read by UpdateHdriCubeMap.
        /// </summary>
        private HDRISky hdriSky;
        
        /// <summary>
        /// Each parameter's second argument is its key. GetProperty, the switch in
        /// SetVolumeOverrideProperty and SetEditorParameterVisibility all look parameters up by
        /// that string, so a key renamed here must be renamed in each of those places.
        /// </summary>
        public override void Initialize() {
            base.Initialize();

            Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            Properties.Add(new DataParameterMap("HDRI Texture", "hdriTexture", Guid.Empty));
            // List options come from Enum.GetNames, so a stored list index means the enum name at
            // that position; the reads and writes below rely on this order.
            Properties.Add(new DataParameterList("Distortion Mode", "distortionMode", new List<string>(Enum.GetNames(typeof(HDRISky.DistortionMode)))));
            Properties.Add(new DataParameterList("Sky Intensity Mode", "skyIntensityMode", new List<string>(Enum.GetNames(typeof(SkyIntensityMode)))));
            Properties.Add(new DataParameterFloat("Exposure Compensation", "exposure", -10f, 10f, 1, true));
            Properties.Add(new DataParameterFloat("Multiplier", "multiplier", 0, 100f, 1f, false));
            Properties.Add(new DataParameterFloat("Desired Lux Value", "desiredLuxValue", 0, 50000f, 1f, false));
            Properties.Add(new DataParameterFloat("Rotation", "rotation", 0, 360f, 0, true));
            // Parameters created below with mGroupId "backplateMode" belong to this group.
            Properties.Add(new DataParameterGroup("Backplate Mode", "backplateMode"));
            Properties.Add(new DataParameterBoolean("Backplate", "enableBackplate", mGroupId: "backplateMode"));
            Properties.Add(new DataParameterList("Backplate Type", "backplateType", new List<string>(Enum.GetNames(typeof(BackplateType))), mGroupId: "backplateMode"));
            Properties.Add(new DataParameterFloat("Ground Level", "groundLevel", 0f, 100f, 0f, true, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterVector2("Scale", "scale", Vector2.one, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterFloat("Projection Distance", "projectionDistance", 0, 100f, 16, true, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterFloat("Plate Rotation", "plateRotation", 0, 360, 0, true, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterFloat("Plate Texture Rotation", "plateTexRotation", 0f, 100f, 16, true, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterVector2("Plate Texture Offset", "plateTexOffset", Vector2.zero, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterFloat("Blend Amount", "blendAmount", 0f, 100f, 0, true, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterBoolean("Point Light Shadow", "pointLightShadow", true, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterBoolean("Dir Light Shadow", "dirLightShadow", true, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterBoolean("Rect Light Shadow", "rectLightShadow", true, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterColor("Shadow Tint", "shadowTint", Color.white, mGroupId: "backplateMode"));
            Properties.Add(new DataParameterList("updateMode", "updateMode", new List<string>(Enum.GetNames(typeof(EnvironmentUpdateMode))), 1, mGroupId: "intensityMode"));
            Properties.Add(new DataParameterFloat("Update period", "updatePeriod", 0, 10, 0, true));
        }

        /// <summary>
        /// Copies the component's current settings into the parameters. Each enum is stored as the
        /// position of its ToString() name within Enum.GetNames, found by Array.FindIndex, which
        /// gives -1 when no declared name matches the value's text.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride) {
            // The caller must pass an HDRISky: any other type becomes null here and the reads
            // below fail. The reference is kept so UpdateHdriCubeMap can later write into this
            // same component.
            hdriSky = volumeOverride as HDRISky;

            (GetProperty("active") as DataParameterBoolean).Value = hdriSky.active;

            var texture = hdriSky.hdriSky.value;

            // A present texture is registered with ManagerTextures and only its Id is kept, so the
            // parameter holds a Guid in both branches; a missing texture maps to Guid.Empty.
            if (texture != null) {
                (GetProperty("hdriTexture") as DataParameterMap).Value = ManagerTextures.CreateDataTextureBitmapFromTexture(texture).Id;
            }
            else {
                (GetProperty("hdriTexture") as DataParameterMap).Value = Guid.Empty;
            }

            (GetProperty("distortionMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(HDRISky.DistortionMode)), name => name == hdriSky.distortionMode.value.ToString());
            (GetProperty("rotation") as DataParameterFloat).Value = hdriSky.rotation.value;
            (GetProperty("skyIntensityMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(SkyIntensityMode)), name => name == hdriSky.skyIntensityMode.value.ToString());
            (GetProperty("exposure") as DataParameterFloat).Value = hdriSky.exposure.value;
            (GetProperty("multiplier") as DataParameterFloat).Value = hdriSky.multiplier.value;
            (GetProperty("desiredLuxValue") as DataParameterFloat).Value = hdriSky.desiredLuxValue.value;
            (GetProperty("enableBackplate") as DataParameterBoolean).Value = hdriSky.enableBackplate.value;
            (GetProperty("backplateType") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(BackplateType)), name => name == hdriSky.backplateType.value.ToString());
            (GetProperty("groundLevel") as DataParameterFloat).Value = hdriSky.groundLevel.value;
            (GetProperty("scale") as DataParameterVector2).Value = hdriSky.scale.value;
            (GetProperty("projectionDistance") as DataParameterFloat).Value = hdriSky.projectionDistance.value;
            (GetProperty("plateRotation") as DataParameterFloat).Value = hdriSky.plateRotation.value;
            (GetProperty("plateTexRotation") as DataParameterFloat).Value = hdriSky.plateTexRotation.value;
            (GetProperty("plateTexOffset") as DataParameterVector2).Value = hdriSky.plateTexOffset.value;
            (GetProperty("blendAmount") as DataParameterFloat).Value = hdriSky.blendAmount.value;
            (GetProperty("pointLightShadow") as DataParameterBoolean).Value = hdriSky.pointLightShadow.value;
            (GetProperty("dirLightShadow") as DataParameterBoolean).Value = hdriSky.dirLightShadow.value;
            (GetProperty("rectLightShadow") as DataParameterBoolean).Value = hdriSky.rectLightShadow.value;
            (GetProperty("shadowTint") as DataParameterColor).Value = hdriSky.shadowTint.value;
            (GetProperty("updateMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(EnvironmentUpdateMode)), name => name == hdriSky.updateMode.value.ToString());
            (GetProperty("updatePeriod") as DataParameterFloat).Value = hdriSky.updatePeriod.value;
        }

        /// <summary>
        /// Writes one changed parameter, chosen by its key, into the HDRISky of the given profile.
        /// A profile without an HDRISky skips the write but still refreshes editor visibility.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property) {

            // The out argument replaces the hdriSky field, so UpdateHdriCubeMap afterwards works
            // on this profile's component rather than the one read earlier.
            if (volumeProfile.TryGet(out hdriSky))
            {
                // Enable all overrides in volume
                hdriSky.SetAllOverridesTo(true);

                // The override flags enabled just above make each value written below take effect
                // when the volume is blended. A key with no matching case writes nothing.
                switch (property.Name) {
                    case "active":
                        // Toggles the whole component rather than one of its parameters.
                        hdriSky.active = (property as DataParameterBoolean).Value;
                        break;

                    case "hdriTexture":
                        // The parameter already holds the new texture Guid; the cubemap is rebuilt
                        // from it.
                        UpdateHdriCubeMap();
                        break;

                    case "distortionMode":
                        // Override sets the value and its override flag together; the other cases
                        // rely on SetAllOverridesTo having set the flag.
                        hdriSky.distortionMode.Override((HDRISky.DistortionMode)Enum.Parse(typeof(HDRISky.DistortionMode), (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;

                    case "rotation":
                        hdriSky.rotation.value = (property as DataParameterFloat).Value;
                        break;

                    case "skyIntensityMode":
                        // The stored index picks a name from Enum.GetNames, and Enum.Parse turns
                        // that name back into the enum; for example, index 0 selects the first
                        // declared mode.
                        hdriSky.skyIntensityMode.value = (SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (property as DataParameterList).Values[(property as DataParameterList).Value]);
                        break;

                    case "exposure":
                        hdriSky.exposure.value = (property as DataParameterFloat).Value;
                        break;

                    case "multiplier":
                        hdriSky.multiplier.value = (property as DataParameterFloat).Value;
                        break;

                    case "desiredLuxValue":
                        hdriSky.desiredLuxValue.value = (property as DataParameterFloat).Value;
                        break;

                    case "enableBackplate":
                        hdriSky.enableBackplate.value = (property as DataParameterBoolean).Value;
                        break;

                    case "backplateType":
                        hdriSky.backplateType.value = (BackplateType)Enum.Parse(typeof(BackplateType), (property as DataParameterList).Values[(property as DataParameterList).Value]);
                        break;

                    case "groundLevel":
                        hdriSky.groundLevel.value = (property as DataParameterFloat).Value;
                        break;

                    case "scale":
                        hdriSky.scale.value = (property as DataParameterVector2).Value;
                        break;

                    case "projectionDistance":
                        hdriSky.projectionDistance.value = (property as DataParameterFloat).Value;
                        break;

                    case "plateRotation":
                        hdriSky.plateRotation.value = (property as DataParameterFloat).Value;
                        break;

                    case "plateTexRotation":
                        hdriSky.plateTexRotation.value = (property as DataParameterFloat).Value;
                        break;

                    case "plateTexOffset":
                        hdriSky.plateTexOffset.value = (property as DataParameterVector2).Value;
                        break;

                    case "blendAmount":
                        hdriSky.blendAmount.value = (property as DataParameterFloat).Value;
                        break;

                    case "pointLightShadow":
                        hdriSky.pointLightShadow.value = (property as DataParameterBoolean).Value;
                        break;

                    case "dirLightShadow":
                        hdriSky.dirLightShadow.value = (property as DataParameterBoolean).Value;
                        break;

                    case "rectLightShadow":
                        hdriSky.rectLightShadow.value = (property as DataParameterBoolean).Value;
                        break;

                    case "shadowTint":
                        hdriSky.shadowTint.value = (property as DataParameterColor).Value;
                        break;

                    case "updateMode":
                        hdriSky.updateMode.value = (EnvironmentUpdateMode)Enum.Parse(typeof(EnvironmentUpdateMode), (property as DataParameterList).Values[(property as DataParameterList).Value]);
                        break;

                    case "updatePeriod":
                        hdriSky.updatePeriod.value = (property as DataParameterFloat).Value;
                        break;

                }
            }

            // Editor UI visibility handling
            SetEditorParameterVisibility();
        }
        
        /// <summary>
        /// Sets ShowOnEditor from the current enum selections, so it must run after those
        /// parameters hold their new values. It reads the parameters rather than the component, so
        /// it also works when the profile had no HDRISky.
        /// </summary>
        private void SetEditorParameterVisibility() {
            // Exactly one of the three intensity parameters is shown, matching the selected mode.
            // Any other mode leaves their flags unchanged.
            if((SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (GetProperty("skyIntensityMode") as DataParameterList).Values[(GetProperty("skyIntensityMode") as DataParameterList).Value]) == SkyIntensityMode.Exposure) {
                GetProperty("exposure").ShowOnEditor = true;
                GetProperty("multiplier").ShowOnEditor = false;
                GetProperty("desiredLuxValue").ShowOnEditor = false;
            }
            else if ((SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (GetProperty("skyIntensityMode") as DataParameterList).Values[(GetProperty("skyIntensityMode") as DataParameterList).Value]) == SkyIntensityMode.Multiplier)
            {
                GetProperty("exposure").ShowOnEditor = false;
                GetProperty("multiplier").ShowOnEditor = true;
                GetProperty("desiredLuxValue").ShowOnEditor = false;
            }
            else if ((SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (GetProperty("skyIntensityMode") as DataParameterList).Values[(GetProperty("skyIntensityMode") as DataParameterList).Value]) == SkyIntensityMode.Lux)
            {
                GetProperty("exposure").ShowOnEditor = false;
                GetProperty("multiplier").ShowOnEditor = false;
                GetProperty("desiredLuxValue").ShowOnEditor = true;
            }

            // An Infinite backplate hides Scale and Blend Amount; every other backplate type shows
            // all eleven backplate parameters.
            if((BackplateType)Enum.Parse(typeof(BackplateType), (GetProperty("backplateType") as DataParameterList).Values[(GetProperty("backplateType") as DataParameterList).Value]) == BackplateType.Infinite) {
                GetProperty("groundLevel").ShowOnEditor = true;
                GetProperty("scale").ShowOnEditor = false;
                GetProperty("projectionDistance").ShowOnEditor = true;
                GetProperty("plateRotation").ShowOnEditor = true;
                GetProperty("plateTexRotation").ShowOnEditor = true;
                GetProperty("plateTexOffset").ShowOnEditor = true;
                GetProperty("blendAmount").ShowOnEditor = false;
                GetProperty("pointLightShadow").ShowOnEditor = true;
                GetProperty("dirLightShadow").ShowOnEditor = true;
                GetProperty("rectLightShadow").ShowOnEditor = true;
                GetProperty("shadowTint").ShowOnEditor = true;
            }
            else { 
                GetProperty("groundLevel").ShowOnEditor = true;
                GetProperty("scale").ShowOnEditor = true;
                GetProperty("projectionDistance").ShowOnEditor = true;
                GetProperty("plateRotation").ShowOnEditor = true;
                GetProperty("plateTexRotation").ShowOnEditor = true;
                GetProperty("plateTexOffset").ShowOnEditor = true;
                GetProperty("blendAmount").ShowOnEditor = true;
                GetProperty("pointLightShadow").ShowOnEditor = true;
                GetProperty("dirLightShadow").ShowOnEditor = true;
                GetProperty("rectLightShadow").ShowOnEditor = true;
                GetProperty("shadowTint").ShowOnEditor = true;
            }

            // Update Period is shown only when Realtime updating is selected.
            if((EnvironmentUpdateMode)Enum.Parse(typeof(EnvironmentUpdateMode), (GetProperty("updateMode") as DataParameterList).Values[(GetProperty("updateMode") as DataParameterList).Value]) == EnvironmentUpdateMode.Realtime) {
                GetProperty("updatePeriod").ShowOnEditor = true;
            }
            else {
                GetProperty("updatePeriod").ShowOnEditor = false;
            }
}

        public override string GetOverrideName() {
            return Name;
        }

        public override Type GetVolumeOverrideType() {
            return VolumeOverrideType;
        }

        /// <summary>
        /// Rebinds the sky to the texture named by the hdriTexture Guid. It resolves the Guid
        /// through ManagerTextures, converts the texture to a cubemap, stores the result in
        /// hdriSky, and subscribes to that texture's changes so later edits rerun this method.
        /// </summary>
        private void UpdateHdriCubeMap() {

            // Does nothing until a component has been read or found.
            if(hdriSky != null) {

                var property = (GetProperty("hdriTexture") as DataParameterMap);

                var tex = this.ManagerTextures.GetDataTexture(property.Value);

                if (tex != null) {
                    // Both lookups use the same Guid. Removing the handler before adding it
                    // therefore keeps one subscription on the texture when this method runs
                    // repeatedly, including when it is called from its own TextureChanged handler.
                    tex.TextureChanged -= OnHdriTextureValueChanged;
                }

                var id = (GetProperty("hdriTexture") as DataParameterMap).Value;
                var dataTexture = this.ManagerTextures.GetDataTexture(id);

                if (dataTexture != null) {

                    dataTexture.TextureChanged += new EventHandler(this.OnHdriTextureValueChanged);

                    // Only a Texture2D passes the cast; other texture types reach
                    // CubemapFromTexture2D as null.
                    hdriSky.hdriSky.value = TextureUtility.CubemapFromTexture2D(dataTexture.Texture as Texture2D);
                }
                else {
                    // When the manager has no texture for the Guid, the sky texture is cleared.
                    hdriSky.hdriSky.value = null;
                }
            }        
        }

        /// <summary>
        /// Registered by UpdateHdriCubeMap; reruns it so the cubemap follows the texture's new
        /// content.
        /// </summary>
        private void OnHdriTextureValueChanged(object obj, EventArgs args) {
            UpdateHdriCubeMap();
        }
    }
}
