/*
 * Base for video inputs. It adds an integer delay setting, bounded 0 to 10 with a default of 0,
 * after the name and enable settings, plus typed accessors for it. Label is set by subclass
 * constructors and kept out of XML.
 */
using System.Xml.Serialization;

namespace TalteTix
{
    public abstract class DataInput : DataItem
    {
        [XmlIgnore]
        public string Label { get; internal set; }

        public DataInput() : base() { }

        public override void Initialize()
        {
            base.Initialize();

            Settings.Add(new DataParameterInt("Delay", "delay", 0, 10, 0, true, true));
        }

        public DataParameterInt GetSettingDelay()
        {
            return GetSetting("delay") as DataParameterInt;
        }

        public int GetDelay()
        {
            return (GetSetting("delay") as DataParameterInt).Value;
        }
    }
}
