/*
 * DMX link settings: a universe from 0 to 32767 and a start address from 1 to 512 (default 1),
 * placed ahead of the inherited link settings, with integer getters.
 */
namespace TalteTix
{
    public class DataLinkDMX : DataLink
    {
        public DataLinkDMX() : base()
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            // Inserting at 0 and then at 1 puts universe before address at the head of Settings;
            // Add would append them after curveType.
            Settings.Insert(0, new DataParameterInt("Universe", "universe", 0, 32767, 0, false, true));
            Settings.Insert(1, new DataParameterInt("Address", "address", 1, 512, 1, false, true));
        }

        public int GetUniverse()
        {
            return GetSettingUniverse().Value;
        }

        public DataParameterInt GetSettingUniverse()
        {
            return GetSetting("universe") as DataParameterInt;
        }

        public int GetAddress()
        {
            return GetSettingAddress().Value;
        }

        public DataParameterInt GetSettingAddress()
        {
            return GetSetting("address") as DataParameterInt;
        }
    }
}
