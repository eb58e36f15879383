/*
 * Adds no members; its class keys the display name looked up for the GestureReactionEvent entry.
 */
using System;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.ViewModels
{
    public class GestureEventTypeDescription : EventTypeDescription
    {
        public GestureEventTypeDescription(Type type, string name, string category) 
            : base(type, name, category)
        {
        }
    }
}
