// Status change reported by a DeckLink device (which status item changed).
using System;
using DeckLinkAPI;

namespace Decklink
{
    public class DeckLinkDeviceStatusChangedEventArgs : EventArgs
    {
        public _BMDDeckLinkStatusID StatusId { get; private set; }

        public DeckLinkDeviceStatusChangedEventArgs(_BMDDeckLinkStatusID statusId)
        {
            StatusId = statusId;
        }
    }
}
