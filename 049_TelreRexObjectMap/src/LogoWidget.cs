using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap
{
    /// <summary>
    /// Виджет логотипа: ничего не хранит
    /// </summary>
    [DataContract(Namespace = "", Name = "LogoWidget")]
    public class LogoWidget : Widget
    {
        private WidgetDescriptor _descriptor = new LogoWidgetDescriptor();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _descriptor = new LogoWidgetDescriptor();

        public override WidgetDescriptor Descriptor => _descriptor;
    }
}
