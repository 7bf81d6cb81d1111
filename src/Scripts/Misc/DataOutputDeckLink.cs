/*
 * Describes a DeckLink output. Initialize sets its display name and appends device-name,
 * display-mode and pixel-format list settings, each with an empty choice list to be filled
 * elsewhere. Each getter finds its setting by key and yields null if the key is missing or holds
 * another parameter type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalteTix
{
    public class DataOutputDeckLink : DataOutput
    {
        public DataOutputDeckLink() : base()
        {

        }

        public DataOutputDeckLink(Guid MixerId) : base(MixerId)
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = "DeckLink output";

            Settings.Add(new DataParameterList("Device name", "deckLinkDeviceName", new List<string>(), -1, true, "None"));
            Settings.Add(new DataParameterList("DeckLink display mode", "deckLinkDisplayMode", new List<string>(), -1, true, "Off"));
            // Starts at index 0 with no entries and no null-value label, unlike the two settings
            // above, which start at -1.
            Settings.Add(new DataParameterList("DeckLink pixel format", "deckLinkPixelFormat", new List<string>(), 0));
        }

        public DataParameterList GetSettingDeckLinkDeviceName()
        {
            return GetSetting("deckLinkDeviceName") as DataParameterList;
        }

        public DataParameterList GetSettingDeckLinkDisplayMode()
        {
            return GetSetting("deckLinkDisplayMode") as DataParameterList;
        }

        public DataParameterList GetSettingDeckLinkPixelFormat()
        {
            return GetSetting("deckLinkPixelFormat") as DataParameterList;
        }
    }
}
