/*
 * MIDI link settings: a channel from 1 to 16 and a control change number from 0 to 127 (both
 * default 1), placed ahead of the inherited link settings, with integer getters.
 */
namespace TalteTix
{
    public class DataLinkMIDI : DataLink
    {
        public DataLinkMIDI() : base()
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            // Inserting at 0 and then at 1 puts channel before control change at the head of
            // Settings, ahead of name, enable and the link target.
            Settings.Insert(0, new DataParameterInt("Midi channel", "midiChannel", 1, 16, 1, false, true));
            Settings.Insert(1, new DataParameterInt("Control Change", "midiControlChange", 0, 127, 1, false, true));
        }

        public int GetMidiChannel()
        {
            return GetSettingMidiChannel().Value;
        }

        public DataParameterInt GetSettingMidiChannel()
        {
            return GetSetting("midiChannel") as DataParameterInt;
        }

        public int GetMidiControlChange()
        {
            return GetSettingMidiControlChange().Value;
        }

        public DataParameterInt GetSettingMidiControlChange()
        {
            return GetSetting("midiControlChange") as DataParameterInt;
        }
    }
}
