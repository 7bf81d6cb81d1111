/*
 * Checks that a light's properties can be linked to Art-Net DMX and to MIDI input, both through
 * the link pop-up driven by Person and through commands. It also checks that incoming values reach
 * the dimmer, the colour and the light's intensity. AddLight places one point light and waits
 * until it is loaded. SendArtDmx builds an ArtDmx packet and resends it to port 6454 until the
 * player's DMX buffer for that universe holds the data, then runs one frame so the links can read
 * it. Undo is exercised on a change of link type and on a removal.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TalteTix.Player;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

namespace TalteTix.Tests
{
    public class LinkTests
    {
        [Fact]
        public void TheDimmersLinkButtonLinksItToArtNetAtTheAddressTypedInThePopUp()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            // The dimmer's link button opens the pop-up. Choosing Art-Net creates a DMX link at
            // once, and the typed 7 becomes its address.
            DataObject light = AddLight(program);

            person.Run("click Dimmer/buttonDataLink");
            person.Run("type dropdownLinkType Art-Net");
            person.Run("type Address/inputField 7");

            DataLinkDMX link = Assert.IsType<DataLinkDMX>(program.Get<ManagerLinks>().GetDataLink(light.Id, "dimmer"));
            // The universe stays at 0 because only the address was typed.
            Assert.Equal((0, 7), (link.GetUniverse(), link.GetAddress()));
            Assert.True(light.GetProperty("dimmer").Linked);
            Assert.Equal("1 channel", Person.Find("PopUpLinkEditor(Clone)/parametersEditorBuilder/ListContent/ParameterEditorInfos(Clone)/text").GetComponent<TMPro.TMP_Text>().text);
        }

        [Fact]
        public void AnArtDmxPacketOverLoopbackDrivesALinkedDimmerAndItsLight()
        {
            using Program program = new Program().Start();
            DataObjectLightSystem light = AddLight(program);
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddLink(light.Id, "dimmer", typeof(DataLinkDMX)));

            // 102 / 255 = 0.4, so a linear link sets the dimmer to 40 and the light's intensity to
            // 0.4 of its intensity setting.
            SendArtDmx(program, 0, new byte[] { 102 });

            Assert.Equal(40f, Dimmer(light), 3);
            Assert.Equal((light.GetSetting("intensity") as DataParameterFloat).Value * 0.4f, light.HDLights[0].intensity, 3);
        }

        [Fact]
        public void TheCurveTypeBendsTheLinkedValueAndAColourReadsThreeAddresses()
        {
            using Program program = new Program().Start();
            ManagerCommands commands = program.Get<ManagerCommands>();
            DataObjectLightSystem light = AddLight(program);
            commands.AddCommand(new ManagerCommands.AddLink(light.Id, "dimmer", typeof(DataLinkDMX)));
            commands.AddCommand(new ManagerCommands.AddLink(light.Id, "color", typeof(DataLinkDMX)));
            DataLink colourLink = program.Get<ManagerLinks>().GetDataLink(light.Id, "color");
            // The colour link is moved to address 10 by a command, so it reads addresses 10, 11
            // and 12, while the dimmer link keeps reading the first byte.
            commands.AddCommand(new ManagerCommands.SetLinkSetting(colourLink.Id, new DataParameterInt("address", 10)));

            // Array indexes 9, 10 and 11 hold 255, 51 and 0, which are addresses 10 to 12 when
            // counted from 1. That gives red 255/255 = 1, green 51/255 = 0.2 and blue 0.
            SendArtDmx(program, 0, new byte[] { 102, 0, 0, 0, 0, 0, 0, 0, 0, 255, 51, 0 });
            Color colour = light.HDLights[0].color;
            Assert.Equal((1f, 0.2f, 0f), (colour.r, MathF.Round(colour.g, 3), colour.b));

            DataLink dimmerLink = program.Get<ManagerLinks>().GetDataLink(light.Id, "dimmer");
            foreach ((DataLink.CurveTypes curve, float dimmer) in new[] { (DataLink.CurveTypes.Log, 66.276f), (DataLink.CurveTypes.Exp, 16.799f), (DataLink.CurveTypes.Linear, 40f) })
            {
                // No new packet is sent. One frame lets the dimmer link recompute from the DMX
                // value already held, so only the curve changes the result, and Linear gives the
                // plain 40 again.
                commands.AddCommand(new ManagerCommands.SetLinkSetting(dimmerLink.Id, new DataParameterList("curveType", (int)curve)));
                program.Frames(1);
                Assert.Equal(dimmer, Dimmer(light), 3);
            }
        }

        [Fact]
        public void ThePopUpChangesALinkToMidiThenRemovesItAndUndoBringsBothBack()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            ManagerLinks links = program.Get<ManagerLinks>();
            DataObject light = AddLight(program);
            person.Run("click Dimmer/buttonDataLink");
            person.Run("type dropdownLinkType Art-Net");
            Guid id = links.GetDataLink(light.Id, "dimmer").Id;

            // Changing the type in the pop-up keeps the link's Id, and GetDataLink still returns a
            // single link for the dimmer.
            person.Run("type dropdownLinkType MIDI");
            Assert.IsType<DataLinkMIDI>(links.GetDataLink(light.Id, "dimmer"));
            Assert.Equal(id, links.GetDataLink(light.Id, "dimmer").Id);
            person.Run("type dropdownLinkType None");
            Assert.Null(links.GetDataLink(light.Id, "dimmer"));
            Assert.False(light.GetProperty("dimmer").Linked);

            // Each Undo reverses one step: the first brings back the MIDI link removed by None,
            // and the second brings back the DMX link.
            program.Get<ManagerCommands>().Undo();
            Assert.IsType<DataLinkMIDI>(links.GetDataLink(light.Id, "dimmer"));
            program.Get<ManagerCommands>().Undo();
            Assert.IsType<DataLinkDMX>(links.GetDataLink(light.Id, "dimmer"));
            Assert.True(light.GetProperty("dimmer").Linked);
            Assert.Equal(1, Person.Find("dropdownLinkType").GetComponent<TMPro.TMP_Dropdown>().value);
        }

        [Fact]
        public void AMidiLinkFollowsTheControlChangesOfItsChannelAndNumber()
        {
            using Program program = new Program().Start();
            Person person = new Person(Console.Out);
            DataObjectLightSystem light = AddLight(program);
            // The application reports exactly one MIDI interface in its setting before any link
            // exists.
            Assert.Equal(new[] { "00000001: MIDI stand-in" }, program.Get<ManagerApplication>().DataApplication.GetSettingMidiInterface().Values);

            person.Run("click Dimmer/buttonDataLink");
            person.Run("type dropdownLinkType MIDI");
            person.Run("type \"Midi channel/inputField\" 16");
            person.Run("type \"Control Change/inputField\" 7");
            DataLinkMIDI link = Assert.IsType<DataLinkMIDI>(program.Get<ManagerLinks>().GetDataLink(light.Id, "dimmer"));
            Assert.Equal((16, 7), (link.GetMidiChannel(), link.GetMidiControlChange()));

            // Neither of these messages matches both channel 16 and control change 7, so the
            // dimmer stays at 0.
            person.Run("midi 1 7 127");
            person.Run("midi 16 8 127");
            program.Frames(3);
            Assert.Equal(0f, Dimmer(light));
            // 64 / 127 × 100 = 50.394, and the intensity follows at 64/127 of the intensity
            // setting.
            person.Run("midi 16 7 64");
            program.Frames(3);
            Assert.Equal(50.394f, Dimmer(light), 3);
            Assert.Equal((light.GetSetting("intensity") as DataParameterFloat).Value * 64 / 127f, light.HDLights[0].intensity, 3);
        }

        static DataObjectLightSystem AddLight(Program program)
        {
            // The light loads over frames, so RunUntil waits until any fixture reports Loaded, and
            // two more frames pass before it is used.
            program.Get<ManagerCommands>().AddCommand(new ManagerCommands.AddObject(typeof(DataSystemLightPoint), Vector3.one, Vector3.zero));
            program.RunUntil(() => program.Get<ManagerObjectsLightFixtures>().LightFixtures.Any(light => light.Loaded));
            program.Frames(2);
            // The cast throws if the first fixture is not a DataObjectLightSystem.
            return (DataObjectLightSystem)program.Get<ManagerObjectsLightFixtures>().LightFixtures[0];
        }

        /// <summary>
        /// If the dimmer property were of another parameter type, as would return null and reading
        /// Value would throw.
        /// </summary>
        static float Dimmer(DataObject light) => (light.GetProperty("dimmer") as DataParameterFloat).Value;

        // A lighting console sends its universes again and again; each packet here leaves from a new socket
        internal static void SendArtDmx(Program program, int universe, byte[] data)
        {
            // The buffer array is fetched once, and the predicate below indexes it by universe on
            // every poll.
            byte[][] dmx = program.Get<ManagerArtNet>().DMXData;
            // ArtDmx layout: the Art-Net ID, opcode 0x5000 with the low byte first, protocol
            // version 14, sequence 1, physical 0, the universe's low byte, net 0, then the length
            // in two bytes. Only the low length byte is set, so the header states lengths up to
            // 255, and universes above 255 wrap.
            byte[] packet = Encoding.ASCII.GetBytes("Art-Net\0").Concat(new byte[] { 0x00, 0x50, 0, 14, 1, 0, (byte)universe, 0, 0, (byte)data.Length }).Concat(data).ToArray();
            // Each poll sends the packet again from a new socket and returns true once the first
            // data.Length bytes of that universe match. A packet sent before the player is
            // listening is therefore simply sent again.
            program.RunUntil(() =>
            {
                using UdpClient sender = new UdpClient();
                sender.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, 6454));
                return dmx[universe].Take(data.Length).SequenceEqual(data);
            });
            // One frame after the buffer matches lets the links apply the new values before the
            // caller asserts.
            program.Frames(1);
        }
    }
}
