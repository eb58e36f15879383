/*
 * Adds no members; its class is the plain car-number entry among three that share that event.
 */
using System;

namespace TelreRex.Client.ViewModels
{
    public class CarNumberEventTypeDescription : EventTypeDescription
    {
        public CarNumberEventTypeDescription(Type type, string name, string category) 
            : base(type, name, category)
        {
        }
    }
}
