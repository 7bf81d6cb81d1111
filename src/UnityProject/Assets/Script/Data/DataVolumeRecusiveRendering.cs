/*
 * Exposes the HDRP RecursiveRendering volume override as a list of editable data parameters.
 * Initialize registers each parameter under a string key. SetPropertiesFromVolumeOverride copies
 * an override's current values into those parameters. SetVolumeOverrideProperty writes one changed
 * parameter back into a profile's RecursiveRendering, choosing the field by that same key, so the
 * keys must match exactly in all three places.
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
    public class DataVolumeRecusiveRendering : DataVolumeOverride
    {
        /// <summary>
        /// Display name returned by GetOverrideName.
        /// </summary>
        public static string Name = "Recusive Rendering";
        /// <summary>
        /// Component type returned by GetVolumeOverrideType.
        /// </summary>
        public static Type VolumeOverrideType = typeof(RecursiveRendering);


        public override void Initialize()
        {
            base.Initialize();

            // The second argument is the key used by GetProperty and by the switch in
            // SetVolumeOverrideProperty. Misspellings such as "maxDeph" must stay identical
            // everywhere.
            Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            Properties.Add(new DataParameterBoolean("Enable", "enabled", true, true));            
            Properties.Add(new DataParameterInt("Max Deph", "maxDeph", 1, 10, 4, true, true));
            Properties.Add(new DataParameterFloat("Max Ray Length", "maxRayLength", 1f, 1000f, 10f,true,true));
            Properties.Add(new DataParameterFloat("Min Smoothness", "minSmoothness", 0f, 1f, 0.2f, true, true));
            // Entries are enum names, so a stored selection is an index into this list, which
            // SetVolumeOverrideProperty maps back to a name.
            Properties.Add(new DataParameterList("Ray miss", "rayMiss", new List<string>(Enum.GetNames(typeof(RayTracingFallbackHierachy))), 0, "rayTracing"));
            Properties.Add(new DataParameterList("Last bounce fallback hierarchy", "lastBounceFallbackHierarchy", new List<string>(Enum.GetNames(typeof(RayTracingFallbackHierachy))), 0, "rayTracing"));


        }

        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // The as-cast yields null for any other override type, and the reads below would then
            // throw.
            RecursiveRendering recursiveRendering = volumeOverride as RecursiveRendering;

            (GetProperty("active") as DataParameterBoolean).Value = recursiveRendering.active;
            (GetProperty("enabled") as DataParameterBoolean).Value = recursiveRendering.enable.value;
            (GetProperty("maxDeph") as DataParameterInt).Value = recursiveRendering.maxDepth.value;
            (GetProperty("maxRayLength") as DataParameterFloat).Value = recursiveRendering.rayLength.value;
            (GetProperty("minSmoothness") as DataParameterFloat).Value = recursiveRendering.minSmoothness.value;
            (GetProperty("rayMiss") as DataParameterList).Value = Array.IndexOf(Enum.GetValues(typeof(RayTracingFallbackHierachy)), recursiveRendering.rayMiss.value);
            (GetProperty("lastBounceFallbackHierarchy") as DataParameterList).Value = Array.IndexOf(Enum.GetValues(typeof(RayTracingFallbackHierachy)), recursiveRendering.lastBounce.value);

        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            // Without a RecursiveRendering component in the profile, nothing is written.
            if (volumeProfile.TryGet(out RecursiveRendering recursiveRendering))
            {
                // Marks every parameter overridden, so values assigned through .value below take
                // effect in the profile.
                recursiveRendering.SetAllOverridesTo(true);                              
                switch (property.Name)
                {
                    // active is the component-level toggle rather than a volume parameter.
                    case "active": recursiveRendering.active = (property as DataParameterBoolean).Value; break;
                    case "enabled": recursiveRendering.enable.Override((property as DataParameterBoolean).Value); break;                  
                    case "maxDeph": recursiveRendering.maxDepth.value = (property as DataParameterInt).Value; break;
                    case "maxRayLength": recursiveRendering.rayLength.value = (property as DataParameterFloat).Value; break;
                    case "minSmoothness": recursiveRendering.minSmoothness.value = (property as DataParameterFloat).Value; break;
                    // Looks up the name at the selected index and parses it back to the enum.
                    // Index 0 becomes the first member name.
                    case "rayMiss": recursiveRendering.rayMiss.Override((RayTracingFallbackHierachy)Enum.Parse(typeof(RayTracingFallbackHierachy), (property as DataParameterList).Values[(property as DataParameterList).Value])); break;
                    case "lastBounceFallbackHierarchy": recursiveRendering.lastBounce.Override((RayTracingFallbackHierachy)Enum.Parse(typeof(RayTracingFallbackHierachy), (property as DataParameterList).Values[(property as DataParameterList).Value])); break;

                }
            }
            SetEditorParameterVisibility();
        }

        private void SetEditorParameterVisibility()
        {
            
        }

        public override string GetOverrideName()
        {
            return Name;
        }

        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
