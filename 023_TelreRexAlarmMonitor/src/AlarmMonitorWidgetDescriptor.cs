using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor
{
    public class AlarmMonitorWidgetDescriptor : WidgetDescriptor
    {
        public override Type WidgetType { get; } = typeof(AlarmMonitorWidget);

        public override string IconName { get; } = "Material.Alarm";

        public AlarmMonitorWidgetDescriptor() : base("Тревожный монитор", "Виджет Тревожный монитор", "alarmMonitor")
        {
        }

        public override Widget CreateWidget() => new AlarmMonitorWidget();
    }
}
