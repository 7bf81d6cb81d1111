// Stand-in for keijiro's MidiJack (MidiJack.MidiDriver, MidiJack.MidiChannel): MIDI input with no devices, so no knob ever moves.
namespace MidiJack
{
    public enum MidiChannel
    {
        Ch1, Ch2, Ch3, Ch4, Ch5, Ch6, Ch7, Ch8, Ch9, Ch10, Ch11, Ch12, Ch13, Ch14, Ch15, Ch16
    }

    public class MidiDriver
    {
        public static MidiDriver Instance { get; } = new MidiDriver();

        public int[] GetKnobNumbers(MidiChannel channel)
        {
            return new int[0];
        }

        public float GetKnob(MidiChannel channel, int knobNumber)
        {
            return 0;
        }
    }
}
