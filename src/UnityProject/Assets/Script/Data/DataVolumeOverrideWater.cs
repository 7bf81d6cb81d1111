/*
 * Connects a set of editable parameters to an HDRP WaterRendering volume component and to the
 * WaterSurface component of the scene object named "Water". Initialize declares the parameters in
 * groups. SetPropertiesFromVolumeOverride copies the current component and surface values into
 * those parameters, and SetVolumeOverrideProperty writes one changed parameter back. Only the
 * "active" and "enable" keys touch the volume component; every other key goes to the WaterSurface.
 * Both directions look up "Water" again on each call, so that object must exist and be active
 * whenever they run, and Initialize must run first so every key they cast exists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.Rendering;
using UnityEngine;
using Unity.Collections;
using UnityEngine.Rendering.HighDefinition;
using static UnityEngine.Rendering.HighDefinition.RecursiveRendering;

namespace TalteTix
{
    public class DataVolumeOverrideWater : DataVolumeOverride
    {
        public static string Name = "Water";
        /// <summary>
        /// GetVolumeOverrideType returns this type, and DataVolumeProfile passes it to
        /// VolumeProfile.Add and Remove, so it must stay a VolumeComponent type.
        /// </summary>
        public static Type VolumeOverrideType = typeof(WaterRendering);

        /// <summary>
        /// Reassigned by GameObject.Find at the start of both the read method and the write method,
        /// so it holds whichever "Water" object was found most recently.
        /// </summary>
        private WaterSurface Water;

        public override void Initialize()
        {
            base.Initialize();

            // The second string of each entry is its key. GetProperty and the switch in
            // SetVolumeOverrideProperty match these exact strings, so renaming a key here means
            // renaming it in both of those places too.
            Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            // The options are the WaterSurfaceType names in Enum.GetNames order, which is the
            // enum's value order, and the stored value is an index into that list.
            Properties.Add(new DataParameterList("Surface Type", "surfaceType", new List<string>(Enum.GetNames(typeof(WaterSurfaceType)))));
            Properties.Add(new DataParameterFloat("Time Multiplier", "timeMultiplier", 0f, 10f, 0.5f, true, "ripple"));

            Properties.Add(new DataParameterGroup("Ripple", "ripple"));
            Properties.Add(new DataParameterFloat("Ripples Chaos", "ripplesChaos", 0f, 1f, 0f, true, "ripple"));
            Properties.Add(new DataParameterFloat("Ripples Wind Speed", "ripplesWindSpeed", 0f, 15f, 0f, true, "ripple"));
            Properties.Add(new DataParameterFloat("Ripples Orientation Value", "ripplesOrientationValue", 0f, 360f, 0f, true, "ripple"));
            Properties.Add(new DataParameterFloat("Ripples Current Speed Value", "ripplesCurrentSpeedValue", 0f, 100f, 2f, true, "ripple"));


            Properties.Add(new DataParameterGroup("Smoothness", "smoothness"));
            Properties.Add(new DataParameterBoolean("Enable", "enable", true, true, "smoothness"));
            Properties.Add(new DataParameterFloat("Smoothness Fade Distance", "smoothnessFadeDistance", 0f, 1000f, 500f, true, "smoothness"));
            Properties.Add(new DataParameterFloat("Smoothness Fade Start", "smoothnessFadeStart", 0f, 1000f, 100f, true, "smoothness"));
            Properties.Add(new DataParameterFloat("End Smoothness", "endSmoothness", 0f, 50f, 5f, true, "smoothness"));
            Properties.Add(new DataParameterFloat("Start Smoothness", "startSmoothness", 0f, 100f, 100f, true, "smoothness"));


            Properties.Add(new DataParameterGroup("Refraction", "refraction"));
            Properties.Add(new DataParameterColor("Color Refraction", "colorRefraction", new Color(180, 80, 50), true, "refraction"));
            Properties.Add(new DataParameterFloat("Max Refraction Distance", "maxRefractionDistance", 0f, 3.5f, 0.5f, true, "refraction"));
            Properties.Add(new DataParameterFloat("Absorption Distance", "absorptionDistance", 0f, 100f, 1.5f, true, "refraction"));


            Properties.Add(new DataParameterGroup("Scattering", "scattering"));
            Properties.Add(new DataParameterColor("Color Scattering", "colorScattering", new Color(180, 80, 50), true, "scattering"));
            Properties.Add(new DataParameterFloat("Ambient Scattering", "ambientScattering", 0f, 1f, 0f, true, "scattering"));
            Properties.Add(new DataParameterFloat("Height Scattering", "heightScattering", 0f, 1f, 0.2f, true, "scattering"));
            Properties.Add(new DataParameterFloat("Displacement Scattering", "displacementScattering", 0f, 1f, 0.2f, true, "scattering"));
            Properties.Add(new DataParameterFloat("Direct LightBody Scattering", "directLightBodyScattering", 0f, 1f, 0.6f, true, "scattering"));
            Properties.Add(new DataParameterFloat("Maximum Height Override", "maximumHeightOverride", 0f, 1f, 0.5f, true, "scattering"));


        }

        /// <summary>
        /// Each GetProperty result is cast and its Value set immediately, so every key read here
        /// must have been added by Initialize with the same parameter type. The surface type is
        /// stored as the position of the surface's enum name in Enum.GetNames: River gives 1 when
        /// it is the second name, and a name that is not found gives -1.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            WaterRendering waterRendering = volumeOverride as WaterRendering;
            // GameObject.Find only returns active objects. If no active object is named "Water",
            // Find returns null and the GetComponent call throws a NullReferenceException.
            Water = GameObject.Find("Water").GetComponent<WaterSurface>();


            (GetProperty("active") as DataParameterBoolean).Value = waterRendering.active;
            (GetProperty("enable") as DataParameterBoolean).Value = waterRendering.enable.value;
            (GetProperty("surfaceType") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(WaterSurfaceType)), name => name == Water.surfaceType.ToString());
           
            (GetProperty("smoothnessFadeDistance") as DataParameterFloat).Value = Water.smoothnessFadeDistance;
            (GetProperty("smoothnessFadeStart") as DataParameterFloat).Value = Water.smoothnessFadeStart;
         
            (GetProperty("ripplesChaos") as DataParameterFloat).Value = Water.ripplesChaos;
            (GetProperty("ripplesWindSpeed") as DataParameterFloat).Value = Water.ripplesWindSpeed;
            (GetProperty("ripplesOrientationValue") as DataParameterFloat).Value = Water.ripplesOrientationValue;
            (GetProperty("ripplesCurrentSpeedValue") as DataParameterFloat).Value = Water.ripplesCurrentSpeedValue;
           
            (GetProperty("absorptionDistance") as DataParameterFloat).Value = Water.absorptionDistance;
            (GetProperty("maxRefractionDistance") as DataParameterFloat).Value = Water.maxRefractionDistance;
            (GetProperty("timeMultiplier") as DataParameterFloat).Value = Water.timeMultiplier;

            (GetProperty("colorRefraction") as DataParameterColor).Value = Water.refractionColor;
            (GetProperty("colorScattering") as DataParameterColor).Value = Water.scatteringColor;
            (GetProperty("ambientScattering") as DataParameterFloat).Value = Water.ambientScattering;
            (GetProperty("heightScattering") as DataParameterFloat).Value = Water.heightScattering;
          
            (GetProperty("displacementScattering") as DataParameterFloat).Value = Water.displacementScattering;
            (GetProperty("directLightBodyScattering") as DataParameterFloat).Value = Water.directLightBodyScattering;
            (GetProperty("maximumHeightOverride") as DataParameterFloat).Value = Water.maximumHeightOverride;
          

        }

        /// <summary>
        /// Applies a single parameter, chosen by its key. A key that matches no case is ignored. If
        /// the profile has no WaterRendering, nothing is applied, but SetEditorParameterVisibility
        /// still runs.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            if (volumeProfile.TryGet(out WaterRendering waterRendering))
            {
                // Marks every parameter of the component as overridden on each call, so the values
                // assigned here are used during volume blending instead of being skipped.
                waterRendering.SetAllOverridesTo(true);

                // This is the same "Water" lookup as in SetPropertiesFromVolumeOverride, with the
                // same precondition that an active object of that name exists.
                Water = GameObject.Find("Water").GetComponent<WaterSurface>();
                

                // General
                switch (property.Name)
                {
                    // active is the component's own plain bool switch. enable, on the next line,
                    // is a volume parameter, so it is written through .value.
                    case "active": waterRendering.active = (property as DataParameterBoolean).Value; break;
                    // Every case casts with as and reads Value at once, so a parameter whose key
                    // matches but whose type differs throws a NullReferenceException instead of
                    // being skipped.
                    case "enable": waterRendering.enable.value = (property as DataParameterBoolean).Value; break;
                    case "surfaceType":
                        // Maps index 0 to OceanSeaLake, 1 to River and 2 to Pool. Any other index,
                        // including -1, leaves the surface type unchanged. The index agrees with
                        // the list built in Initialize only while those names hold those positions
                        // in Enum.GetNames.
                        int selectedValue = (property as DataParameterList).Value;
                        if(selectedValue == 0)
                        {
                            Water.surfaceType = WaterSurfaceType.OceanSeaLake;
                            Debug.Log(" 0 ");
                        }
                        if (selectedValue == 1)
                        {
                            Water.surfaceType = WaterSurfaceType.River;
                            Debug.Log(" 1 ");
                        }
                        if (selectedValue == 2)
                        {
                            Water.surfaceType = WaterSurfaceType.Pool;
                            Debug.Log(" 2 ");
                        }
                        break;
                    // From here on, each value is written onto the scene's WaterSurface rather
                    // than into the profile, so saving the profile's component alone does not
                    // capture it.
                    case "smoothnessFadeDistance": Water.smoothnessFadeDistance = (property as DataParameterFloat).Value; break;
                    case "smoothnessFadeStart": Water.smoothnessFadeStart = (property as DataParameterFloat).Value; break;
                    case "absorptionDistance": Water.absorptionDistance = (property as DataParameterFloat).Value; break;
                    case "ripplesOrientationValue": Water.ripplesOrientationValue = (property as DataParameterFloat).Value; break;
                    case "ripplesCurrentSpeedValue": Water.ripplesCurrentSpeedValue = (property as DataParameterFloat).Value; break;
                    case "maxRefractionDistance" : Water.maxRefractionDistance = (property as DataParameterFloat).Value; break;
                    case "timeMultiplier": Water.timeMultiplier = (property as DataParameterFloat).Value; break;
                    case "largeWindSpeed": Water.largeWindSpeed = (property as DataParameterFloat).Value; break;
                    case "largeChaos": Water.largeChaos = (property as DataParameterFloat).Value; break;
                    case "largeOrientationValue": Water.largeOrientationValue = (property as DataParameterFloat).Value; break;

                    case "ripples": Water.ripples = (property as DataParameterBoolean).Value; break;
                    case "ripplesWindSpeed": Water.ripplesWindSpeed = (property as DataParameterFloat).Value; break;
                    case "colorRefraction": Water.refractionColor = (property as DataParameterColor).Value; break;
                    case "ripplesChaos": Water.ripplesChaos = (property as DataParameterFloat).Value; break;
                    case "colorScattering": Water.scatteringColor = (property as DataParameterColor).Value; break;
                    case "ambientScattering": Water.ambientScattering = (property as DataParameterFloat).Value; break;
                    case "heightScattering": Water.heightScattering = (property as DataParameterFloat).Value; break;

                    case "displacementScattering": Water.displacementScattering = (property as DataParameterFloat).Value; break;
                    case "directLightBodyScattering": Water.directLightBodyScattering = (property as DataParameterFloat).Value; break;
                    case "maximumHeightOverride": Water.maximumHeightOverride = (property as DataParameterFloat).Value; break;

                }
            }
            // Runs after every call, including those where TryGet found no WaterRendering.
            SetEditorParameterVisibility();
        }

        private void SetEditorParameterVisibility()
        {
            
        }

        /// <summary>
        /// Returns the static Name, so callers that only hold the base DataVolumeOverride can still
        /// tell this override apart from the others.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// DataVolumeProfile uses this result to add and remove the component in its VolumeProfile,
        /// so it must match the component that TryGet searches for, here WaterRendering.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
