using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap
{
    public class ObjectMapWidgetDescriptor : WidgetDescriptor
    {
        public override Type WidgetType { get; } = typeof(ObjectMapWidget);

        public override string IconName { get; } = "Material.Map";

        public ObjectMapWidgetDescriptor() : base("Карта объекта", "Виджет Карта объекта", "objectMap")
        {
        }

        public override Widget CreateWidget() => new ObjectMapWidget();
    }
}
