using System;
using System.Collections.Generic;

using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// Holds the widget list it was given and exposes it unchanged.
    /// </summary>
    public class WidgetService : IWidgetService
    {
        public IReadOnlyList<WidgetDescriptor> AvailableWidgets { get; }

        public WidgetService(IReadOnlyList<WidgetDescriptor> availableWidgets)
        {
            // A null list throws; an empty list is accepted.
            AvailableWidgets = availableWidgets ?? throw new ArgumentNullException(nameof(availableWidgets));
        }
    }
}
