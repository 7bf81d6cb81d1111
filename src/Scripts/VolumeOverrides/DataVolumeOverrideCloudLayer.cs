/*
 * Connects the render pipeline's CloudLayer volume component to a list of editable data parameters
 * keyed by string names. Initialize declares every parameter. SetPropertiesFromVolumeOverride
 * copies the component's current values into them. SetVolumeOverrideProperty pushes one changed
 * parameter back into the CloudLayer found in a VolumeProfile, then recomputes which parameters
 * the editor shows. Enum settings travel as list indices over enum names, converted with
 * Enum.GetNames and Enum.Parse, and texture slots hold DataTexture ids resolved through
 * ManagerTextures. The private cloudLayer field, assigned by the two Set methods, is the component
 * that every helper writes to.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    /// <summary>
    /// Data-parameter wrapper for a CloudLayer override. ManagerTextures must be assigned before
    /// any texture is converted or resolved, because those paths call it without a null check.
    /// </summary>
    public class DataVolumeOverrideCloudLayer : DataVolumeOverride
    {
        /// <summary>
        /// Display label returned by GetOverrideName. As a static field it is shared by every
        /// instance of the class.
        /// </summary>
        public static string Name = "Cloud Layer";
        /// <summary>
        /// Volume component type returned by GetVolumeOverrideType; both Set methods treat the
        /// component they receive or find as a CloudLayer.
        /// </summary>
        public static Type VolumeOverrideType = typeof(CloudLayer);
        /// <summary>
        /// XmlIgnore makes XmlSerializer skip the texture manager, so an instance rebuilt from XML
        /// has it unset until it is assigned again, and texture lookups cannot run before then.
        /// </summary>
        [XmlIgnore]
        public ManagerTextures ManagerTextures;
        /// <summary>
        /// Component last taken from a Set method. The orientation, speed and texture helpers all
        /// write through it, and the texture helpers do nothing while it is still null.
        /// </summary>
        private CloudLayer cloudLayer;
        /// <summary>
        /// Declares the parameters in display order. The second constructor argument is the key
        /// that GetProperty and the switch in SetVolumeOverrideProperty match on, so renaming a key
        /// means renaming it in every lookup below. The trailing string on grouped members is the
        /// key of the group entry they belong to.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Mirrors the component's own active flag, the only setting in this list that is not a
            // VolumeParameter on the CloudLayer.
            Properties.Add(new DataParameterBoolean("Active", "active", true, true));
            Properties.Add(new DataParameterFloat("Opacity", "opacity", 0, 1, 1));
            Properties.Add(new DataParameterBoolean("Upper Hemisphere Only", "upperHemisphereOnly", true, true));
            // Enum settings are offered as lists of the names returned by Enum.GetNames, which
            // come in order of underlying value. The stored value is an index into that list, and
            // SetVolumeOverrideProperty turns it back into the enum by parsing the name at that
            // index.
            Properties.Add(new DataParameterList("Layers", "layers", new List<string>(Enum.GetNames(typeof(CloudMapMode))), 0));
            Properties.Add(new DataParameterList("Resolution", "resolution", new List<string>(Enum.GetNames(typeof(CloudResolution))), 0));

            // Group entries are parameters too. Their key is the group string passed by the
            // members that follow, and SetEditorParameterVisibility toggles the layer B group
            // entry together with its members.
            Properties.Add(new DataParameterGroup("Layer A", "layerAGroup"));
            // Map parameters hold DataTexture ids rather than textures. When this key changes,
            // UpdateLayerACloudMap resolves the id through ManagerTextures and applies the texture
            // to layer A.
            Properties.Add(new DataParameterMap("Layer A cloud map", "layerACloudMap", Guid.Empty, true, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A opacity R", "layerAOpacityR", 0, 1, 1, true, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A opacity G", "layerAOpacityG", 0, 1, 1, true, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A opacity B", "layerAOpacityB", 0, 1, 1, true, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A opacity A", "layerAOpacityA", 0, 1, 1, true, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A rotation", "layerARotation", 0, 360, 0, true, "layerAGroup"));
            Properties.Add(new DataParameterColor("Layer A tint", "layerATint", Color.white, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A exposure", "layerAExposure", -10, 10, 0, false, "layerAGroup"));

            // Distortion mode drives visibility. SetEditorParameterVisibility shows the flowmap
            // below only at index 2, and at index 0 it hides every orientation and speed control
            // of this layer.
            Properties.Add(new DataParameterList("Layer A distortion Mode", "layerADistortionMode", new List<string>(Enum.GetNames(typeof(CloudDistortionMode))), 0, true, "", "layerAGroup"));
            Properties.Add(new DataParameterMap("Layer A Flowmap", "layerAFlowmap", Guid.Empty, true, "layerAGroup"));
            // Right after it is added, the orientation list loses its fourth enum name.
            // Orientation then offers only the modes at indices 0 to 2, which are the three
            // branches SetEditorParameterVisibility handles for orientation, and it has no
            // multiply field, unlike speed. The removal has to follow the Add because it finds the
            // list through GetProperty.
            Properties.Add(new DataParameterList("Layer A orientation override mode", "layerAOrientationOverrideMode", new List<string>(Enum.GetNames(typeof(WindParameter.WindOverrideMode))), 1, true, "", "layerAGroup"));
            ((DataParameterList)GetProperty("layerAOrientationOverrideMode")).Values.RemoveAt(3);
            // Shown only when the orientation mode index is 0. Its value is still copied into
            // every rebuilt scroll orientation, whatever mode is selected.
            Properties.Add(new DataParameterFloat("Layer A orientation custom", "layerAOrientationCustom", 0, 360, 0, true, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A orientation additive", "layerAOrientationAdditive", 0, 360, 0, true, "layerAGroup"));
            // Speed keeps every enum name. Visibility maps index 0 to the custom field, 2 to
            // additive, 3 to multiply, and 1 to none of them.
            Properties.Add(new DataParameterList("Layer A speed override mode", "layerASpeedOverrideMode", new List<string>(Enum.GetNames(typeof(WindParameter.WindOverrideMode))), 1, true, "", "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A speed custom", "layerASpeedCustom", -10000, 10000, 0, true, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A speed additive", "layerASpeedAdditive", -10000, 10000, 0, false, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A speed multiply", "layerASpeedMultiply", -10000, 10000, 0, false, "layerAGroup"));

            Properties.Add(new DataParameterBoolean("Layer A lighting", "layerALighting", true, true, "layerAGroup"));
            // Integer parameter. SetPropertiesFromVolumeOverride and the steps case in the switch
            // both cast this key to DataParameterInt, so its type must stay in step with those
            // casts.
            Properties.Add(new DataParameterInt("Layer A steps", "layerASteps", 1, 10, 4, true, "layerAGroup"));
            Properties.Add(new DataParameterFloat("Layer A thickness", "layerAThickness", 0, 1, 0, true, "layerAGroup"));
            Properties.Add(new DataParameterBoolean("Layer A cast shadows", "layerACastShadows", true, true, "layerAGroup"));

            // Layer B repeats layer A's layout with its own keys and group.
            // SetEditorParameterVisibility hides its group entry and most members when the layers
            // list selects CloudMapMode.Single.
            Properties.Add(new DataParameterGroup("Layer B", "layerBGroup"));
            Properties.Add(new DataParameterMap("Layer B cloud map", "layerBCloudMap", Guid.Empty, true, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B opacity R", "layerBOpacityR", 0, 1, 1, true, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B opacity G", "layerBOpacityG", 0, 1, 1, true, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B opacity B", "layerBOpacityB", 0, 1, 1, true, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B opacity A", "layerBOpacityA", 0, 1, 1, true, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B rotation", "layerBRotation", 0, 360, 0, true, "layerBGroup"));
            Properties.Add(new DataParameterColor("Layer B tint", "layerBTint", Color.white, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B exposure", "layerBExposure", -10, 10, 0, false, "layerBGroup"));

            Properties.Add(new DataParameterList("Layer B distortion Mode", "layerBDistortionMode", new List<string>(Enum.GetNames(typeof(CloudDistortionMode))), 0, true, "", "layerBGroup"));
            Properties.Add(new DataParameterMap("Layer B Flowmap", "layerBFlowmap", Guid.Empty, true, "layerBGroup"));
            // As for layer A, the fourth mode name is removed right after creation, so this list
            // is one entry shorter than the speed list below, which keeps them all.
            Properties.Add(new DataParameterList("Layer B orientation Mode", "layerBOrientationOverrideMode", new List<string>(Enum.GetNames(typeof(WindParameter.WindOverrideMode))), 1, true, "", "layerBGroup"));
            ((DataParameterList)GetProperty("layerBOrientationOverrideMode")).Values.RemoveAt(3);
            Properties.Add(new DataParameterFloat("Layer B orientation custom", "layerBOrientationCustom", 0, 360, 0, true, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B orientation additive", "layerBOrientationAdditive", 0, 360, 0, true, "layerBGroup"));
            Properties.Add(new DataParameterList("Layer B speed Mode", "layerBSpeedOverrideMode", new List<string>(Enum.GetNames(typeof(WindParameter.WindOverrideMode))), 1, true, "", "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B speed custom", "layerBSpeedCustom", -10000, 10000, 0, true, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B speed additive", "layerBSpeedAdditive", -10000, 10000, 0, false, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B speed multiply", "layerBSpeedMultiply", -10000, 10000, 0, false, "layerBGroup"));

            Properties.Add(new DataParameterBoolean("Layer B lighting", "layerBLighting", true, true, "layerBGroup"));
            Properties.Add(new DataParameterInt("Layer B steps", "layerBSteps", 1, 10, 4, true, "layerBGroup"));
            Properties.Add(new DataParameterFloat("Layer B thickness", "layerBThickness", 0, 1, 0, true, "layerBGroup"));
            Properties.Add(new DataParameterBoolean("Layer B cast shadows", "layerBCastShadows", true, true, "layerBGroup"));

            // Shadow parameters belong to the whole CloudLayer rather than to one layer, and
            // SetEditorParameterVisibility never changes their flags.
            Properties.Add(new DataParameterGroup("Shadows", "shadowsGroup"));
            Properties.Add(new DataParameterFloat("Shadow multiplier", "shadowMultiplier", 0, 100, 0, true, "shadowsGroup"));
            Properties.Add(new DataParameterColor("Shadow tint", "shadowTint", Color.white, false, "shadowsGroup"));
            // The key cloudShadowsResolution differs from the component member shadowResolution.
            // The switch and SetPropertiesFromVolumeOverride both use this key, so all three
            // places must agree.
            Properties.Add(new DataParameterList("Shadow resolution", "cloudShadowsResolution", new List<string>(Enum.GetNames(typeof(CloudShadowsResolution))), 0, true, "", "shadowsGroup"));
            Properties.Add(new DataParameterFloat("Shadow size", "shadowSize", 0, 5000, 500, true, "shadowsGroup"));
        }

        /// <summary>
        /// Copies every setting from a CloudLayer into the parameters and keeps the component in
        /// cloudLayer for later helper calls. The argument has to be a CloudLayer: with anything
        /// else the as cast leaves cloudLayer null and the first read throws. It neither refreshes
        /// visibility nor subscribes to TextureChanged; those happen in SetVolumeOverrideProperty
        /// and the texture helpers.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // Each enum becomes a list index by searching Enum.GetNames for its ToString name with
            // Array.FindIndex, which yields -1 when no name matches. Example: a value whose name
            // is second in declaration order gives index 1, and parsing the name at index 1 in
            // SetVolumeOverrideProperty gives back the same value.
            cloudLayer = volumeOverride as CloudLayer;
            ((DataParameterBoolean)GetProperty("active")).Value = cloudLayer.active;
            ((DataParameterFloat)GetProperty("opacity")).Value = cloudLayer.opacity.value;
            ((DataParameterBoolean)GetProperty("upperHemisphereOnly")).Value = cloudLayer.upperHemisphereOnly.value;
            ((DataParameterList)GetProperty("resolution")).Value = Array.FindIndex(Enum.GetNames(typeof(CloudResolution)), (string name) => { return name == cloudLayer.resolution.value.ToString(); });
            ((DataParameterList)GetProperty("layers")).Value = Array.FindIndex(Enum.GetNames(typeof(CloudMapMode)), (string name) => { return name == cloudLayer.layers.value.ToString(); });

            // A non-null texture is handed to ManagerTextures, and the parameter stores the Id of
            // the resulting DataTexture. An empty slot stores Guid.Empty instead of calling the
            // manager.
            Texture layerACloudMap = cloudLayer.layerA.cloudMap.value;
            if (layerACloudMap != null)
            {
                ((DataParameterMap)GetProperty("layerACloudMap")).Value = ManagerTextures.CreateDataTextureBitmapFromTexture(layerACloudMap).Id;
            }
            else
            {
                ((DataParameterMap)GetProperty("layerACloudMap")).Value = Guid.Empty;
            }
            ((DataParameterFloat)GetProperty("layerAOpacityR")).Value = cloudLayer.layerA.opacityR.value;
            ((DataParameterFloat)GetProperty("layerAOpacityG")).Value = cloudLayer.layerA.opacityG.value;
            ((DataParameterFloat)GetProperty("layerAOpacityB")).Value = cloudLayer.layerA.opacityB.value;
            ((DataParameterFloat)GetProperty("layerAOpacityA")).Value = cloudLayer.layerA.opacityA.value;
            ((DataParameterFloat)GetProperty("layerARotation")).Value = cloudLayer.layerA.rotation.value;
            ((DataParameterFloat)GetProperty("layerARotation")).Value = cloudLayer.layerA.rotation.value;
            ((DataParameterColor)GetProperty("layerATint")).Value = cloudLayer.layerA.tint.value;
            ((DataParameterFloat)GetProperty("layerAExposure")).Value = cloudLayer.layerA.exposure.value;

            ((DataParameterList)GetProperty("layerADistortionMode")).Value = Array.FindIndex(Enum.GetNames(typeof(CloudDistortionMode)), (string name) => { return name == cloudLayer.layerA.distortionMode.value.ToString(); });
            // The flowmap is converted like the cloud map. The wind mode lookups after it search
            // the full enum name array, while the orientation list holds that array minus its
            // fourth name. The indices still agree for the first three names because removing the
            // fourth leaves earlier positions unchanged.
            Texture layerAFlowMap = cloudLayer.layerA.flowmap.value;
            if (layerAFlowMap != null)
            {
                ((DataParameterMap)GetProperty("layerAFlowmap")).Value = ManagerTextures.CreateDataTextureBitmapFromTexture(layerAFlowMap).Id;
            }
            else
            {
                ((DataParameterMap)GetProperty("layerAFlowmap")).Value = Guid.Empty;
            }
            ((DataParameterList)GetProperty("layerAOrientationOverrideMode")).Value = Array.FindIndex(Enum.GetNames(typeof(WindParameter.WindOverrideMode)), (string name) => { return name == cloudLayer.layerA.scrollOrientation.value.mode.ToString(); });
            ((DataParameterFloat)GetProperty("layerAOrientationCustom")).Value = cloudLayer.layerA.scrollOrientation.value.customValue;
            ((DataParameterFloat)GetProperty("layerAOrientationAdditive")).Value = cloudLayer.layerA.scrollOrientation.value.additiveValue;
            ((DataParameterList)GetProperty("layerASpeedOverrideMode")).Value = Array.FindIndex(Enum.GetNames(typeof(WindParameter.WindOverrideMode)), (string name) => { return name == cloudLayer.layerA.scrollSpeed.value.mode.ToString(); });
            ((DataParameterFloat)GetProperty("layerASpeedCustom")).Value = cloudLayer.layerA.scrollSpeed.value.customValue;
            ((DataParameterFloat)GetProperty("layerASpeedAdditive")).Value = cloudLayer.layerA.scrollSpeed.value.additiveValue;
            ((DataParameterFloat)GetProperty("layerASpeedMultiply")).Value = cloudLayer.layerA.scrollSpeed.value.multiplyValue;

            ((DataParameterBoolean)GetProperty("layerALighting")).Value = cloudLayer.layerA.lighting.value;
            ((DataParameterInt)GetProperty("layerASteps")).Value = cloudLayer.layerA.steps.value;
            ((DataParameterFloat)GetProperty("layerAThickness")).Value = cloudLayer.layerA.thickness.value;
            ((DataParameterBoolean)GetProperty("layerACastShadows")).Value = cloudLayer.layerA.castShadows.value;

            // Layer B is copied step for step like layer A, from cloudLayer.layerB into the
            // layerB-prefixed keys, including the same texture-to-id conversion.
            Texture layerBCloudMap = cloudLayer.layerB.cloudMap.value;
            if (layerBCloudMap != null)
            {
                ((DataParameterMap)GetProperty("layerBCloudMap")).Value = ManagerTextures.CreateDataTextureBitmapFromTexture(layerBCloudMap).Id;
            }
            else
            {
                ((DataParameterMap)GetProperty("layerBCloudMap")).Value = Guid.Empty;
            }
            ((DataParameterFloat)GetProperty("layerBOpacityR")).Value = cloudLayer.layerB.opacityR.value;
            ((DataParameterFloat)GetProperty("layerBOpacityG")).Value = cloudLayer.layerB.opacityG.value;
            ((DataParameterFloat)GetProperty("layerBOpacityB")).Value = cloudLayer.layerB.opacityB.value;
            ((DataParameterFloat)GetProperty("layerBOpacityA")).Value = cloudLayer.layerB.opacityA.value;
            ((DataParameterFloat)GetProperty("layerBRotation")).Value = cloudLayer.layerB.rotation.value;
            ((DataParameterFloat)GetProperty("layerBRotation")).Value = cloudLayer.layerB.rotation.value;
            ((DataParameterColor)GetProperty("layerBTint")).Value = cloudLayer.layerB.tint.value;
            ((DataParameterFloat)GetProperty("layerBExposure")).Value = cloudLayer.layerB.exposure.value;

            ((DataParameterList)GetProperty("layerBDistortionMode")).Value = Array.FindIndex(Enum.GetNames(typeof(CloudDistortionMode)), (string name) => { return name == cloudLayer.layerB.distortionMode.value.ToString(); });
            Texture layerBFlowMap = cloudLayer.layerB.flowmap.value;
            if (layerBFlowMap != null)
            {
                ((DataParameterMap)GetProperty("layerBFlowmap")).Value = ManagerTextures.CreateDataTextureBitmapFromTexture(layerBFlowMap).Id;
            }
            else
            {
                ((DataParameterMap)GetProperty("layerBFlowmap")).Value = Guid.Empty;
            }
            ((DataParameterList)GetProperty("layerBOrientationOverrideMode")).Value = Array.FindIndex(Enum.GetNames(typeof(WindParameter.WindOverrideMode)), (string name) => { return name == cloudLayer.layerB.scrollOrientation.value.mode.ToString(); });
            ((DataParameterFloat)GetProperty("layerBOrientationCustom")).Value = cloudLayer.layerB.scrollOrientation.value.customValue;
            ((DataParameterFloat)GetProperty("layerBOrientationAdditive")).Value = cloudLayer.layerB.scrollOrientation.value.additiveValue;
            ((DataParameterList)GetProperty("layerBSpeedOverrideMode")).Value = Array.FindIndex(Enum.GetNames(typeof(WindParameter.WindOverrideMode)), (string name) => { return name == cloudLayer.layerB.scrollSpeed.value.mode.ToString(); });
            ((DataParameterFloat)GetProperty("layerBSpeedCustom")).Value = cloudLayer.layerB.scrollSpeed.value.customValue;
            ((DataParameterFloat)GetProperty("layerBSpeedAdditive")).Value = cloudLayer.layerB.scrollSpeed.value.additiveValue;
            ((DataParameterFloat)GetProperty("layerBSpeedMultiply")).Value = cloudLayer.layerB.scrollSpeed.value.multiplyValue;
            ((DataParameterBoolean)GetProperty("layerBLighting")).Value = cloudLayer.layerB.lighting.value;
            ((DataParameterInt)GetProperty("layerBSteps")).Value = cloudLayer.layerB.steps.value;
            ((DataParameterFloat)GetProperty("layerBThickness")).Value = cloudLayer.layerB.thickness.value;
            ((DataParameterBoolean)GetProperty("layerBCastShadows")).Value = cloudLayer.layerB.castShadows.value;

            ((DataParameterFloat)GetProperty("shadowMultiplier")).Value = cloudLayer.shadowMultiplier.value;
            ((DataParameterColor)GetProperty("shadowTint")).Value = cloudLayer.shadowTint.value;
            ((DataParameterList)GetProperty("cloudShadowsResolution")).Value = Array.FindIndex(Enum.GetNames(typeof(CloudShadowsResolution)), (string name) => { return name == cloudLayer.shadowResolution.value.ToString(); });
            ((DataParameterFloat)GetProperty("shadowSize")).Value = cloudLayer.shadowSize.value;
        }

        /// <summary>
        /// Applies one changed parameter to the CloudLayer inside volumeProfile. TryGet stores the
        /// found component in the cloudLayer field, which the helpers below write through. When the
        /// profile holds no CloudLayer, nothing is written, but visibility is still recomputed.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            if (volumeProfile.TryGet(out cloudLayer))
            {
                // Every parameter of the component is flagged as overridden on each call, before
                // any value is written. The profile then applies all values, including the direct
                // .value assignments in the texture helpers, which do not set the override state
                // themselves.
                cloudLayer.SetAllOverridesTo(true);
                // Dispatches on the parameter key. Keys without a case, such as the group entries,
                // reach default and only lead to the visibility refresh below.
                switch (property.Name)
                {
                    // active is the component's own enabled flag rather than a VolumeParameter, so
                    // it is assigned instead of passed to Override.
                    case "active":
                        cloudLayer.active = ((DataParameterBoolean)property).Value;
                        break;
                    case "opacity":
                        cloudLayer.opacity.Override(((DataParameterFloat)property).Value);
                        break;
                    case "upperHemisphereOnly":
                        cloudLayer.upperHemisphereOnly.Override(((DataParameterBoolean)property).Value);
                        break;
                    // List parameters are converted by taking the name at the selected index of
                    // Values and parsing it as the enum, so an index outside Values throws before
                    // Override runs. Example: if Values held Single then Double and Value were 1,
                    // the string "Double" would be parsed and overridden.
                    case "layers":
                        cloudLayer.layers.Override((CloudMapMode)Enum.Parse(typeof(CloudMapMode), ((DataParameterList)property).Values[((DataParameterList)property).Value]));
                        break;
                    case "resolution":
                        cloudLayer.resolution.Override((CloudResolution)Enum.Parse(typeof(CloudResolution), ((DataParameterList)property).Values[((DataParameterList)property).Value]));
                        break;
                    // Texture keys ignore the passed property object. The helper re-reads the map
                    // parameter by key, resolves it, and updates the TextureChanged subscription.
                    case "layerACloudMap":
                        UpdateLayerACloudMap();
                        break;
                    case "layerAOpacityR":
                        cloudLayer.layerA.opacityR.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerAOpacityG":
                        cloudLayer.layerA.opacityG.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerAOpacityB":
                        cloudLayer.layerA.opacityB.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerAOpacityA":
                        cloudLayer.layerA.opacityA.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerARotation":
                        cloudLayer.layerA.rotation.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerATint":
                        cloudLayer.layerA.tint.Override(((DataParameterColor)property).Value);
                        break;
                    case "layerAExposure":
                        cloudLayer.layerA.exposure.Override(((DataParameterFloat)property).Value);
                        break;
                    // Distortion mode changes only the component here. The matching flowmap and
                    // scrolling field visibility is updated afterwards by
                    // SetEditorParameterVisibility.
                    case "layerADistortionMode":
                        cloudLayer.layerA.distortionMode.Override((CloudDistortionMode)Enum.Parse(typeof(CloudDistortionMode), ((DataParameterList)property).Values[((DataParameterList)property).Value]));
                        break;
                    case "layerAFlowmap":
                        UpdateLayerAFlowmap();
                        break;
                    // All three orientation keys rebuild the whole scroll orientation. Mode,
                    // custom and additive values are overridden together as one
                    // WindParamaterValue, so a change to any of them re-reads all three from the
                    // parameters.
                    case "layerAOrientationOverrideMode":
                        UpdateLayerAOrientation();
                        break;
                    case "layerAOrientationCustom":
                        UpdateLayerAOrientation();
                        break;
                    case "layerAOrientationAdditive":
                        UpdateLayerAOrientation();
                        break;
                    // Likewise, each of the four speed keys rebuilds the complete scroll speed
                    // from all four speed parameters.
                    case "layerASpeedOverrideMode":
                        UpdateLayerASpeed();
                        break;
                    case "layerASpeedCustom":
                        UpdateLayerASpeed();
                        break;
                    case "layerASpeedAdditive":
                        UpdateLayerASpeed();
                        break;
                    case "layerASpeedMultiply":
                        UpdateLayerASpeed();
                        break;
                    case "layerALighting":
                        cloudLayer.layerA.lighting.Override(((DataParameterBoolean)property).Value);
                        break;
                    case "layerASteps":
                        cloudLayer.layerA.steps.Override(((DataParameterInt)property).Value);
                        break;
                    case "layerAThickness":
                        cloudLayer.layerA.thickness.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerACastShadows":
                        cloudLayer.layerA.castShadows.Override(((DataParameterBoolean)property).Value);
                        break;
                    // Layer B cases mirror layer A's, writing to cloudLayer.layerB directly or
                    // through the layer B helpers.
                    case "layerBCloudMap":
                        UpdateLayerBCloudMap();
                        break;
                    case "layerBOpacityR":
                        cloudLayer.layerB.opacityR.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerBOpacityG":
                        cloudLayer.layerB.opacityG.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerBOpacityB":
                        cloudLayer.layerB.opacityB.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerBOpacityA":
                        cloudLayer.layerB.opacityA.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerBRotation":
                        cloudLayer.layerB.rotation.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerBTint":
                        cloudLayer.layerB.tint.Override(((DataParameterColor)property).Value);
                        break;
                    case "layerBExposure":
                        cloudLayer.layerB.exposure.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerBDistortionMode":
                        cloudLayer.layerB.distortionMode.Override((CloudDistortionMode)Enum.Parse(typeof(CloudDistortionMode), ((DataParameterList)property).Values[((DataParameterList)property).Value]));
                        break;
                    case "layerBFlowmap":
                        UpdateLayerBFlowmap();
                        break;
                    case "layerBOrientationOverrideMode":
                        UpdateLayerBOrientation();
                        break;
                    case "layerBOrientationCustom":
                        UpdateLayerBOrientation();
                        break;
                    case "layerBOrientationAdditive":
                        UpdateLayerBOrientation();
                        break;
                    case "layerBSpeedOverrideMode":
                        UpdateLayerBSpeed();
                        break;
                    case "layerBSpeedCustom":
                        UpdateLayerBSpeed();
                        break;
                    case "layerBSpeedAdditive":
                        UpdateLayerBSpeed();
                        break;
                    case "layerBSpeedMultiply":
                        UpdateLayerBSpeed();
                        break;
                    case "layerBLighting":
                        cloudLayer.layerB.lighting.Override(((DataParameterBoolean)property).Value);
                        break;
                    case "layerBSteps":
                        cloudLayer.layerB.steps.Override(((DataParameterInt)property).Value);
                        break;
                    case "layerBThickness":
                        cloudLayer.layerB.thickness.Override(((DataParameterFloat)property).Value);
                        break;
                    case "layerBCastShadows":
                        cloudLayer.layerB.castShadows.Override(((DataParameterBoolean)property).Value);
                        break;
                    // Shadow settings override members of the CloudLayer itself rather than of a
                    // layer.
                    case "shadowMultiplier":
                        cloudLayer.shadowMultiplier.Override(((DataParameterFloat)property).Value);
                        break;
                    case "shadowTint":
                        cloudLayer.shadowTint.Override(((DataParameterColor)property).Value);
                        break;
                    // This key maps to the component's shadowResolution. Its enum is parsed from
                    // the selected name in the same way as the other lists.
                    case "cloudShadowsResolution":
                        cloudLayer.shadowResolution.Override((CloudShadowsResolution)Enum.Parse(typeof(CloudShadowsResolution), ((DataParameterList)property).Values[((DataParameterList)property).Value]));
                        break;
                    case "shadowSize":
                        cloudLayer.shadowSize.Override(((DataParameterFloat)property).Value);
                        break;
                    default:
                        break;
                }
            }
            // Runs on every call, even when TryGet failed or the key had no case, so the shown
            // parameters always follow the current list indices.
            SetEditorParameterVisibility();
        }

        /// <summary>
        /// Sets ShowOnEditor flags from the current list indices alone, reading the distortion,
        /// orientation, speed and layers parameters by key. Layer A is evaluated on every call.
        /// Layer B flags change only when the layers list parses to Single (hidden) or Double
        /// (shown, then refined); any other mode leaves them as they were.
        /// </summary>
        private void SetEditorParameterVisibility()
        {
            // The flowmap field is shown only at distortion index 2; every other index hides it.
            if (((DataParameterList)GetProperty("layerADistortionMode")).Value == 2)
            {
                GetProperty("layerAFlowmap").ShowOnEditor = true;
            }
            else
            {
                GetProperty("layerAFlowmap").ShowOnEditor = false;
            }

            // Any nonzero distortion index shows both override-mode lists and then one value field
            // per selected mode. Index 0 takes the else branch, which hides the lists and every
            // value field.
            if (((DataParameterList)GetProperty("layerADistortionMode")).Value != 0)
            {
                GetProperty("layerAOrientationOverrideMode").ShowOnEditor = true;
                // Orientation index 1 shows neither value field, 0 shows the custom field, and 2
                // shows the additive one. Any other index leaves both flags as they were.
                if (((DataParameterList)GetProperty("layerAOrientationOverrideMode")).Value == 1)
                {
                    GetProperty("layerAOrientationCustom").ShowOnEditor = false;
                    GetProperty("layerAOrientationAdditive").ShowOnEditor = false;
                }
                else if (((DataParameterList)GetProperty("layerAOrientationOverrideMode")).Value == 0)
                {
                    GetProperty("layerAOrientationCustom").ShowOnEditor = true;
                    GetProperty("layerAOrientationAdditive").ShowOnEditor = false;
                }
                else if (((DataParameterList)GetProperty("layerAOrientationOverrideMode")).Value == 2)
                {
                    GetProperty("layerAOrientationCustom").ShowOnEditor = false;
                    GetProperty("layerAOrientationAdditive").ShowOnEditor = true;
                }
                // Speed follows the same pattern with a third field: 0 custom, 2 additive, 3
                // multiply, 1 none. Example: index 3 hides custom and additive and shows multiply.
                GetProperty("layerASpeedOverrideMode").ShowOnEditor = true;
                if (((DataParameterList)GetProperty("layerASpeedOverrideMode")).Value == 1)
                {
                    GetProperty("layerASpeedCustom").ShowOnEditor = false;
                    GetProperty("layerASpeedAdditive").ShowOnEditor = false;
                    GetProperty("layerASpeedMultiply").ShowOnEditor = false;
                }
                else if (((DataParameterList)GetProperty("layerASpeedOverrideMode")).Value == 0)
                {
                    GetProperty("layerASpeedCustom").ShowOnEditor = true;
                    GetProperty("layerASpeedAdditive").ShowOnEditor = false;
                    GetProperty("layerASpeedMultiply").ShowOnEditor = false;
                }
                else if (((DataParameterList)GetProperty("layerASpeedOverrideMode")).Value == 2)
                {
                    GetProperty("layerASpeedCustom").ShowOnEditor = false;
                    GetProperty("layerASpeedAdditive").ShowOnEditor = true;
                    GetProperty("layerASpeedMultiply").ShowOnEditor = false;
                }
                else if (((DataParameterList)GetProperty("layerASpeedOverrideMode")).Value == 3)
                {
                    GetProperty("layerASpeedCustom").ShowOnEditor = false;
                    GetProperty("layerASpeedAdditive").ShowOnEditor = false;
                    GetProperty("layerASpeedMultiply").ShowOnEditor = true;
                }
            }
            else
            {
                // With distortion index 0 no scrolling control is shown, whatever mode indices are
                // stored. The stored values remain and still feed UpdateLayerAOrientation and
                // UpdateLayerASpeed when one of their keys changes.
                GetProperty("layerAOrientationOverrideMode").ShowOnEditor = false;
                GetProperty("layerAOrientationCustom").ShowOnEditor = false;
                GetProperty("layerAOrientationAdditive").ShowOnEditor = false;
                GetProperty("layerASpeedOverrideMode").ShowOnEditor = false;
                GetProperty("layerASpeedCustom").ShowOnEditor = false;
                GetProperty("layerASpeedAdditive").ShowOnEditor = false;
                GetProperty("layerASpeedMultiply").ShowOnEditor = false;
            }

            // Resolves the layers index to a CloudMapMode by name, the same conversion
            // SetVolumeOverrideProperty uses. It compares against enum members rather than raw
            // indices, so it does not depend on declaration order.
            if ((CloudMapMode)Enum.Parse(typeof(CloudMapMode), ((DataParameterList)GetProperty("layers")).Values[((DataParameterList)GetProperty("layers")).Value]) == CloudMapMode.Single)
            {
                GetProperty("layerBGroup").ShowOnEditor = false;
                GetProperty("layerBCloudMap").ShowOnEditor = false;
                GetProperty("layerBOpacityR").ShowOnEditor = false;
                GetProperty("layerBOpacityG").ShowOnEditor = false;
                GetProperty("layerBOpacityB").ShowOnEditor = false;
                GetProperty("layerBOpacityA").ShowOnEditor = false;
                GetProperty("layerBRotation").ShowOnEditor = false;
                GetProperty("layerBTint").ShowOnEditor = false;
                GetProperty("layerBExposure").ShowOnEditor = false;
                GetProperty("layerBDistortionMode").ShowOnEditor = false;
                GetProperty("layerBOrientationOverrideMode").ShowOnEditor = false;
                GetProperty("layerBSpeedOverrideMode").ShowOnEditor = false;
                GetProperty("layerBFlowmap").ShowOnEditor = false;
                GetProperty("layerBLighting").ShowOnEditor = false;
                GetProperty("layerBSteps").ShowOnEditor = false;
                GetProperty("layerBThickness").ShowOnEditor = false;
                GetProperty("layerBCastShadows").ShowOnEditor = false;
            }
            else if ((CloudMapMode)Enum.Parse(typeof(CloudMapMode), ((DataParameterList)GetProperty("layers")).Values[((DataParameterList)GetProperty("layers")).Value]) == CloudMapMode.Double)
            {
                // Double first shows every listed layer B entry, then the checks below correct the
                // flowmap and the scrolling fields. Those corrections must stay after this block,
                // or this blanket true would overwrite them.
                GetProperty("layerBGroup").ShowOnEditor = true;
                GetProperty("layerBCloudMap").ShowOnEditor = true;
                GetProperty("layerBOpacityR").ShowOnEditor = true;
                GetProperty("layerBOpacityG").ShowOnEditor = true;
                GetProperty("layerBOpacityB").ShowOnEditor = true;
                GetProperty("layerBOpacityA").ShowOnEditor = true;
                GetProperty("layerBRotation").ShowOnEditor = true;
                GetProperty("layerBTint").ShowOnEditor = true;
                GetProperty("layerBExposure").ShowOnEditor = true;
                GetProperty("layerBDistortionMode").ShowOnEditor = true;
                GetProperty("layerBOrientationOverrideMode").ShowOnEditor = true;
                GetProperty("layerBSpeedOverrideMode").ShowOnEditor = true;
                GetProperty("layerBFlowmap").ShowOnEditor = true;
                GetProperty("layerBLighting").ShowOnEditor = true;
                GetProperty("layerBSteps").ShowOnEditor = true;
                GetProperty("layerBThickness").ShowOnEditor = true;
                GetProperty("layerBCastShadows").ShowOnEditor = true;

                // Same distortion rule as layer A; it replaces the true just set for the flowmap
                // with the result for the current distortion index.
                if (((DataParameterList)GetProperty("layerBDistortionMode")).Value == 2)
                {
                    GetProperty("layerBFlowmap").ShowOnEditor = true;
                }
                else
                {
                    GetProperty("layerBFlowmap").ShowOnEditor = false;
                }

                // Layer B orientation and speed fields follow the same index rules as layer A,
                // including hiding all of them at distortion index 0.
                if (((DataParameterList)GetProperty("layerBDistortionMode")).Value != 0)
                {
                    GetProperty("layerBOrientationOverrideMode").ShowOnEditor = true;
                    if (((DataParameterList)GetProperty("layerBOrientationOverrideMode")).Value == 1)
                    {
                        GetProperty("layerBOrientationCustom").ShowOnEditor = false;
                        GetProperty("layerBOrientationAdditive").ShowOnEditor = false;
                    }
                    else if (((DataParameterList)GetProperty("layerBOrientationOverrideMode")).Value == 0)
                    {
                        GetProperty("layerBOrientationCustom").ShowOnEditor = true;
                        GetProperty("layerBOrientationAdditive").ShowOnEditor = false;
                    }
                    else if (((DataParameterList)GetProperty("layerBOrientationOverrideMode")).Value == 2)
                    {
                        GetProperty("layerBOrientationCustom").ShowOnEditor = false;
                        GetProperty("layerBOrientationAdditive").ShowOnEditor = true;
                    }
                    GetProperty("layerBSpeedOverrideMode").ShowOnEditor = true;
                    if (((DataParameterList)GetProperty("layerBSpeedOverrideMode")).Value == 1)
                    {
                        GetProperty("layerBSpeedCustom").ShowOnEditor = false;
                        GetProperty("layerBSpeedAdditive").ShowOnEditor = false;
                        GetProperty("layerBSpeedMultiply").ShowOnEditor = false;
                    }
                    else if (((DataParameterList)GetProperty("layerBSpeedOverrideMode")).Value == 0)
                    {
                        GetProperty("layerBSpeedCustom").ShowOnEditor = true;
                        GetProperty("layerBSpeedAdditive").ShowOnEditor = false;
                        GetProperty("layerBSpeedMultiply").ShowOnEditor = false;
                    }
                    else if (((DataParameterList)GetProperty("layerBSpeedOverrideMode")).Value == 2)
                    {
                        GetProperty("layerBSpeedCustom").ShowOnEditor = false;
                        GetProperty("layerBSpeedAdditive").ShowOnEditor = true;
                        GetProperty("layerBSpeedMultiply").ShowOnEditor = false;
                    }
                    else if (((DataParameterList)GetProperty("layerBSpeedOverrideMode")).Value == 3)
                    {
                        GetProperty("layerBSpeedCustom").ShowOnEditor = false;
                        GetProperty("layerBSpeedAdditive").ShowOnEditor = false;
                        GetProperty("layerBSpeedMultiply").ShowOnEditor = true;
                    }
                }
                else
                {
                    GetProperty("layerBOrientationOverrideMode").ShowOnEditor = false;
                    GetProperty("layerBOrientationCustom").ShowOnEditor = false;
                    GetProperty("layerBOrientationAdditive").ShowOnEditor = false;
                    GetProperty("layerBSpeedOverrideMode").ShowOnEditor = false;
                    GetProperty("layerBSpeedCustom").ShowOnEditor = false;
                    GetProperty("layerBSpeedAdditive").ShowOnEditor = false;
                    GetProperty("layerBSpeedMultiply").ShowOnEditor = false;
                }
            }
        }

        /// <summary>
        /// Builds a new WindParamaterValue from the three layer A orientation parameters and
        /// overrides scrollOrientation with it; multiplyValue is not set because orientation has no
        /// multiply parameter. It is called only from the switch, after a successful TryGet, so
        /// cloudLayer is set.
        /// </summary>
        private void UpdateLayerAOrientation()
        {
            WindParameter.WindParamaterValue windParamaterValue = new WindParameter.WindParamaterValue();
            // The mode is parsed from the name at the selected index of the shortened orientation
            // list, so Value must be a valid index into that list.
            windParamaterValue.mode = (WindParameter.WindOverrideMode)Enum.Parse(typeof(WindParameter.WindOverrideMode), ((DataParameterList)GetProperty("layerAOrientationOverrideMode")).Values[((DataParameterList)GetProperty("layerAOrientationOverrideMode")).Value]);
            windParamaterValue.customValue = ((DataParameterFloat)GetProperty("layerAOrientationCustom")).Value;
            windParamaterValue.additiveValue = ((DataParameterFloat)GetProperty("layerAOrientationAdditive")).Value;
            cloudLayer.layerA.scrollOrientation.Override(windParamaterValue);
        }

        /// <summary>
        /// Same construction for layer A scroll speed, with multiplyValue read from its own
        /// parameter. The speed list is untrimmed, so any mode name in it can be parsed.
        /// </summary>
        private void UpdateLayerASpeed()
        {
            WindParameter.WindParamaterValue windParamaterValue = new WindParameter.WindParamaterValue();
            windParamaterValue.mode = (WindParameter.WindOverrideMode)Enum.Parse(typeof(WindParameter.WindOverrideMode), ((DataParameterList)GetProperty("layerASpeedOverrideMode")).Values[((DataParameterList)GetProperty("layerASpeedOverrideMode")).Value]);
            windParamaterValue.customValue = ((DataParameterFloat)GetProperty("layerASpeedCustom")).Value;
            windParamaterValue.additiveValue = ((DataParameterFloat)GetProperty("layerASpeedAdditive")).Value;
            windParamaterValue.multiplyValue = ((DataParameterFloat)GetProperty("layerASpeedMultiply")).Value;
            // Overriding with the whole rebuilt value replaces mode and all three numbers at once,
            // so a stale field on the component cannot survive a speed change.
            cloudLayer.layerA.scrollSpeed.Override(windParamaterValue);
        }

        /// <summary>
        /// Layer B counterpart of UpdateLayerAOrientation, reading the layerB-prefixed keys and
        /// overriding layerB.scrollOrientation.
        /// </summary>
        private void UpdateLayerBOrientation()
        {
            WindParameter.WindParamaterValue windParamaterValue = new WindParameter.WindParamaterValue();
            windParamaterValue.mode = (WindParameter.WindOverrideMode)Enum.Parse(typeof(WindParameter.WindOverrideMode), ((DataParameterList)GetProperty("layerBOrientationOverrideMode")).Values[((DataParameterList)GetProperty("layerBOrientationOverrideMode")).Value]);
            windParamaterValue.customValue = ((DataParameterFloat)GetProperty("layerBOrientationCustom")).Value;
            windParamaterValue.additiveValue = ((DataParameterFloat)GetProperty("layerBOrientationAdditive")).Value;
            cloudLayer.layerB.scrollOrientation.Override(windParamaterValue);
        }

        /// <summary>
        /// Layer B counterpart of UpdateLayerASpeed, reading the four layerB speed keys and
        /// overriding layerB.scrollSpeed.
        /// </summary>
        private void UpdateLayerBSpeed()
        {
            WindParameter.WindParamaterValue windParamaterValue = new WindParameter.WindParamaterValue();
            windParamaterValue.mode = (WindParameter.WindOverrideMode)Enum.Parse(typeof(WindParameter.WindOverrideMode), ((DataParameterList)GetProperty("layerBSpeedOverrideMode")).Values[((DataParameterList)GetProperty("layerBSpeedOverrideMode")).Value]);
            windParamaterValue.customValue = ((DataParameterFloat)GetProperty("layerBSpeedCustom")).Value;
            windParamaterValue.additiveValue = ((DataParameterFloat)GetProperty("layerBSpeedAdditive")).Value;
            windParamaterValue.multiplyValue = ((DataParameterFloat)GetProperty("layerBSpeedMultiply")).Value;
            cloudLayer.layerB.scrollSpeed.Override(windParamaterValue);
        }

        /// <summary>
        /// Handler attached to the selected layer A cloud map's TextureChanged event. It re-runs
        /// the update, so the component picks up whatever texture the DataTexture now holds.
        /// </summary>
        private void OnLayerACloudMapChanged(object obj, EventArgs args)
        {
            UpdateLayerACloudMap();
        }

        /// <summary>
        /// Points layer A's cloud map at the DataTexture whose id the layerACloudMap parameter
        /// holds, keeping a change handler on it. It runs both from the switch and from the change
        /// handler, where no TryGet precedes it, so it checks cloudLayer itself.
        /// </summary>
        private void UpdateLayerACloudMap()
        {
            if (cloudLayer != null)
            {
                DataParameterMap dataParameterMap = (DataParameterMap)GetProperty("layerACloudMap");
                // Both lookups below use the parameter's current Value, so the handler is removed
                // from the same DataTexture it is then added to. Repeated calls with one id
                // therefore do not stack handlers on that texture.
                Guid previousDataTextureId = dataParameterMap.Value;
                DataTexture previousDataTexture = ManagerTextures.GetDataTexture(previousDataTextureId);
                if (previousDataTexture != null)
                {
                    previousDataTexture.TextureChanged -= OnLayerACloudMapChanged;
                }

                // When the lookup returns null, the slot is cleared so the component does not keep
                // showing the previous texture.
                DataTexture dataTexture = ManagerTextures.GetDataTexture(dataParameterMap.Value);
                if (dataTexture != null)
                {
                    dataTexture.TextureChanged += OnLayerACloudMapChanged;
                    // The as cast yields null for a DataTexture whose Texture is not a Texture2D,
                    // which also leaves the slot empty. The value is assigned directly; its
                    // override state comes from SetAllOverridesTo in SetVolumeOverrideProperty.
                    cloudLayer.layerA.cloudMap.value = dataTexture.Texture as Texture2D;
                }
                else
                {
                    cloudLayer.layerA.cloudMap.value = null;
                }
            }
        }

        /// <summary>
        /// Handler for the layer A flowmap's TextureChanged event; it reapplies the current texture
        /// through UpdateLayerAFlowmap.
        /// </summary>
        private void OnLayerAFlowMapChanged(object obj, EventArgs args)
        {
            UpdateLayerAFlowmap();
        }

        /// <summary>
        /// Same resolve, resubscribe and assign steps as UpdateLayerACloudMap, applied to the
        /// layerAFlowmap parameter and layer A's flowmap slot, with the same Texture2D cast.
        /// </summary>
        private void UpdateLayerAFlowmap()
        {
            if (cloudLayer != null)
            {
                DataParameterMap dataParameterMap = (DataParameterMap)GetProperty("layerAFlowmap");
                Guid previousDataTextureId = dataParameterMap.Value;
                DataTexture previousDataTexture = ManagerTextures.GetDataTexture(previousDataTextureId);
                if (previousDataTexture != null)
                {
                    previousDataTexture.TextureChanged -= OnLayerAFlowMapChanged;
                }

                DataTexture dataTexture = ManagerTextures.GetDataTexture(dataParameterMap.Value);
                if (dataTexture != null)
                {
                    dataTexture.TextureChanged += OnLayerAFlowMapChanged;
                    cloudLayer.layerA.flowmap.value = dataTexture.Texture as Texture2D;
                }
                else
                {
                    cloudLayer.layerA.flowmap.value = null;
                }
            }
        }

        /// <summary>
        /// Handler for the layer B cloud map's TextureChanged event; it reapplies the texture
        /// through UpdateLayerBCloudMap.
        /// </summary>
        private void OnLayerBCloudMapChanged(object obj, EventArgs args)
        {
            UpdateLayerBCloudMap();
        }

        /// <summary>
        /// Layer B counterpart of UpdateLayerACloudMap, reading layerBCloudMap and writing
        /// layerB.cloudMap, with its own handler so the two layers' subscriptions stay separate.
        /// </summary>
        private void UpdateLayerBCloudMap()
        {
            if (cloudLayer != null)
            {
                DataParameterMap dataParameterMap = (DataParameterMap)GetProperty("layerBCloudMap");
                Guid previousDataTextureId = dataParameterMap.Value;
                DataTexture previousDataTexture = ManagerTextures.GetDataTexture(previousDataTextureId);
                if (previousDataTexture != null)
                {
                    previousDataTexture.TextureChanged -= OnLayerBCloudMapChanged;
                }

                DataTexture dataTexture = ManagerTextures.GetDataTexture(dataParameterMap.Value);
                if (dataTexture != null)
                {
                    dataTexture.TextureChanged += OnLayerBCloudMapChanged;
                    cloudLayer.layerB.cloudMap.value = dataTexture.Texture as Texture2D;
                }
                else
                {
                    cloudLayer.layerB.cloudMap.value = null;
                }
            }
        }

        /// <summary>
        /// Handler for the layer B flowmap's TextureChanged event; it reapplies the texture through
        /// UpdateLayerBFlowmap.
        /// </summary>
        private void OnLayerBFlowMapChanged(object obj, EventArgs args)
        {
            UpdateLayerBFlowmap();
        }

        /// <summary>
        /// Layer B counterpart of UpdateLayerAFlowmap, reading layerBFlowmap and writing
        /// layerB.flowmap, guarded by the same cloudLayer null check.
        /// </summary>
        private void UpdateLayerBFlowmap()
        {
            if (cloudLayer != null)
            {
                DataParameterMap dataParameterMap = (DataParameterMap)GetProperty("layerBFlowmap");
                Guid previousDataTextureId = dataParameterMap.Value;
                DataTexture previousDataTexture = ManagerTextures.GetDataTexture(previousDataTextureId);
                if (previousDataTexture != null)
                {
                    previousDataTexture.TextureChanged -= OnLayerBFlowMapChanged;
                }

                DataTexture dataTexture = ManagerTextures.GetDataTexture(dataParameterMap.Value);
                if (dataTexture != null)
                {
                    dataTexture.TextureChanged += OnLayerBFlowMapChanged;
                    cloudLayer.layerB.flowmap.value = dataTexture.Texture as Texture2D;
                }
                else
                {
                    cloudLayer.layerB.flowmap.value = null;
                }
            }
        }

        /// <summary>
        /// Returns the static Name, so every instance reports the same label.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the static VolumeOverrideType, the type whose component the Set methods read and
        /// write.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
