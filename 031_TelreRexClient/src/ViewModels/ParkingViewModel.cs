using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// One stay of a car in a parking: its entry and, once the car has left, its exit, with the
    /// car's dictionary record.
    /// </summary>
    public class ParkingViewModel : NotifyObject, IEventVisitable, IAnalyticsEntity
    {
        private CarProperties _carProperties;

        public ParkingViewModel(ParkingEvent parkingEvent, string enterChannelName, string exitChannelName, CarProperties carProperties)
        {
            Event = parkingEvent ?? throw new ArgumentNullException(nameof(parkingEvent));
            EnterEvent = parkingEvent.Enter == null ? null : new ParkingEventPropertiesViewModel(parkingEvent.Enter, enterChannelName);
            ExitEvent = parkingEvent.Exit == null ? null : new ParkingEventPropertiesViewModel(parkingEvent.Exit, exitChannelName);
            _carProperties = carProperties;
        }

        public ParkingEvent Event { get; }

        public string ID => Event.ID;

        public string ParkingID => Event.ParkingID;

        public string Number => Event.Number;

        public string Country => Event.Country;

        public Marker ServerMarker => Event.ServerMarker;

        public ParkingEventPropertiesViewModel EnterEvent { get; }

        public ParkingEventPropertiesViewModel ExitEvent { get; }

        /// <summary>
        /// From entry to exit; a car still in the parking counts up to now.
        /// </summary>
        public TimeSpan Duration => EnterEvent == null
            ? TimeSpan.Zero
            : (ExitEvent?.Timestamp ?? DateTime.Now) - EnterEvent.Timestamp;

        public CarProperties CarProperties
        {
            get => _carProperties;
            private set => SetProperty(ref _carProperties, value);
        }

        /// <summary>
        /// Finds the car of the entry's trace through the plate recognition of the parking's server
        /// and takes its record from the car dictionary. Failures are logged and leave the record
        /// unset.
        /// </summary>
        public async Task SetSpecificPropertiesAsync(ICarsDictionaryService carsDictionaryService,
            ICarRecognitionService carRecognitionService, CancellationToken cancellationToken, ILogger logger)
        {
            var traceId = EnterEvent?.TraceID ?? ExitEvent?.TraceID;
            if (traceId == null)
                return;

            try
            {
                var recognition = carRecognitionService.TryCarRecognition(ServerMarker);
                if (recognition == null)
                    return;

                var response = await recognition.GetEventsAsync(new GetEventsRequest(new[] { traceId }, false), cancellationToken)
                    .ConfigureAwait(false);
                var carId = response?.Appearances?.FirstOrDefault(x => x?.CarID != null)?.CarID;
                if (carId != null)
                    CarProperties = await carsDictionaryService.FindCarAsync(carId, ServerMarker).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger?.LogError(e, "Car data of parking {ParkingId} (trace {TraceId}) failed", ID, traceId);
            }
        }

        public void Accept(IEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
