using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using static TelreRex.Analytics.Core.SqliteCommands;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// The cars' part of the SQLite event store: plate traces, parkings with their entrances (each
    /// enter or exit an entrance row with a number), repeated passages, and the car catalog (cars,
    /// groups, owners, models, colours, parking groups) as entities beside the other repositories.
    /// </summary>
    public sealed class SqliteCarsDatabase : IParkingDatabase, ILicensePlateRepository, IRepeatedPassageRepository
    {
        private readonly string _connectionString;
        private readonly IConfigurationProvider _configuration;
        private readonly IChannelMarkerService _markers;
        private readonly SqliteRepository<CarProperties, CarProperties> _cars;
        private readonly SqliteRepository<CarGroup, CarGroup> _carGroups;
        private readonly SqliteRepository<CarOwner, CarOwner> _owners;
        private readonly SqliteRepository<CarBrandModel, CarBrandModel> _models;
        private readonly SqliteRepository<CarColor, CarColor> _colors;
        private readonly SqliteRepository<ParkingGroup, ParkingGroup> _parkingGroups;

        public SqliteCarsDatabase(string connectionString, IConfigurationProvider configuration, IChannelMarkerService markers)
        {
            _connectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _markers = markers ?? throw new ArgumentNullException(nameof(markers));
            _cars = new(connectionString, "car", c => c.ID, c => c);
            _carGroups = new(connectionString, "car-group", g => g.ID, g => g);
            _owners = new(connectionString, "car-owner", o => o.ID, o => o);
            _models = new(connectionString, "car-model", m => m.ID, m => m);
            _colors = new(connectionString, "car-color", c => c.ID, c => c);
            _parkingGroups = new(connectionString, "parking-group", g => g.ID, g => g);
            _cars.ItemsChanged += (_, _) => CarItemsChanged?.Invoke();
            _carGroups.ItemsChanged += (_, _) => CarItemsChanged?.Invoke();
            using var db = Open();
            foreach (var sql in new[]
                     {
                         "CREATE TABLE IF NOT EXISTS plate_traces (id TEXT PRIMARY KEY, channel TEXT NOT NULL, start_time TEXT NOT NULL, end_time TEXT NOT NULL, number TEXT, country TEXT, confidence INTEGER NOT NULL, direction INTEGER NOT NULL, status INTEGER NOT NULL, edited INTEGER NOT NULL, car_id TEXT)",
                         "CREATE TABLE IF NOT EXISTS parkings (id TEXT PRIMARY KEY, parking_id TEXT, number TEXT, country TEXT, enter_id INTEGER, exit_id INTEGER)",
                         "CREATE TABLE IF NOT EXISTS parking_entrances (id INTEGER PRIMARY KEY AUTOINCREMENT, trace_id TEXT, channel TEXT, time TEXT NOT NULL)",
                         "CREATE TABLE IF NOT EXISTS passages (id TEXT PRIMARY KEY, trace_id TEXT NOT NULL, time TEXT NOT NULL, channel INTEGER NOT NULL, passes INTEGER NOT NULL, available INTEGER NOT NULL, interval REAL NOT NULL, repeated INTEGER NOT NULL)",
                     })
                Command(db, sql).ExecuteNonQuery();
        }

        public event Action CarItemsChanged;

        #region Recording

        /// <summary>
        /// Stores a plate trace; a trace stored before keeps its start and takes the rest.
        /// </summary>
        public async Task SaveTraceAsync(LicensePlateAppearance trace, CancellationToken cancellationToken)
        {
            await using var db = Open();
            await Command(db, "INSERT INTO plate_traces (id, channel, start_time, end_time, number, country, confidence, direction, status, edited, car_id) " +
                              "VALUES ($id, $channel, $start, $end, $number, $country, $confidence, $direction, $status, $edited, $car) " +
                              "ON CONFLICT (id) DO UPDATE SET end_time = excluded.end_time, number = excluded.number, country = excluded.country, " +
                              "confidence = excluded.confidence, direction = excluded.direction, status = excluded.status, edited = excluded.edited, car_id = excluded.car_id",
                    ("$id", Id(trace.ID)), ("$channel", trace.Channel.AsString()), ("$start", Time(trace.StartTime)), ("$end", Time(trace.EndTime)),
                    ("$number", trace.Number), ("$country", trace.Country), ("$confidence", trace.Confidence), ("$direction", (int)trace.Direction),
                    ("$status", (int)trace.Status), ("$edited", trace.WasEdited), ("$car", Id(trace.CarID)))
                .ExecuteNonQueryAsync(cancellationToken);
        }

        /// <summary>
        /// Stores a parking that the parking service opened (an enter) or closed (an exit of an
        /// open parking, which has the enter's id).
        /// </summary>
        public async Task SaveParkingAsync(ParkingEvent parking, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var stored = await ReadParkingAsync(db, parking.ID, cancellationToken);
            if (stored == null)
            {
                var enterId = await AddEntranceAsync(db, parking.Enter, cancellationToken);
                await Command(db, "INSERT INTO parkings (id, parking_id, number, country, enter_id) VALUES ($id, $parking, $number, $country, $enter)",
                        ("$id", Id(parking.ID)), ("$parking", Id(parking.ParkingID)), ("$number", parking.Number), ("$country", parking.Country), ("$enter", enterId))
                    .ExecuteNonQueryAsync(cancellationToken);
            }
            if (parking.Exit != null && stored?.Exit == null)
                await SetEntranceAsync(db, parking.ID, "exit_id", parking.Exit, cancellationToken);
        }

        public async Task SavePassagesAsync(IEnumerable<PassageExceededEvent> passages, CancellationToken cancellationToken)
        {
            await using var db = Open();
            foreach (var p in passages)
                await Command(db, "INSERT OR REPLACE INTO passages (id, trace_id, time, channel, passes, available, interval, repeated) " +
                                  "VALUES ($id, $trace, $time, $channel, $passes, $available, $interval, $repeated)",
                        ("$id", Id(p.Id)), ("$trace", Id(p.TraceId)), ("$time", Time(p.Timestamp)), ("$channel", p.ChannelID),
                        ("$passes", p.PassesCount), ("$available", p.AvailableCount), ("$interval", p.Interval), ("$repeated", p.IsRepeatedPassage))
                    .ExecuteNonQueryAsync(cancellationToken);
        }

        #endregion

        #region Plate traces

        public async Task<IReadOnlyList<Guid>> FindEventsAsync(FindCarEventsRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var traces = await ReadTracesAsync(db, "start_time >= $from AND start_time <= $to", cancellationToken,
                ("$from", Time(request.StartTime ?? DateTime.MinValue)), ("$to", Time(request.EndTime ?? DateTime.MaxValue)));
            var filters = request.Filters;
            var cars = filters?.Owners != null || filters?.Models != null || filters?.Groups != null || filters?.Colors != null
                ? (await _cars.ReadAllAsync(cancellationToken)).ToDictionary(c => c.ID)
                : new Dictionary<Guid, CarProperties>();
            var found = traces.Where(t =>
            {
                var car = t.CarID is Guid id && cars.TryGetValue(id, out var c) ? c : null;
                return (request.Channels == null || request.Channels.Contains(t.Channel))
                       && Matches(filters?.Numbers, t.Number) && Matches(filters?.Countries, t.Country)
                       && Matches(filters?.Directions, t.Direction) && Matches(filters?.States, t.Status)
                       && Matches(filters?.Owners, car?.Owner?.ID) && Matches(filters?.Models, car?.Model?.ID)
                       && Matches(filters?.Colors, car?.Color?.ID)
                       && (filters?.Groups == null || (car?.Groups ?? Array.Empty<CarGroup>()).Select(g => (Guid?)g.ID).DefaultIfEmpty(null)
                           .Any(g => Matches(filters.Groups, g)));
            });
            found = request.OrderByDescending == true ? found.OrderByDescending(t => t.StartTime) : found.OrderBy(t => t.StartTime);
            return found.Take(request.Count ?? int.MaxValue).Select(t => t.ID).ToArray();
        }

        public async Task<IReadOnlyList<LicensePlateAppearance>> GetEventsAsync(GetCarEventsRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var result = new List<LicensePlateAppearance>();
            foreach (var id in request.TraceIds ?? Array.Empty<Guid>())
                result.AddRange(await ReadTracesAsync(db, "id = $id", cancellationToken, ("$id", Id(id))));
            return result;
        }

        public async Task<CarTraceModification> ModifyCarTraceAsync(ModifyCarTraceRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var old = (await ReadTracesAsync(db, "id = $id", cancellationToken, ("$id", Id(request.TraceId)))).FirstOrDefault()
                      ?? throw new KeyNotFoundException($"Trace {request.TraceId} not found.");
            var trace = (await ReadTracesAsync(db, "id = $id", cancellationToken, ("$id", Id(request.TraceId)))).First();
            trace.Number = request.Number ?? trace.Number;
            trace.Country = request.Country ?? trace.Country;
            trace.Direction = request.Direction ?? trace.Direction;
            trace.Status = request.State ?? trace.Status;
            trace.WasEdited = true;
            await SaveTraceAsync(trace, cancellationToken);

            ParkingData parkingData = null;
            if (old.Parking != null)
            {
                var parking = await ReadParkingRowAsync(db, old.Parking.ID, cancellationToken);
                parkingData = new ParkingData
                {
                    ID = old.Parking.ID,
                    ParkingID = parking.ParkingID,
                    EnterID = old.Parking.EnterID,
                    ExitID = old.Parking.ExitID,
                    IsEnter = parking.EnterTrace == old.ID,
                    IsExit = parking.ExitTrace == old.ID,
                    EntranceID = (parking.EnterTrace == old.ID ? old.Parking.EnterID : old.Parking.ExitID) ?? 0,
                    IsValid = true,
                };
            }
            return new CarTraceModification(old, trace, new ParkingModificationInfo(parkingData, ParkingSettingsOf(old.Channel)));
        }

        /// <summary>
        /// The parking settings of the channel whose marker the trace carries, or null.
        /// </summary>
        private ParkingSettings ParkingSettingsOf(ChannelMarker channel)
        {
            foreach (var (id, configured) in _configuration.CurrentConfiguration.Channels)
                if (_markers.GetMarker(id) == channel)
                    return MigrateFromObsoletePropertiesHelper.ToParkingSettings(configured.Analytics?.Detectors?
                        .OfType<LicensePlateRecognitionDetectorSettings>().Select(d => d.Parking).FirstOrDefault(p => p != null));
            return null;
        }

        #endregion

        #region Parkings

        public async Task<IReadOnlyList<Guid>> FindParkingAsync(FindParkingRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var parkings = (await ReadParkingsAsync(db, "1 = 1", cancellationToken)).Where(p =>
                (request.StartTime == null || p.Enter?.Timestamp >= request.StartTime) &&
                (request.EndTime == null || p.Enter?.Timestamp <= request.EndTime) &&
                (request.Groups == null || request.Groups.Contains(p.ParkingID)) &&
                (request.Numbers == null || request.Numbers.Contains(p.Number)) &&
                (request.TraceID == null || p.Enter?.TraceID == request.TraceID || p.Exit?.TraceID == request.TraceID));
            parkings = request.OrderByDescending == true ? parkings.OrderByDescending(p => p.Enter?.Timestamp) : parkings.OrderBy(p => p.Enter?.Timestamp);
            return parkings.Take(request.Count ?? int.MaxValue).Select(p => p.ID).ToArray();
        }

        public async Task<IReadOnlyList<ParkingEvent>> GetParkingAsync(GetParkingRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var result = new List<ParkingEvent>();
            foreach (var id in request.Parkings ?? Array.Empty<Guid>())
                if (await ReadParkingAsync(db, id, cancellationToken) is { } parking)
                    result.Add(parking);
            return result;
        }

        /// <summary>
        /// The latest parking of the plate in the parking group that has not been left yet, or null.
        /// </summary>
        public async Task<ParkingEvent> GetEnterTraceAsync(GetEnterTraceRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            return (await ReadParkingsAsync(db, "exit_id IS NULL AND number IS $number AND country IS $country AND parking_id IS $parking", cancellationToken,
                    ("$number", request.Number), ("$country", request.Country), ("$parking", Id(request.ParkingID))))
                .OrderByDescending(p => p.Enter?.Timestamp).FirstOrDefault();
        }

        public async Task<ParkingEvent> OpenParkingAsync(OpenParkingRequest request, CancellationToken cancellationToken)
        {
            var parking = new ParkingEnterEvent
            {
                ID = Guid.NewGuid(),
                ParkingID = request.ParkingID,
                Number = request.Number,
                Country = request.Country,
                Enter = new ParkingEventProperties { Timestamp = request.EnterTime, TraceID = request.TraceID, Channel = await TraceChannelAsync(request.TraceID, cancellationToken) },
            };
            await SaveParkingAsync(parking, cancellationToken);
            return parking;
        }

        public async Task<ParkingEvent> CloseParkingAsync(CloseParkingRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var exit = new ParkingEventProperties { Timestamp = request.ExitTime, TraceID = request.TraceID, Channel = await TraceChannelAsync(request.TraceID, cancellationToken) };
            await SetEntranceAsync(db, request.ID, "exit_id", exit, cancellationToken);
            return await ReadParkingAsync(db, request.ID, cancellationToken);
        }

        public async Task<IReadOnlyList<ParkingEvent>> CloseAllParkingAsync(CloseAllParkingRequest request, CancellationToken cancellationToken)
        {
            var result = new List<ParkingEvent>();
            foreach (var parking in await GetActiveParkingAsync(request.Groups, cancellationToken))
                result.Add(await CloseParkingAsync(new CloseParkingRequest(request.User) { ID = parking.ID, ExitTime = request.ExitTime }, cancellationToken));
            return result;
        }

        public Task<IReadOnlyList<ParkingEvent>> GetActiveParkingAsync(GetActiveParkingRequest request, CancellationToken cancellationToken) =>
            GetActiveParkingAsync(request.Groups?.Select(g => (Guid?)g).ToList(), cancellationToken);

        /// <summary>
        /// The parkings not left yet, in the given groups (all when none are given).
        /// </summary>
        private async Task<IReadOnlyList<ParkingEvent>> GetActiveParkingAsync(IReadOnlyCollection<Guid?> groups, CancellationToken cancellationToken)
        {
            await using var db = Open();
            return (await ReadParkingsAsync(db, "exit_id IS NULL", cancellationToken))
                .Where(p => groups == null || groups.Count == 0 || groups.Contains(p.ParkingID)).ToArray();
        }

        public async Task DeleteParkingEntranceAsync(EntranceRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            await Command(db, "DELETE FROM parking_entrances WHERE id = $id", ("$id", request.ID)).ExecuteNonQueryAsync(cancellationToken);
            await Command(db, "UPDATE parkings SET enter_id = NULL WHERE enter_id = $id", ("$id", request.ID)).ExecuteNonQueryAsync(cancellationToken);
            await Command(db, "UPDATE parkings SET exit_id = NULL WHERE exit_id = $id", ("$id", request.ID)).ExecuteNonQueryAsync(cancellationToken);
        }

        /// <summary>
        /// The first (or, ordered descending, the last) trace of the plate on the given channels
        /// within the time span, with the parking it takes part in; asked for an enter (or an exit),
        /// only a trace in its channel's enter (exit) direction.
        /// </summary>
        public async Task<LicensePlateAppearance> FindNearEventAsync(FindNearEventRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var traces = (await ReadTracesAsync(db, "number IS $number AND country IS $country AND start_time >= $from AND start_time <= $to", cancellationToken,
                    ("$number", request.Number), ("$country", request.Country), ("$from", Time(request.StartTime)), ("$to", Time(request.FinishTime))))
                .Where(t => request.Channels == null || request.Channels.Contains(t.Channel.AsString()))
                .Where(t => !request.IsEnter || ParkingSettingsOf(t.Channel)?.Enter?.Direction == t.Direction)
                .Where(t => !request.IsExit || ParkingSettingsOf(t.Channel)?.Exit?.Direction == t.Direction);
            traces = request.OrderByDescending == true ? traces.OrderByDescending(t => t.StartTime) : traces.OrderBy(t => t.StartTime);
            return traces.FirstOrDefault();
        }

        public async Task<LicensePlateAppearance> FindTraceByEntranceAsync(EntranceRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            return (await ReadTracesAsync(db, "id = (SELECT trace_id FROM parking_entrances WHERE id = $entrance)", cancellationToken,
                ("$entrance", request.ID))).FirstOrDefault();
        }

        public async Task<ParkingEvent> DeleteParkingAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var parking = await ReadParkingAsync(db, request.ID, cancellationToken);
            await Command(db, "DELETE FROM parkings WHERE id = $id", ("$id", Id(request.ID))).ExecuteNonQueryAsync(cancellationToken);
            return parking;
        }

        /// <summary>
        /// Gives the parking the enter and exit that the request names; a side it leaves out stays.
        /// </summary>
        public async Task<ParkingEvent> UpdateParkingAsync(UpdateParkingRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            foreach (var (column, side) in new[] { ("enter_id", request.Enter), ("exit_id", request.Exit) })
                if (side != null)
                    await SetEntranceAsync(db, request.ID, column, new ParkingEventProperties
                    {
                        Timestamp = side.Timestamp, TraceID = side.TraceId, Channel = await TraceChannelAsync(side.TraceId, cancellationToken)
                    }, cancellationToken);
            return await ReadParkingAsync(db, request.ID, cancellationToken);
        }

        public async Task<ParkingGroup> AddParkingGroupAsync(AddParkingGroupRequest group, CancellationToken cancellationToken) =>
            await _parkingGroups.CreateAsync(new ParkingGroup { ID = Guid.NewGuid(), Name = group.Name }, cancellationToken);

        public async Task<ParkingGroup> EditParkingGroupAsync(EditParkingGroupRequest group, CancellationToken cancellationToken)
        {
            var edited = new ParkingGroup { ID = group.ID, Name = group.Name };
            await _parkingGroups.UpdateAsync(group.ID, edited, cancellationToken);
            return edited;
        }

        public Task DeleteParkingGroupAsync(DeleteRequest request, CancellationToken cancellationToken) =>
            _parkingGroups.DeleteAsync(request.ID, cancellationToken);

        public Task<IReadOnlyList<ParkingGroup>> GetAllParkingGroupsAsync(GetAllParkingGroupsRequest request, CancellationToken cancellationToken) =>
            _parkingGroups.ReadAllAsync(cancellationToken);

        #endregion

        #region Repeated passages

        public async Task<IReadOnlyList<Guid>> GetRepeatedPassagesAsync(GetCarEventsRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var result = new List<Guid>();
            foreach (var id in request.TraceIds ?? Array.Empty<Guid>())
                if (await Command(db, "SELECT 1 FROM passages WHERE trace_id = $trace AND repeated", ("$trace", Id(id))).ExecuteScalarAsync(cancellationToken) != null)
                    result.Add(id);
            return result;
        }

        /// <summary>
        /// A trace whose number was edited no longer counts as a repeated passage: its passages are
        /// marked so and returned.
        /// </summary>
        public async Task<IReadOnlyList<PassageExceededEvent>> ModifyRepeatedPassageAsync(CarTraceModification modifyRequest, CancellationToken cancellationToken)
        {
            var passages = new List<PassageExceededEvent>();
            await using (var db = Open())
            {
                await using var reader = await Command(db, "SELECT id, time, channel, passes, available, interval FROM passages WHERE trace_id = $trace AND repeated",
                    ("$trace", Id(modifyRequest.OldValue.ID))).ExecuteReaderAsync(cancellationToken);
                while (await reader.ReadAsync(cancellationToken))
                    passages.Add(new PassageExceededEvent
                    {
                        Id = Guid.Parse(reader.GetString(0)), TraceId = modifyRequest.OldValue.ID, Timestamp = ReadTime(reader.GetString(1)),
                        ChannelID = reader.GetInt32(2), PassesCount = reader.GetInt32(3), AvailableCount = reader.GetInt32(4), Interval = reader.GetDouble(5),
                        IsRepeatedPassage = false,
                    });
            }
            await SavePassagesAsync(passages, cancellationToken);
            return passages;
        }

        #endregion

        #region Car catalog

        public async Task<CarProperties> AddCarAsync(CarInfoAddRequest request, CancellationToken cancellationToken) =>
            await _cars.CreateAsync(await CarAsync(IdOf(request), request.CarInformation, request.Groups, cancellationToken), cancellationToken);

        public async Task<IReadOnlyList<CarProperties>> AddCarsAsync(CarsInfoAddRequest request, CancellationToken cancellationToken)
        {
            var cars = new List<CarProperties>();
            foreach (var car in request.FullInformation ?? new List<CarAddInformation>())
                cars.Add(await _cars.CreateAsync(await CarAsync(Guid.NewGuid(), car.CarInformation, car.Groups, cancellationToken), cancellationToken));
            return cars;
        }

        public Task<CarProperties> GetCarAsync(Guid autoID, CancellationToken cancellationToken) => _cars.ReadAsync(autoID, cancellationToken);

        /// <summary>
        /// All cars; with fields given ("owner", "model", "color", "groups"), only those parts.
        /// </summary>
        public async Task<IReadOnlyList<CarProperties>> GetAllCarsAsync(IReadOnlyList<string> fields, CancellationToken cancellationToken)
        {
            var cars = await _cars.ReadAllAsync(cancellationToken);
            if (fields == null)
                return cars;
            bool Has(string field) => fields.Contains(field, StringComparer.OrdinalIgnoreCase);
            foreach (var car in cars)
            {
                car.Owner = Has("owner") ? car.Owner : null;
                car.Model = Has("model") ? car.Model : null;
                car.Color = Has("color") ? car.Color : null;
                car.Groups = Has("groups") ? car.Groups : null;
            }
            return cars;
        }

        public async Task EditCarAsync(CarInfoEditRequest request, CancellationToken cancellationToken) =>
            await _cars.UpdateAsync(request.ID, await CarAsync(request.ID, request.CarInformation, request.Groups, cancellationToken), cancellationToken);

        public Task DeleteCarAsync(DeleteRequest request, CancellationToken cancellationToken) => _cars.DeleteAsync(request.ID, cancellationToken);

        public async Task<FindCarResponse> FindCarByNumberAsync(string number, string country, CancellationToken cancellationToken) =>
            new() { CarProperties = (await _cars.ReadAllAsync(cancellationToken)).FirstOrDefault(c => c.Number == number && c.Country == country) };

        private async Task<CarProperties> CarAsync(Guid id, CarInformation info, IReadOnlyList<CarGroup> groups, CancellationToken cancellationToken) => new()
        {
            ID = id,
            Number = info.Number,
            Country = info.Country,
            Owner = info.OwnerId is Guid owner ? await _owners.ReadAsync(owner, cancellationToken) : null,
            Model = info.ModelId is Guid model ? await _models.ReadAsync(model, cancellationToken) : null,
            Color = info.ColorId is Guid color ? await _colors.ReadAsync(color, cancellationToken) : null,
            Groups = groups?.ToArray() ?? Array.Empty<CarGroup>(),
        };

        public async Task<CarGroup> AddCarGroupAsync(CarGroupRequest request, CancellationToken cancellationToken)
        {
            request.Group.ID = request.Group.ID == Guid.Empty ? Guid.NewGuid() : request.Group.ID;
            return await _carGroups.CreateAsync(request.Group, cancellationToken);
        }

        public async Task<CarGroup> EditCarGroupAsync(CarGroupRequest request, CancellationToken cancellationToken)
        {
            await _carGroups.UpdateAsync(request.Group.ID, request.Group, cancellationToken);
            return request.Group;
        }

        /// <summary>
        /// Deletes the group and takes it from the cars that were in it.
        /// </summary>
        public async Task DeleteCarGroupAsync(DeleteRequest request, CancellationToken cancellationToken)
        {
            await _carGroups.DeleteAsync(request.ID, cancellationToken);
            foreach (var car in (await _cars.ReadAllAsync(cancellationToken)).Where(c => c.Groups?.Any(g => g.ID == request.ID) == true))
            {
                car.Groups = car.Groups.Where(g => g.ID != request.ID).ToArray();
                await _cars.UpdateAsync(car.ID, car, cancellationToken);
            }
        }

        public Task<IReadOnlyList<CarGroup>> GetAllCarGroupsAsync(CancellationToken cancellationToken) => _carGroups.ReadAllAsync(cancellationToken);

        public Task<IReadOnlyList<CarOwner>> GetAllCarOwnersAsync(CancellationToken cancellationToken) => _owners.ReadAllAsync(cancellationToken);

        public Task<CarOwner> AddCarOwnerAsync(AddCarOwner request, CancellationToken cancellationToken) => _owners.CreateAsync(
            new CarOwner { ID = IdOf(request), FirstName = request.FirstName, MiddleName = request.MiddleName, LastName = request.LastName }, cancellationToken);

        public async Task<CarOwner> EditCarOwnerAsync(EditCarOwner request, CancellationToken cancellationToken)
        {
            var owner = new CarOwner { ID = request.ID, FirstName = request.FirstName, MiddleName = request.MiddleName, LastName = request.LastName };
            await _owners.UpdateAsync(owner.ID, owner, cancellationToken);
            return owner;
        }

        public Task DeleteCarOwnerAsync(DeleteRequest request, CancellationToken cancellationToken) => _owners.DeleteAsync(request.ID, cancellationToken);

        public Task<IReadOnlyList<CarBrandModel>> GetAllCarModelsAsync(CancellationToken cancellationToken) => _models.ReadAllAsync(cancellationToken);

        public Task<CarBrandModel> AddCarModelAsync(AddCarModel model, CancellationToken cancellationToken) =>
            _models.CreateAsync(new CarBrandModel { ID = IdOf(model), Brand = model.Brand, Model = model.Model }, cancellationToken);

        public async Task<CarBrandModel> EditCarModelAsync(CarModelRequest model, CancellationToken cancellationToken)
        {
            var edited = new CarBrandModel { ID = model.ID, Brand = model.Brand, Model = model.Model };
            await _models.UpdateAsync(edited.ID, edited, cancellationToken);
            return edited;
        }

        public Task DeleteCarModelAsync(DeleteRequest model, CancellationToken cancellationToken) => _models.DeleteAsync(model.ID, cancellationToken);

        public Task<CarColor> AddCarColorAsync(AddCarColorRequest color, CancellationToken cancellationToken) =>
            _colors.CreateAsync(new CarColor { ID = IdOf(color), Name = color.Name, Color = color.Color }, cancellationToken);

        public async Task<CarColor> EditCarColorAsync(EditCarColorRequest color, CancellationToken cancellationToken)
        {
            var edited = new CarColor { ID = color.ID, Name = color.Name, Color = color.Color };
            await _colors.UpdateAsync(edited.ID, edited, cancellationToken);
            return edited;
        }

        public Task DeleteCarColorAsync(DeleteRequest request, CancellationToken cancellationToken) => _colors.DeleteAsync(request.ID, cancellationToken);

        public Task<IReadOnlyList<CarColor>> GetAllCarColorsAsync(CancellationToken cancellationToken) => _colors.ReadAllAsync(cancellationToken);

        #endregion

        #region Rows

        private sealed record ParkingRow(Guid ID, Guid? ParkingID, string Number, string Country, long? EnterId, long? ExitId, Guid? EnterTrace, Guid? ExitTrace);

        private static bool Matches<T>(IncludeExcludeRule<T> rule, T value) =>
            rule == null || ((rule.Include == null || rule.Include.Count == 0 || rule.Include.Contains(value)) && (rule.Exclude == null || !rule.Exclude.Contains(value)));

        private async Task<string> TraceChannelAsync(Guid? traceId, CancellationToken cancellationToken)
        {
            await using var db = Open();
            return traceId == null ? null : (string)await Command(db, "SELECT channel FROM plate_traces WHERE id = $id", ("$id", Id(traceId)))
                .ExecuteScalarAsync(cancellationToken);
        }

        private static async Task<long> AddEntranceAsync(SqliteConnection db, ParkingEventProperties side, CancellationToken cancellationToken) =>
            (long)await Command(db, "INSERT INTO parking_entrances (trace_id, channel, time) VALUES ($trace, $channel, $time) RETURNING id",
                ("$trace", Id(side.TraceID)), ("$channel", side.Channel), ("$time", Time(side.Timestamp))).ExecuteScalarAsync(cancellationToken);

        private static async Task SetEntranceAsync(SqliteConnection db, Guid parking, string column, ParkingEventProperties side, CancellationToken cancellationToken)
        {
            var entrance = await AddEntranceAsync(db, side, cancellationToken);
            // The column is one of two names fixed in this class, never a value from outside.
            await Command(db, $"UPDATE parkings SET {column} = $entrance WHERE id = $id", ("$entrance", entrance), ("$id", Id(parking)))
                .ExecuteNonQueryAsync(cancellationToken);
        }

        private static async Task<ParkingRow> ReadParkingRowAsync(SqliteConnection db, Guid id, CancellationToken cancellationToken)
        {
            await using var reader = await Command(db,
                "SELECT p.id, p.parking_id, p.number, p.country, p.enter_id, p.exit_id, en.trace_id, ex.trace_id FROM parkings p " +
                "LEFT JOIN parking_entrances en ON en.id = p.enter_id LEFT JOIN parking_entrances ex ON ex.id = p.exit_id WHERE p.id = $id",
                ("$id", Id(id))).ExecuteReaderAsync(cancellationToken);
            return await reader.ReadAsync(cancellationToken)
                ? new ParkingRow(id, ReadId(reader, 1), Text(reader, 2), Text(reader, 3), reader.IsDBNull(4) ? null : reader.GetInt64(4),
                    reader.IsDBNull(5) ? null : reader.GetInt64(5), ReadId(reader, 6), ReadId(reader, 7))
                : null;
        }

        private static async Task<ParkingEvent> ReadParkingAsync(SqliteConnection db, Guid id, CancellationToken cancellationToken) =>
            (await ReadParkingsAsync(db, "p.id = $id", cancellationToken, ("$id", Id(id)))).FirstOrDefault();

        private static async Task<IReadOnlyList<ParkingEvent>> ReadParkingsAsync(SqliteConnection db, string where, CancellationToken cancellationToken,
            params (string, object)[] parameters)
        {
            var result = new List<ParkingEvent>();
            await using var reader = await Command(db,
                "SELECT p.id, p.parking_id, p.number, p.country, en.time, en.trace_id, en.channel, ex.time, ex.trace_id, ex.channel FROM parkings p " +
                "LEFT JOIN parking_entrances en ON en.id = p.enter_id LEFT JOIN parking_entrances ex ON ex.id = p.exit_id WHERE " + where, parameters)
                .ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
            {
                ParkingEventProperties Side(int column) => reader.IsDBNull(column) ? null
                    : new ParkingEventProperties { Timestamp = ReadTime(reader.GetString(column)), TraceID = ReadId(reader, column + 1), Channel = Text(reader, column + 2) };
                var exit = Side(7);
                ParkingEvent parking = exit == null ? new ParkingEnterEvent() : new ParkingExitEvent();
                parking.ID = Guid.Parse(reader.GetString(0));
                parking.ParkingID = ReadId(reader, 1);
                parking.Number = Text(reader, 2);
                parking.Country = Text(reader, 3);
                parking.Enter = Side(4);
                parking.Exit = exit;
                result.Add(parking);
            }
            return result;
        }

        private static async Task<IReadOnlyList<LicensePlateAppearance>> ReadTracesAsync(SqliteConnection db, string where, CancellationToken cancellationToken,
            params (string, object)[] parameters)
        {
            var result = new List<LicensePlateAppearance>();
            await using var reader = await Command(db,
                "SELECT id, channel, start_time, end_time, number, country, confidence, direction, status, edited, car_id, " +
                "(SELECT p.id FROM parkings p JOIN parking_entrances e ON e.id IN (p.enter_id, p.exit_id) WHERE e.trace_id = plate_traces.id), " +
                "(SELECT p.enter_id FROM parkings p JOIN parking_entrances e ON e.id IN (p.enter_id, p.exit_id) WHERE e.trace_id = plate_traces.id), " +
                "(SELECT p.exit_id FROM parkings p JOIN parking_entrances e ON e.id IN (p.enter_id, p.exit_id) WHERE e.trace_id = plate_traces.id) " +
                "FROM plate_traces WHERE " + where, parameters).ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
                result.Add(new LicensePlateAppearance
                {
                    ID = Guid.Parse(reader.GetString(0)),
                    Channel = ChannelMarker.Detect(reader.GetString(1)),
                    StartTime = ReadTime(reader.GetString(2)),
                    EndTime = ReadTime(reader.GetString(3)),
                    Number = Text(reader, 4),
                    Country = Text(reader, 5),
                    Confidence = reader.GetInt32(6),
                    Direction = (MovingDirection)reader.GetInt32(7),
                    Status = (NumberRecognitionState)reader.GetInt32(8),
                    WasEdited = reader.GetBoolean(9),
                    CarID = ReadId(reader, 10),
                    Parking = reader.IsDBNull(11) ? null : new ParkingProperties
                    {
                        ID = Guid.Parse(reader.GetString(11)),
                        EnterID = reader.IsDBNull(12) ? null : reader.GetInt32(12),
                        ExitID = reader.IsDBNull(13) ? null : reader.GetInt32(13),
                    },
                });
            return result;
        }

        private static string Id(Guid? id) => id?.ToString();

        /// <summary>
        /// An item added under the id that an edit request carries (the catalog's) keeps it; else
        /// it gets a new one.
        /// </summary>
        private static Guid IdOf(AuthorizedRequest request) => request switch
        {
            CarInfoEditRequest car => car.ID,
            EditCarOwner owner => owner.ID,
            CarModelRequest model => model.ID,
            EditCarColorRequest color => color.ID,
            _ => Guid.NewGuid(),
        };

        private static Guid? ReadId(SqliteDataReader reader, int column) => reader.IsDBNull(column) ? null : Guid.Parse(reader.GetString(column));

        private static string Text(SqliteDataReader reader, int column) => reader.IsDBNull(column) ? null : reader.GetString(column);

        private SqliteConnection Open() => SqliteCommands.Open(_connectionString);

        #endregion
    }
}
