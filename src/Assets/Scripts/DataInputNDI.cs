/*
 * Settings for an NDI input. It adds a source name string setting, default "None", after the
 * delay, name and enable settings from the base chain. GetSourceName reads its value from that
 * entry in Settings.
 */
using System.Xml.Serialization;

namespace TalteTix
{
    public class DataInputNDI : DataInput
    {
        public DataParameterString SourceName { get; set; }

        public DataInputNDI() : base() 
        {
            Label = "NDI";
        }

        public override void Initialize()
        {
            base.Initialize();

            Settings.Add(new DataParameterString("Source Name", "sourceName", "None", true));
        }

        public string GetSourceName()
        {
            return (GetSetting("sourceName") as DataParameterString).Value;
        }

        public DataParameterString GetSettingSourceName()
        {
            return GetSetting("sourceName") as DataParameterString;
        }
    }
}
