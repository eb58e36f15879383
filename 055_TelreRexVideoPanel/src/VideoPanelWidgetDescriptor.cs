using TelreRex.Client.SDK;

namespace TelreRex.VideoPanel
{
    public class VideoPanelWidgetDescriptor : WidgetDescriptor
    {
        public override Type WidgetType { get; } = typeof(VideoPanelWidget);

        public override string IconName { get; } = "Material.ViewGrid";

        public VideoPanelWidgetDescriptor() : base("Видеопанели", "Виджет Видеопанели", "videoPanel")
        {
        }

        public override Widget CreateWidget() => new VideoPanelWidget();
    }
}
