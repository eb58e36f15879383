using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// The car events of a frame as the bus populates its message: the repeated passages of its
    /// recognized plates are counted against the traces stored before, its plates are stored as
    /// traces, the parking service opens and closes parkings with them, and passages and parkings
    /// are stored.
    /// </summary>
    public sealed class CarEventsRecorder
    {
        private readonly SqliteCarsDatabase _database;
        private readonly IParkingService _parking;
        private readonly IRepeatedPassageService _repeatedPassages;
        private readonly IChannelMarkerService _markers;

        public CarEventsRecorder(SqliteCarsDatabase database, IParkingService parking, IRepeatedPassageService repeatedPassages,
            IChannelMarkerService markers)
        {
            _database = database ?? throw new ArgumentNullException(nameof(database));
            _parking = parking ?? throw new ArgumentNullException(nameof(parking));
            _repeatedPassages = repeatedPassages ?? throw new ArgumentNullException(nameof(repeatedPassages));
            _markers = markers ?? throw new ArgumentNullException(nameof(markers));
        }

        /// <summary>
        /// Returns the frame's parking information, or null for a frame without plates or a channel
        /// without parking.
        /// </summary>
        public async Task<ParkingInfo> RecordAsync(FrameResult frame, CancellationToken cancellationToken)
        {
            var plates = frame.Events.OfType<LicensePlateEvent>().ToArray();
            if (plates.Length == 0)
                return null;

            var repeated = await _repeatedPassages.ProcessAsync(frame.ChannelID, plates.OfType<LicensePlateRecognizedEvent>(), cancellationToken);
            var channel = _markers.GetMarker(frame.ChannelID);
            foreach (var plate in plates)
                await _database.SaveTraceAsync(new LicensePlateAppearance
                {
                    ID = plate.NumberID,
                    Channel = channel,
                    StartTime = plate.EventTime,
                    EndTime = plate.EventTime,
                    Number = plate.Number,
                    Country = plate.Country,
                    Confidence = plate.Confidence,
                    Direction = plate.Direction,
                    Status = plate switch
                    {
                        LicensePlateRecognizedEvent => NumberRecognitionState.Recognized,
                        LicensePlateNumberNotFoundEvent => NumberRecognitionState.NotFound,
                        _ => NumberRecognitionState.NotRecognized,
                    },
                    CarID = (plate as LicensePlateRecognizedEvent)?.Car?.ID,
                }, cancellationToken);
            if (repeated != null)
                await _database.SavePassagesAsync(repeated.PassageExceededEvents, cancellationToken);

            var parking = await _parking.ProcessParkingAsync(new ProcessParkingRequest { ChannelID = frame.ChannelID, Events = plates }, cancellationToken);
            foreach (var parkingEvent in parking?.ParkingEvents ?? Array.Empty<ParkingEvent>())
                await _database.SaveParkingAsync(parkingEvent, cancellationToken);
            return parking;
        }
    }
}
