/*
 * Adds no members; its class marks one of two FaceIdentifiedEvent entries.
 */
using System;

namespace TelreRex.Client.ViewModels
{
    public class FaceEventTypeDescription : EventTypeDescription
    {
        public FaceEventTypeDescription(Type type, string name, string category) 
            : base(type, name, category)
        {
        }
    }
}
