using System;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A widget offered by the workspace editor: the command its list item runs, and the widget's
    /// descriptor, which the item drags onto the layout.
    /// </summary>
    public class WidgetSelectionCommand : Command<object>
    {
        public WidgetSelectionCommand(Action<object> execute, WidgetDescriptor widgetDescriptor) : base(execute)
        {
            WidgetDescriptor = widgetDescriptor ?? throw new ArgumentNullException(nameof(widgetDescriptor));
        }

        public WidgetDescriptor WidgetDescriptor { get; }

        public string Name => WidgetDescriptor.Name;

        public string Description => WidgetDescriptor.Description;

        public string IconName => WidgetDescriptor.IconName;
    }
}
