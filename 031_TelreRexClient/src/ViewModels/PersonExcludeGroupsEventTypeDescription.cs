/*
 * Adds no members; its class marks the second of the two FaceIdentifiedEvent entries.
 */
using System;

namespace TelreRex.Client.ViewModels
{
    public class PersonExcludeGroupsEventTypeDescription : EventTypeDescription
    {
        public PersonExcludeGroupsEventTypeDescription(Type type, string name, string category)
            : base(type, name, category)
        {
        }
    }
}
