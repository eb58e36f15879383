using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap
{
    public class LogoWidgetDescriptor : WidgetDescriptor
    {
        public override Type WidgetType { get; } = typeof(LogoWidget);

        public override string IconName { get; } = "Material.Image";

        public LogoWidgetDescriptor() : base("Логотип", "Виджет Логотип", "logo")
        {
        }

        public override Widget CreateWidget() => new LogoWidget();
    }
}
