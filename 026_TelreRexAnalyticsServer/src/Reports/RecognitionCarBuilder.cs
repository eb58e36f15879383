/*
 * Adapts the client SDK's car-recognition interface to the analytics server's HTTP API: each
 * public method validates its argument, maps the client request into an HTTP SDK request, calls
 * the matching HttpService endpoint with freshly built request parameters, and maps the reply back
 * into client SDK types. Plate events go through a two-step search-then-fetch flow:
 * FindEventsAsync returns trace ids and GetEventsAsync loads those traces. The car registry
 * methods read or add cars, owners, models, colors, groups and conditions. Alarm events are served
 * only when the server reports plate-condition support. Failures leave through
 * AnalyticsExceptionEx.WrapException, except where a NotFound reply is turned into null.
 */
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Play;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CarGroup = TelreRex.Client.SDK.CarGroup;
using CarOwner = TelreRex.Client.SDK.CarOwner;
using CarColor = TelreRex.Client.SDK.CarColor;
using LicensePlateAppearance = TelreRex.Client.SDK.LicensePlateAppearance;
using AlarmConditionDescription = TelreRex.Client.SDK.AlarmConditionDescription;
using AddCarOwner = TelreRex.Client.SDK.AddCarOwner;
using AddCarModel = TelreRex.Client.SDK.AddCarModel;
using AddCarColor = TelreRex.Client.SDK.AddCarColor;
using GetEventsRequest = TelreRex.Client.SDK.GetEventsRequest;

namespace TelreRex.AnalyticsServer.Reports
{
    /// <summary>
    /// Holds no mutable state besides the server and the HTTP service given at construction, so
    /// every call builds its own request parameters from them.
    /// </summary>
    public class RecognitionCarBuilder : ICarRecognition
    {
        /// <summary>
        /// Timeout handed to AuthServerParameter with each request; all calls in this class share
        /// the same 10-second value.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);
        
        private AnalyticsServer Server { get; }
        private AnalyticServiceHttp HttpService { get; }
        /// <summary>
        /// Called once per HTTP call rather than cached, so each request gets parameters built from
        /// the server's current data.
        /// </summary>
        private RequestParameters GetParameters() { return AuthServerParameter.GetParameters(Server, RequestTimeout); }

        /// <summary>
        /// Both dependencies are required; a null for either fails here instead of on the first
        /// request.
        /// </summary>
        public RecognitionCarBuilder(AnalyticsServer server, AnalyticServiceHttp httpService)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            HttpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
        }

