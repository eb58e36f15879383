using TelreRex.Client.SDK;

namespace TelreRex.Reports
{
    public class ReportsWidgetDescriptor : WidgetDescriptor
    {
        public override Type WidgetType { get; } = typeof(ReportsWidget);

        public override string IconName { get; } = "Material.ChartBar";

        public ReportsWidgetDescriptor() : base("Отчёты", "Виджет Отчёты", "reports")
        {
        }

        public override Widget CreateWidget() => new ReportsWidget();
    }
}
