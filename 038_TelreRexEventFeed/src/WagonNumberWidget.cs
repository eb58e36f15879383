/*
 * Wagon-number variant of the number widget with a fixed pair of event types and an event filter
 * limited to WagonNumberEvent.
 */
using System;
using TelreRex.Client;
using TelreRex.Client.SDK;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace TelreRex.EventFeed
{
    /// <summary>
    /// Лента событий c распознаванием номеров автомобилей или вагонов
    /// </summary>
    [DataContract(Namespace = "", Name = "WagonNumberWidget")]
    public class WagonNumberWidget : NumberWidget
    {
        #region Fields

        private WidgetDescriptor _descriptor = new WagonNumberWidgetDescriptor();

        #endregion

        #region Properties

        public override WidgetDescriptor Descriptor => _descriptor;

        #endregion

        public WagonNumberWidget()
        {
            // Both recognized and unrecognized wagon events are listed.
            EventTypes = new ObservableCollection<Type>()
            {
                typeof(WagonNumberRecognizedEvent),
                typeof(WagonNumberUnrecognizedEvent)
            };
        }

        /// <summary>
        /// EventTypes is not serialized, so the same two types are restored here along with the
        /// descriptor.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _descriptor = new WagonNumberWidgetDescriptor();
            EventTypes = new ObservableCollection<Type>()
            {
                typeof(WagonNumberRecognizedEvent),
                typeof(WagonNumberUnrecognizedEvent)
            };
        }

        public override bool CanAddEvent(AnalyticsEvent ev)
        {
            // Only WagonNumberEvent instances, including any subclasses, are accepted; every other
            // event is rejected.
            return ev is WagonNumberEvent;
        }
    }
}
