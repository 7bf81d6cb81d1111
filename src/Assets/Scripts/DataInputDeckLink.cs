/*
 * Settings for a DeckLink capture input: device choice, an automatic display mode flag, a display
 * mode and a de-interlace mode. These are stored as list or boolean parameters, and typed getters
 * read them back. A list setting holds an index, so each getter turns that index into a device
 * name or an enum value.
 */
using System.Collections.Generic;

namespace TalteTix
{
    public class DataInputDeckLink : DataInput
    {
        public DataInputDeckLink() : base()
        {
            Label = "Blackmagic Design device";
        }

        public override void Initialize()
        {
            base.Initialize();

            // The device list starts empty with an initial index of -1, which
            // GetDeckLinkDeviceName treats as no selection.
            Settings.Add(new DataParameterList("Device name", "deckLinkDeviceName", new List<string>(), -1, true, "None"));
            Settings.Add(new DataParameterBoolean("Display mode auto", "deckLinkDisplayModeAuto", true, true));
            Settings.Add(new DataParameterList("Display mode", "deckLinkDisplayMode", new List<string>() { "" }));
            // The options are the DeInterlaceModes names in declaration order, so
            // GetDeckLinkDeInterlaceMode casts the selected list index straight back to the enum.
            Settings.Add(new DataParameterList("De-interlace mode", "deckLinkDeInterlaceMode", new List<string>(System.Enum.GetNames(typeof(DeckLinkInputManager.DeInterlaceModes)))));
        }

        public string GetDeckLinkDeviceName()
        {
            DataParameterList deckLinkDeviceName = GetSettingDeckLinkDeviceName();
            // Value is an index into Values. For example, Values {"A","B"} with Value 1 yields
            // "B", while -1 or any index past the end falls back to NullValueName.
            if (deckLinkDeviceName.Value >= 0 && deckLinkDeviceName.Value < deckLinkDeviceName.Values.Count) return deckLinkDeviceName.Values[deckLinkDeviceName.Value];
            else return deckLinkDeviceName.NullValueName;
        }

        public DataParameterList GetSettingDeckLinkDeviceName()
        {
            return GetSetting("deckLinkDeviceName") as DataParameterList;
        }

        public bool GetDeckLinkDisplayModeAuto()
        {
            return GetSettingDeckLinkDisplayModeAuto().Value;
        }

        public DataParameterBoolean GetSettingDeckLinkDisplayModeAuto()
        {
            return GetSetting("deckLinkDisplayModeAuto") as DataParameterBoolean;
        }

        public DataParameterList GetSettingDeckLinkDisplayMode()
        {
            return GetSetting("deckLinkDisplayMode") as DataParameterList;
        }

        public DeckLinkInputManager.DeInterlaceModes GetDeckLinkDeInterlaceMode()
        {
            return (DeckLinkInputManager.DeInterlaceModes)(GetSetting("deckLinkDeInterlaceMode") as DataParameterList).Value;
        }

        public DataParameterList GetSettingDeckLinkDeInterlaceMode()
        {
            return GetSetting("deckLinkDeInterlaceMode") as DataParameterList;
        }
    }
}
