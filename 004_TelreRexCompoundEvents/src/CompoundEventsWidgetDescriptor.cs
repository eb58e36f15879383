/*
 * Describes the compound-events widget to the client: WidgetType and CreateWidget both refer to
 * CompoundEventsWidget, the base receives two text labels and a tag, and IconName names the icon.
 */
using TelreRex.Client.SDK;

namespace TelreRex.CompoundEvents;

public class CompoundEventsWidgetDescriptor : WidgetDescriptor
{
    public override Type WidgetType { get; } = typeof(CompoundEventsWidget);

    public CompoundEventsWidgetDescriptor()
        : base("Составные события", "Виджет составных событий", "CompoundEvents")
    {
    }

    public override Client.SDK.Widget CreateWidget()
    {
        return new CompoundEventsWidget();
    }

    public override string IconName { get; } = "Material.VectorCombine";
}
