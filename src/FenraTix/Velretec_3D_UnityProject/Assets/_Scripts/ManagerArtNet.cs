/*
 * Takes in Art-Net DMX over UDP and keeps the latest 512-channel frame for each of four universes
 * in DMXData. Initialize sizes the buffers, fills the interface choices, subscribes to interface
 * and mask changes and opens the socket. Either setting change calls StartArtNet, which closes any
 * open socket and opens a new one. Close unsubscribes and shuts the socket, and OnDestroy calls
 * it.
 */
using UnityEngine;
using System;
using System.Net;
using ArtNet.Sockets;
using ArtNet.Packets;
using ArtNet.Enums;
using TalteTix;

public class ManagerArtNet : Manager
{
    private ArtNetSocket artNetSocket;
    /// <summary>
    /// Indexed by universe number 0 to 3; an incoming packet replaces a whole inner array instead
    /// of copying into it.
    /// </summary>
    public byte[][] DMXData { get; private set; }

    public override void Initialize()
    {
        base.Initialize();

        // ARTNET
        DMXData = new byte[4][];

        for (int i = 0; i < DMXData.Length; i++)
        {
            DMXData[i] = new byte[512];
        }

        ManagerApplication.DataApplication.GetSettingArtNetInterface().Values = SocketUtilities.HostInfos.AdaptaterList;
        ManagerApplication.DataApplication.GetSettingArtNetInterface().ValueChanged += OnArtNetInterfaceValueChanged;
        ManagerApplication.DataApplication.GetSettingArtNetMask().ValueChanged += OnArtNetMaskValueChanged;

        Initialized = true;

        StartArtNet();
    }

    private void StartArtNet()
    {
        // Closing first makes sure only one socket listens after an interface or mask change.
        StopArtNet();

        // The address comes from the network card picked by the ArtNet interface setting and the
        // mask from the mask setting; both strings must parse as IP addresses.
        String ipAddress = SocketUtilities.HostInfos.GetIpV4CardAddresse(ManagerApplication.DataApplication.GetArtNetInterfaceIndex());
        String mask = ManagerApplication.DataApplication.GetArtNetMask();

        artNetSocket = new ArtNetSocket();
        artNetSocket.EnableBroadcast = true;
        artNetSocket.Open(IPAddress.Parse(ipAddress), IPAddress.Parse(mask));
        artNetSocket.NewPacket += (object sender, NewPacketEventArgs<ArtNetPacket> e) =>
        {
            if (e.Packet.OpCode == ArtNetOpCodes.Dmx)
            {
                ArtNetDmxPacket packet = e.Packet as ArtNetDmxPacket;
                int universe = packet.Universe;
                // Packets for universes outside 0 to 3 are dropped, so only four universes are
                // kept.
                if (universe >= 0 && universe < DMXData.Length)
                {
                    DMXData[universe] = packet.DmxData;
                }
            }
        };
    }

    private void StopArtNet()
    {
        if (artNetSocket != null)
        {
            artNetSocket.Close();
        }
    }

    private void OnArtNetInterfaceValueChanged(object obj, EventArgs args)
    {
        StartArtNet();
    }

    private void OnArtNetMaskValueChanged(object obj, EventArgs args)
    {
        StartArtNet();
    }

    private void OnArtNetClientEvent(object obj, EventArgs args)
    {

    }

    // Called each frame
    void Update()
    {
        if (Initialized == false)
        {
            return;
        }
    }

    /// <summary>
    /// Unsubscribes before closing so a later setting change cannot reopen a socket on this closed
    /// manager.
    /// </summary>
    public void Close()
    {
        Initialized = false;

        ManagerApplication.DataApplication.GetSettingArtNetInterface().ValueChanged -= OnArtNetInterfaceValueChanged;
        ManagerApplication.DataApplication.GetSettingArtNetMask().ValueChanged -= OnArtNetMaskValueChanged;
        StopArtNet();
    }

    void OnDestroy()
    {
        Close();
    }
}
