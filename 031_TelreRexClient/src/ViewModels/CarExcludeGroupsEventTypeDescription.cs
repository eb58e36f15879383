/*
 * Adds no members; its runtime type alone sets this CarNumberRecognizedEvent entry apart from its
 * siblings.
 */
using System;

namespace TelreRex.Client.ViewModels
{
    public class CarExcludeGroupsEventTypeDescription : EventTypeDescription
    {
        public CarExcludeGroupsEventTypeDescription(Type type, string name, string category)
            : base(type, name, category)
        {
        }
    }
}
