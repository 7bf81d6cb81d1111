/*
 * Exposes a Beautify volume override as editor parameters, including a LUT dropdown whose options
 * are the PNG file names in a folder under StreamingAssets. Initialize scans that folder before
 * building the dropdown. Choosing an entry later reads the matching PNG from disk into a new
 * texture and assigns it as Beautify's LUT. Other edits are pushed into the profile's Beautify
 * component one parameter at a time by key, and SetPropertiesFromVolumeOverride copies the
 * component's current values back into the parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;

namespace TalteTix
{
    public class DataVolumeOverrideBeautify : DataVolumeOverride
    {
        /// <summary>
        /// Option names for the lutMap dropdown, one per PNG file with its extension removed; a
        /// selected index is resolved back to a file name through the parameter's Values.
        /// </summary>
        List<string> lutMapOptions = new List<string>();

        /// <summary>
        /// Relative to Application.streamingAssetsPath; both the folder scan and each LUT load join
        /// the two with a slash.
        /// </summary>
        public string folderPath = "LUTs/LUTs_Default_Textures";

        public static string Name = "Beautify";
        public static Type VolumeOverrideType = typeof(BeautifyHDRP.Beautify);

        /// <summary>
        /// Excluded from XML serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ManagerTextures ManagerTextures;

        public override void Initialize()
        {
            base.Initialize();

            // Scans before the lutMap parameter is built, so its option list already holds the
            // file names when it is handed over.
            PopulateLutList();

            Properties.Add(new DataParameterBoolean("Active", "active", true, true));
            Properties.Add(new DataParameterFloat("Intensity", "intensity", 0, 1, 1));
            Properties.Add(new DataParameterFloat("Sharpen", "sharpen", 0, 25, 2));
            Properties.Add(new DataParameterFloat("Daltonize", "daltonize", 0, 2, 0.1f));
            Properties.Add(new DataParameterList("Lut Map", "lutMap", lutMapOptions, 0, true, "zPost1000 Action 1"));
            Properties.Add(new DataParameterString("Lut Map Name", "lutMapName", ""));
            Properties.Add(new DataParameterFloat("Lut Intensity", "lutintensity", 0, 1));
        }

        // Populate the dropdown list with file names from the LUT folder
        private void PopulateLutList()
        {
            // Cleared first so a repeated call doesn't append the same names twice.
            // Directory.GetFiles throws if the folder doesn't exist. Example: a file X.png in the
            // folder adds the option X.
            lutMapOptions.Clear();
            string[] files = Directory.GetFiles(Application.streamingAssetsPath + "/" + folderPath, "*.png");
            foreach (string file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                lutMapOptions.Add(fileName);
            }
        }

        /// <summary>
        /// Looks up the chosen index in lutMap's Values, rebuilds the path as
        /// streamingAssetsPath/folderPath/name.png and reads it, so a missing file makes
        /// ReadAllBytes throw. The new texture takes its width, height and format from a decoded
        /// copy, then LoadImage fills it from the same bytes. The result becomes Beautify's LUT
        /// with overrideState turned on, and the texture is named after the option.
        /// </summary>
        private void UpdateLutMap(BeautifyHDRP.Beautify beautify, DataParameter property)
        {
            int value = (property as DataParameterList).Value;
            string optionValue = (GetProperty("lutMap") as DataParameterList).Values[value];

            string filePath = Application.streamingAssetsPath + "/" + folderPath + "/" + optionValue + ".png";

            byte[] bytes = System.IO.File.ReadAllBytes(filePath);
            Texture2D texture = new Texture2D(LoadTextureFromFile(filePath).width, LoadTextureFromFile(filePath).height, LoadTextureFromFile(filePath).format, false);
            texture.LoadImage(bytes);

            if (texture != null && beautify != null)
            {
                beautify.lut.overrideState = true;
                beautify.lut.value = texture;
                beautify.lut.value.name = optionValue;
            }
        }

        /// <summary>
        /// The 2x2 size is only a placeholder, because LoadImage resizes the texture to match the
        /// decoded image.
        /// </summary>
        private Texture2D LoadTextureFromFile(string filePath)
        {
            // Create a new texture
            Texture2D texture = new Texture2D(2, 2); // Create a new Texture2D with arbitrary initial size

            // Load the image data from the file path
            byte[] imageData = System.IO.File.ReadAllBytes(filePath);

            // Load the image data into the texture
            texture.LoadImage(imageData);

            return texture;
        }

        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            BeautifyHDRP.Beautify beautify = volumeOverride as BeautifyHDRP.Beautify;

            (GetProperty("active") as DataParameterBoolean).Value = beautify.active;
            (GetProperty("intensity") as DataParameterFloat).Value = beautify.intensity.value;
            (GetProperty("sharpen") as DataParameterFloat).Value = beautify.sharpen.value;
            (GetProperty("daltonize") as DataParameterFloat).Value = beautify.daltonize.value;

            // Only a missing LUT resets the selection to the first option; when a texture is
            // present the lutMap index keeps its current value, and lutMapName isn't read.
            if(beautify.lut.value == null)
            {
                (GetProperty("lutMap") as DataParameterList).Value = 0;
            }

            (GetProperty("lutintensity") as DataParameterFloat).Value = beautify.lutIntensity.value;
        }

        /// <summary>
        /// Writes one parameter by key into the profile's Beautify component; lutMapName has no
        /// case and is ignored. If the profile holds no Beautify, nothing changes.
        /// </summary>
        public override void SetVolumeOverrideProperty(UnityEngine.Rendering.VolumeProfile volumeProfile, DataParameter property)
        {
            if (volumeProfile.TryGet(out BeautifyHDRP.Beautify beautify))
            {
                switch (property.Name)
                {
                    case "active":
                        beautify.active = (property as DataParameterBoolean).Value;
                        break;
                    case "intensity":
                        beautify.intensity.Override((property as DataParameterFloat).Value);
                        break;
                    case "sharpen":
                        beautify.sharpen.Override((property as DataParameterFloat).Value);
                        break;
                    case "daltonize":
                        beautify.daltonize.Override((property as DataParameterFloat).Value);
                        break;
                    case "lutMap":
                        UpdateLutMap(beautify, property);
                        break;
                    case "lutintensity":
                        beautify.lutIntensity.Override((property as DataParameterFloat).Value);
                        break;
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
