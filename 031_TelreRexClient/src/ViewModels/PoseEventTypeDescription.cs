/*
 * Adds no members; its class keys the display name used for the PoseDetectedEvent entry.
 */
using System;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.ViewModels
{
    public class PoseEventTypeDescription : EventTypeDescription
    {
        public PoseEventTypeDescription(Type type, string name, string category) 
            : base(type, name, category)
        {
        }
    }
}
