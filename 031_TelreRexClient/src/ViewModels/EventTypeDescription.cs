/*
 * Describes one selectable event type: the event's CLR Type, a display name and a category label,
 * each required to be non-null at construction. Subclasses that add no members act only as markers
 * that tell apart entries for the same event.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public class EventTypeDescription : NotifyObject
    {
        public Type Type
        {
            get;
        }

        public string Name
        {
            get;
        }

        public string Category
        {
            get;
            set;
        }

        public EventTypeDescription(Type type, string name, string category)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Category = category ?? throw new ArgumentNullException(nameof(category));
        }
    }
}
