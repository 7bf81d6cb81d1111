using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Container for bitmap data.
    /// </summary>
    public class DataTextureBitmap : DataTexture
    {
        public DataTextureBitmap() { }

        public override void Initialize()
        {
            base.Initialize();
            Settings.Add(new DataParameterString("File name", "fileName", "New image"));
            Settings.Add(new DataParameterString("Source file path", "sourceFilePath", ""));
        }

        /// <summary>
        /// Get the value of the setting "fileName" in the bitmap texture maps data.
        /// </summary>
        /// <returns></returns>
        public string GetFileName()
        {
            return (GetSetting("fileName") as DataParameterString).Value;
        }

        public DataParameterString GetSettingFileName()
        {
            return GetSetting("fileName") as DataParameterString;
        }

        /// <summary>
        /// Get the value of the setting "sourceFilePath" in the bitmap texture maps data.
        /// </summary>
        /// <returns>The value as string.</returns>
        public string GetSourceFilePath()
        {
            return (GetSetting("sourceFilePath") as DataParameterString).Value;
        }

        public DataParameterString GetSettingSourceFilePath()
        {
            return GetSetting("sourceFilePath") as DataParameterString;
        }
    }
}
