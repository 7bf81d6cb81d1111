/*
 * Keeps a 16-by-128 table of MIDI control values, read through MIDIData, in step with the MidiJack
 * driver once per frame. Initialize builds the table, fills the MIDI interface setting's choices
 * from the native plugin's endpoints, picks the endpoint at the selected index and subscribes to
 * setting changes. Close drops that subscription and stops the per-frame copy, which runs only
 * after Initialize has set Initialized.
 */
using System;
using MidiJack;
using UnityEngine;
using TalteTix;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public class ManagerMidi : Manager
{
    private MidiDriver midiDriver = null;
    private uint midiDeviceId = 0;

    public float[][] MIDIData { get; private set; }

    [DllImport("MidiJackPlugin", EntryPoint = "MidiJackCountEndpoints")]
    private static extern int CountEndpoints();
    [DllImport("MidiJackPlugin", EntryPoint = "MidiJackGetEndpointIDAtIndex")]
    private static extern uint GetEndpointIdAtIndex(int index);

    [DllImport("MidiJackPlugin", EntryPoint = "MidiJackGetEndpointName")]
    private static extern IntPtr MidiJackGetEndpointName(uint id);

    private static string GetEndpointName(uint id)
    {
        return Marshal.PtrToStringAnsi(MidiJackGetEndpointName(id));
    }

    public override void Initialize()
    {
        base.Initialize();

        midiDriver = MidiDriver.Instance;

        // One row per MIDI channel; each row of 128 covers every 7-bit control number 0–127.
        MIDIData = new float[16][];

        for (var i = 0; i < MIDIData.Length; i++)
            MIDIData[i] = new float[128];

        UpdateMidiDeviceList();

        GetMidiInterfaceId();

        ManagerApplication.DataApplication.GetSettingMidiInterface().ValueChanged += OnMidiInterfaceValueChanged;

        Initialized = true;
    }

    private void UpdateMidiDeviceList()
    {
        ManagerApplication.DataApplication.GetSettingMidiInterface().Values.Clear();

        List<string> values = new List<string>();

        for (int i = 0; i < CountEndpoints(); i++)
        {
            uint id = GetEndpointIdAtIndex(i);

            string name = GetEndpointName(id);

            // The id is written as eight uppercase hex digits, so id 255 gives "000000FF: " plus
            // the name. List position matches the endpoint index.
            values.Add(id.ToString("X8") + ": " + name);
        }

        ManagerApplication.DataApplication.GetSettingMidiInterface().Values = values;
    }

    private void OnMidiInterfaceValueChanged(object obj, EventArgs args)
    {
        GetMidiInterfaceId();
    }

    private void GetMidiInterfaceId()
    {
        // The chosen setting index is used directly as an endpoint index, so it depends on the
        // list order built in UpdateMidiDeviceList.
        midiDeviceId = GetEndpointIdAtIndex(ManagerApplication.DataApplication.GetMidiInterfaceIndex());
    }

    public void Close()
    {
        // Clearing this first stops Update from copying further values.
        Initialized = false;

        ManagerApplication.DataApplication.GetSettingMidiInterface().ValueChanged -= OnMidiInterfaceValueChanged;
    }

    private void Update()
    {
        if (Initialized)
        {
            for (var ch = 0; ch < 16; ch++)
            {
                var knobNumbers = midiDriver.GetKnobNumbers((MidiChannel)ch);

                // Only controls the driver has reported on this channel are written; other cells
                // keep their last value, starting at 0.
                foreach (var number in knobNumbers)
                {
                    var value = midiDriver.GetKnob((MidiChannel)ch, number);
                    MIDIData[ch][number] = value;
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing on destroy keeps the setting's event from calling into a destroyed
        // component.
        Close();
    }
}
