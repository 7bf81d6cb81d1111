/*
 * Light fixture driven by numbered channels. Each channel is an integer property from 0 to 255,
 * appended after a dmxChannels group entry. SetObjectProperty turns a property's position after
 * that group into a channel number sent to LightFixture. Intensity and pan/tilt orientation
 * settings go straight to the fixture, and everything else falls through to the base light. The
 * channel count and group position are plain properties, so Clone copies them explicitly.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataObjectLightFixture : DataObjectLight
    {
        public int NumberOfChannels { get; set; }
        /// <summary>
        /// Index of the dmxChannels group in Properties, captured once in Initialize; channel
        /// numbers are measured from it.
        /// </summary>
        public int ChannelsPropertiesStartIndex { get; set; }

        [XmlIgnore]
        public LightFixture LightFixture { get; set; }

        public DataObjectLightFixture() : base() 
        {
            
        }


        public override void Initialize()
        {
            base.Initialize();

            // Inserted at 0 so the orientation group header comes first. Pan and tilt, each -180
            // to 180, join the group through their group name.
            Settings.Insert(0, new DataParameterGroup("Device orientation", "deviceOrientation", ""));
            Settings.Add(new DataParameterFloat("Pan", "deviceOrientationPan", -180f, 180f, 0f, true, "deviceOrientation"));
            Settings.Add(new DataParameterFloat("Tilt", "deviceOrientationTilt", -180f, 180f, 0f, true, "deviceOrientation"));

            Properties.Add(new DataParameterGroup("DMX channels", "dmxChannels", ""));
            GetProperty("dmxChannels").Linkable = true;

            ChannelsPropertiesStartIndex = Properties.FindIndex(property => property.Name == "dmxChannels");
        }

        public void AddChannel(string channelLabel)
        {
            // The channel label serves as both the display label and the lookup name. The running
            // count is mirrored onto the group entry.
            Properties.Add(new DataParameterInt(channelLabel, channelLabel, 0,255, 0, true, true, "dmxChannels"));
            NumberOfChannels++;
            (GetProperty("dmxChannels") as DataParameterGroup).NumberOfChannels = NumberOfChannels;
        }

        public override void SetObjectSetting(DataParameter setting)
        {
            if (setting != null)
            {
                switch (setting.Name)
                {
                    case "intensity":
                        LightFixture.Intensity = (setting as DataParameterFloat).Value;
                        // Reapplies the dimmer property so the new intensity takes effect. If no
                        // dimmer property exists, GetProperty returns null, which
                        // SetObjectProperty ignores.
                        SetObjectProperty(GetProperty("dimmer"));
                        break;
                    case "deviceOrientationPan":
                        LightFixture.SetAttachPan((setting as DataParameterFloat).Value);
                        break;
                    case "deviceOrientationTilt":
                        LightFixture.SetAttachTilt((setting as DataParameterFloat).Value);
                        break;
                    default:
                        base.SetObjectSetting(setting);
                        break;
                }
            }
        }

        public override void SetObjectProperty(DataParameter property)
        {
            if (property != null)
            {
                // With the group at index 3, the first channel at index 4 gives channel 1. The
                // group itself gives 0, and earlier properties or unknown names (FindIndex -1) go
                // to 0 or below, which is handed to base. This relies on channels directly
                // following the group.
                int channelIndex = Properties.FindIndex(item => item.Name == property.Name) - ChannelsPropertiesStartIndex;
                if (channelIndex > 0 && channelIndex <= NumberOfChannels)
                {
                    // The byte cast fits the channel range of 0 to 255.
                    LightFixture.SetChannelValue(channelIndex, (byte)(property as DataParameterInt).Value);
                }
                else
                {
                    base.SetObjectProperty(property);
                }
            }
        }

        public override DataItem Clone()
        {
            DataObjectLightFixture clone = base.Clone() as DataObjectLightFixture;
            // These counters are not DataParameters, so base Clone does not carry them.
            clone.NumberOfChannels = NumberOfChannels;
            clone.ChannelsPropertiesStartIndex = ChannelsPropertiesStartIndex;

            return clone;
        }
    }
}
