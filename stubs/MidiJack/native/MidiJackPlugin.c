/* Stand-in for MidiJack's native MidiJackPlugin: the entry points ManagerMidi.cs imports, on a machine with no MIDI endpoints. */
#include <stdint.h>

int MidiJackCountEndpoints(void) { return 0; }

uint32_t MidiJackGetEndpointIDAtIndex(int index) { (void)index; return 0; }

const char *MidiJackGetEndpointName(uint32_t id) { (void)id; return ""; }
