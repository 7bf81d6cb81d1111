// Stand-in for keijiro's MidiJack (MidiJack.MidiDriver, MidiJack.MidiChannel): MIDI input from the one endpoint of the native
// stand-in. The knobs hold the last control change received on each channel; the host sends them (ReceiveControlChange).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MidiJack
{
    public enum MidiChannel
    {
        Ch1, Ch2, Ch3, Ch4, Ch5, Ch6, Ch7, Ch8, Ch9, Ch10, Ch11, Ch12, Ch13, Ch14, Ch15, Ch16
    }

    public class MidiDriver
    {
        public static MidiDriver Instance { get; } = new MidiDriver();

        // Knob number to value (0 to 1), per channel
        readonly Dictionary<int, float>[] knobs = Enumerable.Range(0, 16).Select(_ => new Dictionary<int, float>()).ToArray();

        MidiDriver() { EngineLoop.Resetting += () => { foreach (var channel in knobs) channel.Clear(); }; }

        // Host-facing: a control change that the endpoint sends, value 0 to 127.
        public void ReceiveControlChange(MidiChannel channel, int knobNumber, int value)
        {
            if ((int)channel < 0 || (int)channel > 15) throw new ArgumentOutOfRangeException(nameof(channel), "channel is 1 to 16");
            if (knobNumber < 0 || knobNumber > 127) throw new ArgumentOutOfRangeException(nameof(knobNumber), "control change is 0 to 127");
            if (value < 0 || value > 127) throw new ArgumentOutOfRangeException(nameof(value), "value is 0 to 127");
            knobs[(int)channel][knobNumber] = value / 127f;
        }

        public int[] GetKnobNumbers(MidiChannel channel)
        {
            return knobs[(int)channel].Keys.ToArray();
        }

        public float GetKnob(MidiChannel channel, int knobNumber)
        {
            return knobs[(int)channel].TryGetValue(knobNumber, out float value) ? value : 0;
        }
    }
}