        /// <summary>
        /// Latest plate events on the given markers: first finds up to request.Count trace ids
        /// newest first, then fetches full traces for exactly those ids, so the reply follows the
        /// order the find step returned.
        /// </summary>
        public async Task<LicensePlateAppearanceResponse> GetRecentEventsAsync(LastCarNumberRecognitionRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            try
            {
                // Only markers, count and states are copied; filters such as conditions are left
                // unset, so the plate-conditions feature check in FindEventsAsync does not empty
                // the result for this call.
                FindCarEventRequest findRequest = new FindCarEventRequest
                {
                    Markers = request.Markers,
                    Count = request.Count,
                    OrderByDescending = true,
                    States = request.States
                };
                ObjectAppearanceIdResponse findResponse = await FindEventsAsync(findRequest, cancellationToken).ConfigureAwait(false);
                // The ids come straight from the find step; if it found nothing, the fetch is
                // still made with an empty id list.
                GetEventsRequest getRequest = new GetEventsRequest(findResponse.Ids, true);
                return await GetEventsAsync(getRequest, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Instance method, unlike the other Convert overloads, because it stamps each appearance
        /// with this server's marker. The channel UUID becomes the source marker, and ClassType is
        /// always Plate whatever the trace holds.
        /// </summary>
        private LicensePlateAppearance Convert(TelreRex.Analytics.SDK.LicensePlateAppearance lpa)
        {
            return new LicensePlateAppearance
            {
                ID = lpa.ID,
                NumberFrames = lpa.NumberFrames.Select(x => RecognitionHelper.ToPhotoWithData(x)).ToList(),
                SceneFrame = RecognitionHelper.ToPhotoWithData(lpa.SceneFrame),
                StartTime = lpa.StartTime,
                EndTime = lpa.EndTime,
                Number = lpa.Number,
                Direction = DirectionConverters.Convert(lpa.Direction),
                State = TypeConverters.Convert(lpa.State),
                ServerMarker = Server.Marker,
                SourceMarker = TypeConverters.ConvertMarker(lpa.ChannelUuid),
                WasModified = lpa.WasModified,
                Country = lpa.Country,
                CarID = lpa.CarID,
                ClassType = ObjectClassTypesConverter.Convert(ObjectClassType.Plate)
            };
        }

        /// <summary>
        /// Returns only trace ids; callers pass them to GetEventsAsync to load the traces
        /// themselves.
        /// </summary>
        public async Task<ObjectAppearanceIdResponse> FindEventsAsync(FindCarEventRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            try
            {
                // A condition filter on a server without plate-condition support yields an empty
                // id list without any HTTP call. Example: one condition id against such a server
                // returns zero ids, while a request with a null or empty Conditions list still
                // queries the server.
                if (request.Conditions?.Count > 0 && !AnalyticsServerFeatures.IsLicensePlateConditionsSupported(Server))
                    return new ObjectAppearanceIdResponse { Ids = new List<string>() };

                // ConvertRequest turns every client filter into an include/exclude rule before the
                // request is sent.
                FindTracesRequest httpRequest = ConvertRequest(request);
                FindTracesResponse httpResponse = await HttpService.LicensePlateRecognition.FindTracesAsync(httpRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
                return new ObjectAppearanceIdResponse { Ids = httpResponse.Traces };
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Loads the traces named in request.Ids and maps each one through the instance Convert, so
        /// every appearance carries this server's marker.
        /// </summary>
        public async Task<LicensePlateAppearanceResponse> GetEventsAsync(GetEventsRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            try
            {
                GetTracesRequest httpRequest = ConvertRequest(request);
                GetTracesResponse httpResponse = await HttpService.LicensePlateRecognition.GetTracesAsync(httpRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
                // Select(Convert) resolves to the overload that takes the HTTP SDK
                // LicensePlateAppearance, because that is the element type of Traces.
                IReadOnlyList<LicensePlateAppearance> appearances = httpResponse.Traces.Select(Convert).ToList();
                return new LicensePlateAppearanceResponse { Appearances = appearances };
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Sends only number, direction, state and country to the server, and returns the trace as
        /// the server reports it after the change, not a copy built locally.
        /// </summary>
        public async Task<LicensePlateAppearance> EditEventAsync(EditCarNumberRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            try
            {
                // The inner try turns a BadRequest reply into the same plain exception used for a
                // null reply. The outer catch then passes both cases, and every other failure,
                // through WrapException.
                try
                {
                    ModifyCarTraceRequest httpRequest = new ModifyCarTraceRequest
                    {
                        TraceId = request.ID,
                        Modify = new ModifyCarTrace
                        {
                            Number = request.Number,
                            Direction = DirectionConverters.Convert(request.MoveDirection),
                            State = request.State is null ? null : TypeConverters.Convert(request.State),
                            Country = request.Country
                        }
                    };
                    TelreRex.Analytics.SDK.LicensePlateAppearance httpResponse = await HttpService.LicensePlateRecognition.ModifyCarTraceAsync(httpRequest, GetParameters(), cancellationToken)
                        .ConfigureAwait(false);
                    // A null body after a successful call is treated like a rejected edit and
                    // raises the same message as the BadRequest branch.
                    if (httpResponse == null)
                        throw new Exception("Не удалось изменить данные о событии. Попробуйте позже.");
                    return Convert(httpResponse);
                }
                catch (HttpSendErrorException ex) when(ex.StatusCode == HttpStatusCode.BadRequest)
                {
                    // The original HTTP exception is kept as the inner exception, so the status
                    // code stays available beneath the localized message.
                    throw new Exception("Не удалось изменить данные о событии. Попробуйте позже.", ex);
                }
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Groups are mapped without a null filter, unlike owners, colors, models and cars, so a
        /// null entry in the reply would fail inside the static Convert.
        /// </summary>
        public async Task<IReadOnlyList<CarGroup>> GetAllCarGroupsAsync(CancellationToken cancellationToken)
        {
            try
            {
                IEnumerable<TelreRex.Analytics.SDK.CarGroup> groups = await HttpService.LicensePlateRecognition.GetAllCarGroupsAsync(GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                return groups.Select(Convert).ToList();
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Plain copy of id, color and name. It is also used by ConvertGroups when a car's group
        /// list is mapped.
        /// </summary>
        private static CarGroup Convert(TelreRex.Analytics.SDK.CarGroup carGroup)
        {
            return new CarGroup
            {
                ID = carGroup.ID,
                Color = carGroup.Color,
                Name = carGroup.Name
            };
        }

        public async Task<IReadOnlyList<CarOwner>> GetAllCarOwnersAsync(CancellationToken cancellationToken)
        {
            try
            {
                IEnumerable<TelreRex.Analytics.SDK.CarOwner> owners = await HttpService.LicensePlateRecognition.GetAllCarOwnersAsync(GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                // Null entries in the server list are dropped before mapping, so the result may be
                // shorter than the raw reply.
                return owners.Where(x => x != null).Select(ConvertOwner).ToList();
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        public async Task<IReadOnlyList<CarColor>> GetAllCarColorsAsync(CancellationToken cancellationToken)
        {
            try
            {
                IEnumerable<TelreRex.Analytics.SDK.CarColor> colors = await HttpService.LicensePlateRecognition.GetAllCarColorsAsync(GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                return colors.Where(x => x != null).Select(ConvertColor).ToList();
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        public async Task<IReadOnlyList<AlarmConditionDescription>> GetAllCarConditionsAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Servers without plate-condition support get an empty list and are never asked
                // for condition descriptions.
                if (!AnalyticsServerFeatures.IsLicensePlateConditionsSupported(Server))
                    return new List<AlarmConditionDescription>();
                
                IEnumerable<TelreRex.Analytics.SDK.AlarmConditionDescription> conditions = await HttpService.LicensePlateConditions
                    .ReadAllDescriptionsAsync(GetParameters(), cancellationToken).ConfigureAwait(false);
                return conditions.Where(x => x != null).Select(ConvertCondition).ToList();
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        private static AlarmConditionDescription ConvertCondition(TelreRex.Analytics.SDK.AlarmConditionDescription condition)
        {
            return new AlarmConditionDescription(condition.Id, condition.Name, condition.Description);
        }

        private static CarColor ConvertColor(TelreRex.Analytics.SDK.CarColor color)
        {
            return new CarColor(color.ID, color.Name, color.Color);
        }

        public async Task<IReadOnlyList<CarProperties>> GetAllCarsAsync(CancellationToken cancellationToken)
        {
            try
            {
                // An empty id array and a null second argument are passed to request the whole car
                // list without narrowing.
                IEnumerable<GetCarProperties> cars = await HttpService.LicensePlateRecognition.GetAllCarsAsync(Array.Empty<string>(), null, GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                return cars.Where(x => x != null).Select(Convert).ToList();
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Adds a car and returns the stored record mapped back to CarProperties. A null reply and
        /// an HTTP Conflict both raise the same "already exists" message before WrapException.
        /// </summary>
        public async Task<CarProperties> AddCarAsync(AddCarProperties request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            try
            {
                try
                {
                    GetCarProperties car = await HttpService.LicensePlateRecognition.AddCarAsync(Convert(request), GetParameters(), cancellationToken).ConfigureAwait(false);
                    if (car == null)
                        throw new Exception("Авто с данным номером уже существует!");
                    return Convert(car);
                }
                catch (HttpSendErrorException ex) when(ex.StatusCode == HttpStatusCode.Conflict)
                {
                    // Conflict becomes the same message as a null reply, with the HTTP exception
                    // kept as the inner exception.
                    throw new Exception("Авто с данным номером уже существует!", ex);
                }
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Public and static so other code can map HTTP car records without an instance. Model,
        /// owner and color stay null when absent, and groups become an empty list instead of null.
        /// </summary>
        public static CarProperties Convert(GetCarProperties car)
        {
            // The CarNumber carries the country the server stored for the car.
            var number = new CarNumber(car.Number, car.Country);
            CarModel model = car.Model == null ? null : ConvertModel(car.Model);
            CarOwner owner = car.Owner is null ? null : ConvertOwner(car.Owner);
            CarColor color = car.Color is null ? null : ConvertColor(car.Color);
            // ConvertGroups returns an empty array for a null group list, so CarProperties never
            // receives null groups.
            IReadOnlyList<CarGroup> groups = ConvertGroups(car.Groups);
            return new CarProperties(car.ID, number, model, owner, color, car.Information, groups);
        }

        private static IReadOnlyList<CarGroup> ConvertGroups(IEnumerable<TelreRex.Analytics.SDK.CarGroup> groups)
        {
            if (groups == null)
                return Array.Empty<CarGroup>();
            return groups.Select(Convert).ToArray();
        }

        private static CarModel ConvertModel(TelreRex.Analytics.SDK.CarBrandModel model)
        {
            return new CarModel(model.ID, model.Brand, model.Model);
        }

        /// <summary>
        /// Only the three name parts are sent, since the server assigns the owner id; a null reply
        /// is reported as an owner that already exists.
        /// </summary>
        public async Task<CarOwner> AddOwnerAsync(AddCarOwner request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            try
            {
                TelreRex.Analytics.SDK.CarOwner owner = await HttpService.LicensePlateRecognition.AddCarOwnerAsync(ConvertOwner(request), GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                if (owner == null)
                    throw new Exception("Владелец уже добавлен!");
                return ConvertOwner(owner);
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// The two ConvertOwner overloads differ only in parameter type: this one reads a server
        /// owner including its id, the next one builds an add request without an id.
        /// </summary>
        private static CarOwner ConvertOwner(TelreRex.Analytics.SDK.CarOwner owner)
        {
            return new CarOwner(owner.ID, owner.FirstName, owner.MiddleName, owner.LastName);
        }

        private static TelreRex.Analytics.SDK.AddCarOwner ConvertOwner(AddCarOwner owner)
        {
            return new TelreRex.Analytics.SDK.AddCarOwner
            {
                FirstName = owner.FirstName,
                MiddleName = owner.MiddleName,
                LastName = owner.LastName
            };
        }

        /// <summary>
        /// A null request is not checked here, so it surfaces from Convert as an exception that
        /// WrapException receives.
        /// </summary>
        public async Task<CarModel> AddModelAsync(AddCarModel request, CancellationToken cancellationToken)
        {
            try
            {
                var httpRequest = Convert(request);
                CarBrandModel model = await HttpService.LicensePlateRecognition.AddCarModelAsync(httpRequest, GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                // A null reply is read as a duplicate model, in line with how AddOwnerAsync and
                // AddColorAsync treat a null reply.
                if (model == null)
                    throw new Exception("Модель уже добавлена!");
                return ConvertModel(model);
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        private static TelreRex.Analytics.SDK.AddCarModel Convert(AddCarModel request)
        {
            return new TelreRex.Analytics.SDK.AddCarModel
            {
                Brand = request.Brand,
                Model = request.Model,
            };
        }

        /// <summary>
        /// Same pattern as AddModelAsync: send the name and color, and treat a null reply as a
        /// color that already exists.
        /// </summary>
        public async Task<CarColor> AddColorAsync(AddCarColor request, CancellationToken cancellationToken)
        {
            try
            {
                TelreRex.Analytics.SDK.CarColor color = await HttpService.LicensePlateRecognition.AddCarColorAsync(Convert(request), GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                if (color == null)
                    throw new Exception("Цвет уже добавлен!");
                return ConvertColor(color);
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        private static TelreRex.Analytics.SDK.AddCarColor Convert(AddCarColor color)
        {
            return new TelreRex.Analytics.SDK.AddCarColor
            {
                Color = color.Color,
                Name = color.Name
            };
        }

        /// <summary>
        /// Looks a car up by number and country. Both a null reply and an HTTP NotFound give null,
        /// so a caller can tell "no such car" from a real failure, which still throws.
        /// </summary>
        public async Task<CarProperties> FindCarAsync(FindCarRequest request, CancellationToken cancellationToken)
        {
            try
            {
                GetCarProperties car = await HttpService.LicensePlateRecognition.FindCarByNumberAsync(Convert(request), GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                if (car == null)
                    return null;
                return Convert(car);
            }
            catch (HttpSendErrorException ex) when(ex.StatusCode == HttpStatusCode.NotFound)
            {
                // This filtered catch is listed before the general one, so NotFound never reaches
                // WrapException.
                return null;
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Same contract as FindCarAsync but keyed by car id: a missing car gives null, while any
        /// other failure is wrapped and rethrown.
        /// </summary>
        public async Task<CarProperties> GetCarAsync(string carID, CancellationToken cancellationToken)
        {
            try
            {
                GetCarProperties car = await HttpService.LicensePlateRecognition.GetCarAsync(carID, GetParameters(), cancellationToken).ConfigureAwait(false);
                if (car == null)
                    return null;
                return Convert(car);
            }
            catch (HttpSendErrorException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Splits the client CarNumber into the separate number and country fields the HTTP lookup
        /// expects; request.CarNumber must not be null.
        /// </summary>
        private static FindCarByNumberRequest Convert(FindCarRequest request)
        {
            return new FindCarByNumberRequest
            {
                Number = request.CarNumber.Number,
                Country = request.CarNumber.Country
            };
        }

        public async Task<IReadOnlyList<CarModel>> GetAllCarModelsAsync(CancellationToken cancellationToken)
        {
            try
            {
                IEnumerable<CarBrandModel> models = await HttpService.LicensePlateRecognition.GetAllCarModelsAsync(GetParameters(), cancellationToken)
                    .ConfigureAwait(false);
                return models.Where(x => x != null).Select(ConvertModel).ToList();
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Groups are sent as CarGroup objects carrying only their ID; names and colors are left
        /// unset in the add request. GroupIds must not be null, or the Select throws.
        /// </summary>
        private static CarAddInfo Convert(AddCarProperties car)
        {
            return new CarAddInfo
            {
                AutoOwnerID = car.OwnerId,
                ColorId = car.ColorId,
                Groups = car.GroupIds.Select(x => new TelreRex.Analytics.SDK.CarGroup { ID = x }).ToList(),
                Number = car.CarNumber.Number,
                Country = car.CarNumber.Country,
                ModelID = car.ModelId
            };
        }

        /// <summary>
        /// Every client filter becomes an include/exclude rule through BuilderHelper, and the times
        /// are passed through AsUnspecified before sending.
        /// </summary>
        private static FindTracesRequest ConvertRequest(FindCarEventRequest request)
        {
            IncludeExcludeRule<NumberRecognitionState> states = BuilderHelper.CreateStatusRule(request.States);
            // The single Direction is wrapped in a one-element array because the rule builder
            // takes a sequence.
            IncludeExcludeRule<MovingDirection> directions = BuilderHelper.CreateDirectionsRule(new[] { request.Direction });
            IncludeExcludeRule<string> colors = BuilderHelper.ConvertToRule(request.Colors);
            IncludeExcludeRule<string> groups = BuilderHelper.ConvertToRule(request.Groups);
            IncludeExcludeRule<string> ownersIds = BuilderHelper.ConvertToRule(request.OwnerId);
            IncludeExcludeRule<string> modelIds = BuilderHelper.ConvertToRule(request.ModelId);
            IncludeExcludeRule<string> numbers = BuilderHelper.ConvertToRule(request.Number);
            IncludeExcludeRule<string> countries = BuilderHelper.ConvertToRule(request.Country);
            IncludeExcludeRule<string> conditions = BuilderHelper.ConvertToRule(request.Conditions);
            return new FindTracesRequest
            {
                StartTime = request.StartTime.AsUnspecified(),
                EndTime = request.EndTime.AsUnspecified(),
                Markers = request.Markers.Select(x => TypeConverters.ConvertMarker(x)).ToList(),
                Filters = new TraceFilters
                {
                    Numbers = numbers,
                    Countries = countries,
                    States = states,
                    Colors = colors,
                    Directions = directions,
                    Owners = ownersIds,
                    Models = modelIds,
                    Groups = groups,
                    Conditions = conditions
                },
                Count = request.Count,
                OrderByDescending = request.OrderByDescending
            };
        }

        /// <summary>
        /// Direct field copy of ids and the WithImages flag; no filtering happens at this step.
        /// </summary>
        private static GetTracesRequest ConvertRequest(GetEventsRequest request)
        {
            return new GetTracesRequest
            {
                Traces = request.Ids,
                WithImages = request.WithImages
            };
        }

        /// <summary>
        /// Returns alarm event ids only; GetAlarmEventsAsync loads the events behind them.
        /// </summary>
        public async Task<FindCarAlarmResponse> FindAlarmEventsAsync(FindCarAlarmEventsRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            // This check sits outside the try, so its empty result is returned directly. An
            // unsupported server yields an empty id list instead of an error.
            if (!AnalyticsServerFeatures.IsLicensePlateConditionsSupported(Server))
                return new FindCarAlarmResponse(new List<string>());

            try
            {
                FindAutoAlarmEventsRequest httpRequest = ConvertRequest(request);
                FindAlarmEventsResponse httpResponse = await HttpService.AutoAlarmEvents.FindEventsAsync(httpRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
                return new FindCarAlarmResponse(httpResponse.Events);
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Same feature gate as FindAlarmEventsAsync: without plate-condition support it returns an
        /// empty event list without making any HTTP call.
        /// </summary>
        public async Task<CarAlarmAppearanceResponse> GetAlarmEventsAsync(GetCarAlarmEventsRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            
            if (!AnalyticsServerFeatures.IsLicensePlateConditionsSupported(Server))
                return new CarAlarmAppearanceResponse(new List<CarAlarmEvent>());

            try
            {
                GetAutoAlarmEventsRequest httpRequest = ConvertRequest(request);
                GetAutoAlarmEventsResponse httpResponse = await HttpService.AutoAlarmEvents.GetEventsAsync(httpRequest, GetParameters(), cancellationToken).ConfigureAwait(false);
                return new CarAlarmAppearanceResponse(CreateEvents(httpResponse));
            }
            catch (Exception ex)
            {
                throw AnalyticsExceptionEx.WrapException(ex);
            }
        }

        /// <summary>
        /// Maps the id list and the WithImages flag into the HTTP alarm request unchanged.
        /// </summary>
        private static GetAutoAlarmEventsRequest ConvertRequest(GetCarAlarmEventsRequest request)
        {
            return new GetAutoAlarmEventsRequest
            {
                Events = request.Ids,
                WithImages = request.WithImages
            };
        }

        /// <summary>
        /// Instance method because every event is built with this server's marker.
        /// </summary>
        private List<CarAlarmEvent> CreateEvents(GetAutoAlarmEventsResponse response)
        {
            // Each built event is cast to CarAlarmEvent, so the cast throws if
            // AnalyticsTypesBuilder returns another event type. The source marker is left as
            // Marker.Empty.
            return response.Events.Select(x => (CarAlarmEvent)AnalyticsTypesBuilder.CreateEvent(x, Marker.Empty, Server.Marker)).ToList();
        }

        /// <summary>
        /// Trace ids go into AutoIds, and condition ids, times, count and order are copied as
        /// given, without the AsUnspecified step used for plate-trace searches.
        /// </summary>
        private static FindAutoAlarmEventsRequest ConvertRequest(FindCarAlarmEventsRequest request)
        {
            return new FindAutoAlarmEventsRequest
            {
                AutoIds = request.TraceIds,
                ConditionsIds = request.ConditionsIds,
                StartTime = request.StartTime,
                EndTime = request.EndTime,
                Count = request.Count,
                OrderByDescending = request.OrderByDescending
            };
        }
    }
}
