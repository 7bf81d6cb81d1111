/*
 * Settings for a DirectShow (WDM) input: three list selections for device, mode and input, each
 * seeded with one placeholder entry. The getters return the selected list index, not a label, so 0
 * means the first entry of that list. Each getter goes through its GetSetting accessor, which
 * looks the parameter up by name on every call.
 */
using System.Collections.Generic;

namespace TalteTix
{
    public class DataInputWDM : DataInput
    {
        public DataInputWDM() : base() 
        {
            Label = "WDM - Direct Show";
        }

        public override void Initialize()
        {
            base.Initialize();

            Settings.Add(new DataParameterList("Device", "deviceIndex", new List<string>() { "First device" }));
            // Mode and input pass an explicit initial index of 0 and false to the list
            // constructor, while device uses the shorter overload.
            Settings.Add(new DataParameterList("Mode", "modeIndex", new List<string>() { "First mode" }, 0, false));
            Settings.Add(new DataParameterList("Input", "inputIndex", new List<string>() { "First input" }, 0, false));
        }

        public int GetDeviceIndex()
        {
            return GetSettingDeviceIndex().Value;
        }

        public DataParameterList GetSettingDeviceIndex()
        {
            return GetSetting("deviceIndex") as DataParameterList;
        }

        public int GetModeIndex()
        {
            return GetSettingModeIndex().Value;
        }

        public DataParameterList GetSettingModeIndex()
        {
            return GetSetting("modeIndex") as DataParameterList;
        }

        public int GetInputIndex()
        {
            return GetSettingInputIndex().Value;
        }

        public DataParameterList GetSettingInputIndex()
        {
            return GetSetting("inputIndex") as DataParameterList;
        }
    }
}
