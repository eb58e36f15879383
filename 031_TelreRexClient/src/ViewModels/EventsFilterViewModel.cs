using System;
using TelreRex.Client.Models.Analytics;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The check list of event types of an events list or of a search's settings.
    /// </summary>
    public class EventsFilterViewModel : TypesFilterViewModel
    {
        protected override string GetName(Type type) => EventTypeDefaultNames.GetName(type);
    }
}
