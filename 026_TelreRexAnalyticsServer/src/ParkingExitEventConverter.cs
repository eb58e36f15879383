/*
 * Builds a client parking-exit event from the analytics one, converting both the enter and exit
 * properties through ParkingHelper and copying the identifying fields. Like the enter converter,
 * it derives from ServiceEventConverter and reports under the LicensePlateRecognition type.
 */
using ParkingProperties = TelreRex.Client.SDK.ParkingProperties;
using Marker = TelreRex.Client.SDK.Marker;
using CommonAnalyticsEvent = TelreRex.Analytics.SDK.ParkingExitEvent;
using ClientAnalyticsEvent = TelreRex.Client.SDK.ParkingExitEvent;

namespace TelreRex.AnalyticsServer;


internal class ParkingExitEventConverter
    : ServiceEventConverter<CommonAnalyticsEvent, ClientAnalyticsEvent>
{
    public override Analytics.SDK.EventType EventType => Analytics.SDK.EventType.LicensePlateRecognition;
    public override EventFilterType FilterType => EventFilterType.Both;


    public override ClientAnalyticsEvent Convert(Marker source, Marker originalSource,
        CommonAnalyticsEvent parkingEvent)
    {
        // Enter and Exit are converted in two separate calls, so both stages reach the client in
        // its own ParkingProperties type.
        ParkingProperties parkingEnter = ParkingHelper
            .ConvertProperties(parkingEvent.Enter);

        ParkingProperties parkingExit = ParkingHelper
            .ConvertProperties(parkingEvent.Exit);

        // ID, ParkingID, Timestamp, Number and Country are copied directly, matching the fields
        // the enter converter sets.
        return new ClientAnalyticsEvent(source, originalSource)
        {
            ID = parkingEvent.ID,
            ParkingID = parkingEvent.ParkingID,
            Timestamp = parkingEvent.Timestamp,
            Number = parkingEvent.Number,
            Country = parkingEvent.Country,
            Enter = parkingEnter,
            Exit = parkingExit
        };
    }
}
