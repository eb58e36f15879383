/*
 * Adds no members; its class keys the name of the WagonNumberRecognizedEvent entry.
 */
using System;

namespace TelreRex.Client.ViewModels
{
    public class WagonNumberEventTypeDescription : EventTypeDescription
    {
        public WagonNumberEventTypeDescription(Type type, string name, string category) : base(type, name, category)
        {
        }
    }
}
