using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using TelreRex.VideoPanel.VideoPanelEvents;

namespace TelreRex.VideoPanel.Views
{
    /// <summary>
    /// Groups the event types of a rule's list: first those that the source channel's analytics
    /// gives, then the others.
    /// </summary>
    public class AlarmEventTypeGroupDescription : GroupDescription
    {
        private readonly IReadOnlyList<IVideoPanelDeviceEventType> _suitableTypes;

        public AlarmEventTypeGroupDescription(IReadOnlyList<IVideoPanelDeviceEventType> suitableTypes)
        {
            _suitableTypes = suitableTypes ?? [];
        }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture) =>
            item is IVideoPanelDeviceEventType eventType && _suitableTypes.Contains(eventType)
                ? "Аналитика канала"
                : "Остальные";
    }
}
