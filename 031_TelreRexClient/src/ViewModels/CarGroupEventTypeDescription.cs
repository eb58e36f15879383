/*
 * Adds no members; only its runtime type sets this car-number entry apart from the others.
 */
using System;

namespace TelreRex.Client.ViewModels
{
    public class CarGroupEventTypeDescription : EventTypeDescription
    {
        public CarGroupEventTypeDescription(Type type, string name, string category)
            : base(type, name, category)
        {
        }
    }
}
