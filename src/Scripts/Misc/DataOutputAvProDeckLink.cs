/*
 * Describes a DeckLink output. Initialize names the output and appends two list settings, device
 * name and display mode. Both start with an empty choice list and index -1, and show as "None" and
 * "Off" until the list is filled. The getters find each setting by key, and GetDeckLinkDeviceName
 * turns the selected device index into its text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenderHeads.Media.AVProVideo;

namespace TalteTix
{
    public class DataOutputAvProDeckLink : DataOutput
    {
        public DataOutputAvProDeckLink() : base()
        {

        }

        public DataOutputAvProDeckLink(Guid MixerId) : base(MixerId)
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = "DeckLink output";

            Settings.Add(new DataParameterList("Device name", "deckLinkDeviceName", new List<string>(), -1, true, "None"));
            Settings.Add(new DataParameterList("DeckLink display mode", "deckLinkDisplayMode", new List<string>(), -1, true, "Off"));
        }

        /// <summary>
        /// Returns the entry at the selected index, or NullValueName when the index is outside
        /// Values; with the initial empty list and index -1 that gives "None".
        /// </summary>
        public string GetDeckLinkDeviceName()
        {
            DataParameterList deviceName = GetSettingDeckLinkDeviceName();

            if (deviceName.Value >= 0 && deviceName.Value < deviceName.Values.Count)
                return deviceName.Values[deviceName.Value];

            return deviceName.NullValueName;
        }

        public DataParameterList GetSettingDeckLinkDeviceName()
        {
            return GetSetting("deckLinkDeviceName") as DataParameterList;
        }

        public int GetDeckLinkDisplayMode()
        {
            // Raw index into the display-mode list; -1 means no entry has been picked.
            return GetSettingDeckLinkDisplayMode().Value;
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
