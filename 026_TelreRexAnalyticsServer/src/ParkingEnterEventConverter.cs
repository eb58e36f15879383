/*
 * Builds a client parking-enter event from the analytics one by converting the nested enter
 * properties through ParkingHelper and copying the identifying fields. It derives from
 * ServiceEventConverter rather than EventConverter and reports under the LicensePlateRecognition
 * type, the same type the plate-recognized converter uses.
 */
using ParkingProperties = TelreRex.Client.SDK.ParkingProperties;
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.ParkingEnterEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.ParkingEnterEvent;

namespace TelreRex.AnalyticsServer;


internal class ParkingEnterEventConverter
    : ServiceEventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    /// <summary>
    /// Expression-bodied rather than initialized, as in the EventConverter subclasses; each read
    /// returns the same constant.
    /// </summary>
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LicensePlateRecognition;
    public override EventFilterType FilterType => EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent parkingEvent)
    {
        // The enter properties are converted before the event is built so the result can be set in
        // the object initializer; the markers only feed the constructor.
        ParkingProperties parkingProperties = ParkingHelper
            .ConvertProperties(parkingEvent.Enter);

        return new ClientAnalyticsEvent(source, originalSource)
        {
            ID = parkingEvent.ID,
            ParkingID = parkingEvent.ParkingID,
            Timestamp = parkingEvent.Timestamp,
            Number = parkingEvent.Number,
            Country = parkingEvent.Country,
            Enter = parkingProperties
        };
    }
}
