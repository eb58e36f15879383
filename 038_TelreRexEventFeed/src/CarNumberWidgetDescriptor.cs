/*
 * Describes the car-plate widget to the client with a title, a description, the key string
 * "CarNumber", an icon name and a factory that returns a new CarNumberWidget.
 */
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed;

public class CarNumberWidgetDescriptor : WidgetDescriptor
{
    public override Type WidgetType { get; } = typeof(CarNumberWidget);

    public override string IconName { get; } = "Material.Car";

    public CarNumberWidgetDescriptor() : base("Распознавание автомобильных номеров", "Виджет распознавания автомобильных номеров", "CarNumber")
    {
    }

    public override Widget CreateWidget()
    {
        return new CarNumberWidget();
    }
}
