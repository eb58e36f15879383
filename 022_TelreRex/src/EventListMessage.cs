/*
 * Decodes a binary packet into a list of AutomationEvent records that BytesReader reads one after
 * another.
 */
using System.Collections.Generic;
using TelreRex.Utils;

namespace TelreRex;

class EventListMessage : BinaryMessage
{
    public IReadOnlyList<AutomationEvent> EventList { get; }

    public EventListMessage(byte[] data) : base(data)
    {
        EventList = DecodeEventList(data);
    }

    static List<AutomationEvent> DecodeEventList(byte[] data)
    {
        // The capacity assumes 24-byte events and only pre-sizes the list; reading runs until
        // TryRead returns false.
        var events = new List<AutomationEvent>(data.Length / 24);
        var reader = new BytesReader(data);
        while (reader.TryRead<AutomationEvent>(out var evt))
        {
            events.Add(evt.Value);
        }
        return events;
    }
}
