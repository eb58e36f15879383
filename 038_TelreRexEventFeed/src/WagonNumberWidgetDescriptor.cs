/*
 * Describes the wagon-number widget: its type, Material train icon name, Russian display name and
 * description, the key "WagonNumber", and a factory that returns a new WagonNumberWidget.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed
{
    public class WagonNumberWidgetDescriptor : WidgetDescriptor
    {
        public override Type WidgetType { get; } = typeof(WagonNumberWidget);

        public override string IconName { get; } = "Material.Train";

        public WagonNumberWidgetDescriptor() : base("Распознавание номеров вагонов", "Виджет распознавание номеров вагонов", "WagonNumber")
        {
        }

        public override Widget CreateWidget()
        {
            return new WagonNumberWidget();
        }
    }
}
