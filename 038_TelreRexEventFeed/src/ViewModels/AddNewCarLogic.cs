/*
 * Adds a car to a recognition server's dictionary based on a number-recognition event, then
 * refreshes that event and every loaded event with the same plate. The server is resolved on each
 * use. It is the event's source marker if there is one, otherwise the first server behind the
 * tracked number-recognition channels that offers car recognition. After the add, the dictionary
 * entry is forgotten and fetched again, the triggering event is marked recognized on the server if
 * needed, and matching events receive the new car data. Owner, model and color additions and the
 * info filler all go to the same resolved server.
 */
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.ViewModels;

namespace TelreRex.EventFeed.ViewModels
{
    public class AddNewCarLogic
    {
        public AddNewCarLogic(CarNumberEventViewModel @event, IReadOnlyCollection<AnalyticsEventViewModel> events,
                              ReadOnlyObservableCollection<TrackedAnalyticsChannel> numberRecognitionChannels,
                              Client.SDK.IAnalyticsLinkService analyticsLinkService,
                              Client.SDK.ICarRecognitionService carRecognitionService,
                              Client.SDK.ICarsDictionaryService carsDictionaryService)
        {
            Event = @event;
            Events = events ?? throw new ArgumentNullException(nameof(events));
            NumberRecognitionChannels = numberRecognitionChannels ?? throw new ArgumentNullException(nameof(numberRecognitionChannels));
            AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
            CarRecognitionService = carRecognitionService ?? throw new ArgumentNullException(nameof(carRecognitionService));
            CarsDictionaryService = carsDictionaryService ?? throw new ArgumentNullException(nameof(carsDictionaryService));
        }

        /// <summary>
        /// Resolved anew on every access, so each use repeats the server lookup and can throw
        /// AnalyticsException when no recognizer is available.
        /// </summary>
        ICarRecognition Recognizer => GetServer(Event?.OriginalSource);

        public string Number => Event?.Number;
        public Country Country => Event?.Country;

        public async Task<AddNumberResult> AddCarAsync(AddCarProperties addCarProperties,
                                                       CancellationToken cancellationToken)
        {
            // Captured once so that the add and the later state edit both go to the same server.
            ICarRecognition recognizer = Recognizer;
            CarProperties addAutoResult = await recognizer.AddCarAsync(addCarProperties, cancellationToken)
                .ConfigureAwait(false);
            // The entry for the new ID is forgotten before it is looked up again, so the event
            // gets the record read after the add.
            CarsDictionaryService.ForgetCar(addAutoResult.ID);
            // Without an event, the lookup falls back to the first car-recognition server found
            // through the channels.
            addAutoResult = await CarsDictionaryService.FindCarAsync(addAutoResult.ID,
                Event?.OriginalSource ?? GetAnyServer()).ConfigureAwait(false);

            if (Event is not null)
            {
                Event.UpdateEvent(addAutoResult);

                // Only an event not yet recognized is edited on the server, and the edit's result
                // overwrites the event's data a second time.
                if (Event.State != RecognitionStates.Recognized)
                {
                    EditCarNumberRequest request = new()
                    {
                        ID = Event.ID,
                        State = RecognitionStates.Recognized
                    };
                    var editResult = await recognizer.EditEventAsync(request, cancellationToken).ConfigureAwait(false);
                    Event.UpdateEvent(editResult);
                }
            }

            // This runs even when Event is null, so other loaded events with the same plate still
            // get the new car.
            UpdateEvents(Events, addAutoResult);

            return new AddNumberResult();
        }

        private static void UpdateEvents(IReadOnlyCollection<AnalyticsEventViewModel> collection, CarProperties carProperties)
        {
            // Cast throws InvalidCastException if the collection holds an event that is not a
            // CarNumberEventViewModel. Matching is by exact plate string.
            foreach (CarNumberEventViewModel e in collection.Cast<CarNumberEventViewModel>()
                .Where(x => x.Number == carProperties.CarNumber.Number))
            {
                if (e.State == RecognitionStates.Recognized)
                {
                    e.UpdateEvent(carProperties);
                }
                else
                {
                    // Events that share the plate but are not recognized have their car data
                    // cleared rather than set.
                    e.UpdateEvent((CarProperties)null);
                }
            }
        }

        public Task<CarOwner> AddOwnerAsync(AddCarOwner newOwner, CancellationToken cancellationToken)
        {
            return Recognizer.AddOwnerAsync(newOwner, cancellationToken);
        }

        public Task<CarModel> AddModelAsync(AddCarModel newModel, CancellationToken cancellationToken)
        {
            return Recognizer.AddModelAsync(newModel, cancellationToken);
        }

        public Task<CarColor> AddColorAsync(AddCarColor newColor, CancellationToken cancellationToken)
        {
            return Recognizer.AddColorAsync(newColor, cancellationToken);
        }

        public CarInfoFilling GetInfoFiller()
        {
            return new CarInfoFilling(Recognizer);
        }

        /// <summary>
        /// If neither the given marker nor any channel server yields a recognizer, an
        /// AnalyticsException is thrown.
        /// </summary>
        private ICarRecognition GetServer(Marker? serverMarker)
        {
            if (serverMarker is null)
            {
                serverMarker = GetAnyServer();
            }

            var recognizer = CarRecognitionService.TryCarRecognition(serverMarker);
            if (recognizer is null)
            {
                throw new AnalyticsException("Не удалось подключиться к серверу");
            }
            return recognizer;
        }

        private CarNumberEventViewModel Event { get; }
        private IReadOnlyCollection<AnalyticsEventViewModel> Events { get; }
        private ReadOnlyObservableCollection<TrackedAnalyticsChannel> NumberRecognitionChannels { get; }
        private Client.SDK.IAnalyticsLinkService AnalyticsLinkService { get; }
        private Client.SDK.ICarRecognitionService CarRecognitionService { get; }
        private Client.SDK.ICarsDictionaryService CarsDictionaryService { get; }

        private IEnumerable<Client.SDK.IServer> GetAnalyticServers()
        {
            // Takes the servers of all analyzers linked to tracked channels that have a non-null
            // Channel, and keeps only those with car-recognition analytics. Distinct means two
            // channels on one server yield that server once.
            return NumberRecognitionChannels.Select(x => x.Channel)
                .Where(x => x is not null)
                .SelectMany(x => AnalyticsLinkService.GetAnalyzers(x!))
                .Select(x => x.Server)
                .Where(x => x.Analytics?.CarRecognition is not null)
                .Distinct();
        }

        private Marker? GetAnyServer()
        {
            // Channel order decides which server is picked. The result is null when no server
            // qualifies.
            return GetAnalyticServers().FirstOrDefault()?.Marker;
        }
    }
}
