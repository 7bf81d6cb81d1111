/* Stand-in for MidiJack's native MidiJackPlugin: the entry points ManagerMidi.cs imports, on a machine with one MIDI input
   endpoint (whose control changes reach MidiJack.MidiDriver). */
#include <stdint.h>

static const uint32_t endpoint_id = 1;

int MidiJackCountEndpoints(void) { return 1; }

uint32_t MidiJackGetEndpointIDAtIndex(int index) { return index == 0 ? endpoint_id : 0; }

const char *MidiJackGetEndpointName(uint32_t id) { return id == endpoint_id ? "MIDI stand-in" : ""; }
