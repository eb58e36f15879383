/*
 * Produces fake analytics results for a demo source. At initialization, one random event generator
 * is created for each supported detector type found in the settings. On each frame, the processor
 * decides which generators are due by comparing the frame timestamp with the time each one last
 * fired. Due generators create events, and for some event generator types a paired objects
 * generator adds matching objects. Events and objects collect in shared buffers that GetResult
 * copies into the frame's result and then empties, so Initialize must run before the first frame.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Sources.RandomDemo;

[AnalyticsProcessor("RandomDemo")]
public class RandomDemoAnalyticsProcessor : IAnalyticsProcessor
{
    /// <summary>
    /// Reads the optional settings file before registering generators, so the period is in place
    /// before the first frame.
    /// </summary>
    // 024's pipeline calls a processor in its synchronous form and hands in no runtime settings
    // updater: the anchor vector then stays with the processor.
    ProcessorRequirements IAnalyticsProcessor.Initialize(AnalyticsSettings analyticsSettings) =>
        Initialize(analyticsSettings, new ChannelRuntimeSettings());
    /// <summary>
    /// ProcessAsync only returns an already completed task from Task.FromResult, so blocking on it
    /// here does not wait.
    /// </summary>
    AnalyticsProcessorResult IAnalyticsProcessor.Process(AnalyzeFrame frame) => ProcessAsync(frame).GetAwaiter().GetResult();

    public ProcessorRequirements Initialize(AnalyticsSettings analyticsSettings, IRuntimeSettingsUpdater runtimeSettingsUpdater)
    {
        // A null for either argument throws ArgumentNullException; the settings are stored first,
        // so a null updater still leaves them assigned.
        _settings = analyticsSettings
            ?? throw new ArgumentNullException(nameof(analyticsSettings));
        _runtimeSettingsUpdater = runtimeSettingsUpdater
            ?? throw new ArgumentNullException(nameof(runtimeSettingsUpdater));

        // A missing, unreadable or invalid file leaves the ten-second default in place.
        ReadRandomDemoSettings();

        // Each call registers a generator only if a detector of that settings type is configured;
        // both wagon types use a generator that ignores its settings.
        TryAddGenerator<WagonRecognitionDetectorSettings>(_ => new RandomWagonEventGenerator());
        TryAddGenerator<WagonPlateCoreDetectorSettings>(_ => new RandomWagonEventGenerator());
        TryAddGenerator<LicensePlateRecognitionDetectorSettings>(x => new RandomLicensePlateEventGenerator(x));
        TryAddGenerator<PlateDetectorSettings>(x => new RandomLicensePlateEventGenerator(x));
        TryAddGenerator<IntrusionDetectorSettings>(x => new RandomIntrusionEventGenerator(x));
        TryAddGenerator<CrossLineDetectorSettings>(x => new RandomLineCrossedEventGenerator(x));
        TryAddGenerator<CounterDetectorSettings>(x => new RandomCounterEventGenerator(x));
        TryAddGenerator<RoomControlDetectorSettings>(x => new RandomRoomControlEventEventGenerator(x));
        TryAddGenerator<RoomControlDetectorSettings3D>(x => new RandomRoomControl3DEventEventGenerator(x));
        TryAddGenerator<DeviceControlDetectorSettings>(x => new RandomDeviceEventEventGenerator(x));
        TryAddGenerator<PersonalControlDetectorSettings>(x => new RandomPersonalControlEventGenerator(x));
        TryAddGenerator<ZoneControlDetectorSettings>(x => new RandomZoneControlEventGenerator(x));
        TryAddGenerator<CoverallsControlDetectorSettings>(x => new RandomCoverallsControlGenerator(x));
        TryAddGenerator<HiddenFaceDetectorSettings>(x => new RandomFaceHidingEventGenerator(x));
        TryAddGenerator<SpeedDetectorSettings>(x => new RandomSpeedEventGenerator(x));
        TryAddGenerator<FaceRecognizerSettings>(x => new RandomFakeFaceGenerator(x));
        TryAddGenerator<HumanDetectorSettings>(x => new RandomHumanEventGenerator(x));
        // The same QR settings instance feeds two different generator types.
        TryAddGenerator<QRDetectorSettings>(x => new RandomQrCodeEventGenerator(x));
        TryAddGenerator<QRDetectorSettings>(x => new RandomQrCodeNotFoundEventGenerator(x));
        TryAddGenerator<ObjectDetectorSettings>(x => new RandomObjectEventGenerator(x));
        TryAddGenerator<QRVerifierSettings>(x => new RandomQrVerificationEventGenerator(x));
        TryAddGenerator<WeaponDetectorSettings>(x => new RandomWeaponEventGenerator(x));
        TryAddGenerator<RcWeaponDetectorSettings>(x => new RandomRcWeaponEventGenerator(x));
        TryAddGenerator<VolumeDetectorSettings3D>(x => new VolumeDetectorEventGenerator(x));
        TryAddGenerator<GestureDetectorSettings>(x => new GestureReactionEventGenerator(x));
        TryAddGenerator<PoseDetectorSettings>(x => new PoseDetectorEventGenerator(x));
        TryAddGenerator<ClassCounterDetectorSettings>(x => new ClassCounterEventGenerator(x));
        TryAddGenerator<LoiteringDetectorSettings>(x => new HumanLoiteringEventGenerator(x));
        TryAddGenerator<ProtectiveEquipmentDetectorSettings>(x => new NoProtectiveEquipmentEventGenerator(x));
        TryAddGenerator<ItemsDetectorSettings>(x => new ItemFoundEventGenerator(x));
        TryAddGenerator<SafetyDetectorSettings>(x => new SafetyControlEventGenerator(x));
        TryAddGenerator<RcSabotageDetectorSettings>(x => new SabotageEventGenerator(x));
        TryAddGenerator<RcLoiteringDetectorSettings>(x => new HumanRcLoiteringEventGenerator(x));
        TryAddGenerator<RcNeuroMotionDetectorSettings>(x => new RcMotionEventGenerator(x));
        TryAddGenerator<RcClassCounterDetectorSettings>(x => new RcClassCounterEventGenerator(x));
        // AutoPlateCore settings reuse the license-plate generator already used for the two plate
        // detector types above.
        TryAddGenerator<AutoPlateCoreDetectorSettings>(x => new RandomLicensePlateEventGenerator(x));
        TryAddGenerator<RcPPEDetectorSettings>(x => new Sources.RandomDemo.RockChip.RcPPEDetectorSettingsEventGenerator(x));
        TryAddGenerator<RcBraceletDetectorSettings>(x => new Sources.RandomDemo.RockChip.RcBraceletDetectorEventGenerator(x));

        // Objects generators are keyed by the event generator's concrete type and are registered
        // even when that generator was not created; events from any other generator come with no
        // objects.
        TryAddObjectGenerator(typeof(RandomRoomControlEventEventGenerator), new RandomRoomControlObjects());
        TryAddObjectGenerator(typeof(RandomRoomControl3DEventEventGenerator), new RandomRoomControlObjects());
        TryAddObjectGenerator(typeof(RandomFakeFaceGenerator), new RandomFakeFaceObjects());
        TryAddObjectGenerator(typeof(RandomCoverallsControlGenerator), new BaseControlObjectsGenerator());
        TryAddObjectGenerator(typeof(NoProtectiveEquipmentEventGenerator), new BaseControlObjectsGenerator());
        TryAddObjectGenerator(typeof(ItemFoundEventGenerator), new BaseControlObjectsGenerator());
        TryAddObjectGenerator(typeof(SafetyControlEventGenerator), new BaseControlObjectsGenerator());

        return ProcessorRequirements.None;
    }

    /// <summary>
    /// Example: a file containing {"EventsPeriod": 2500} sets the default period to 2.5 seconds.
    /// With the default serializer options the key must match in case, and a missing key or 0 keeps
    /// the current default; every exception is swallowed.
    /// </summary>
    private void ReadRandomDemoSettings()
    {
        try
        {
            // With no base directory, the file name resolves against the current directory.
            var settingsFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory ?? string.Empty, "RandomDemoSettings.json");
            if (File.Exists(settingsFilePath))
            {
                using (var reader = new StreamReader(settingsFilePath))
                {
                    var content = reader.ReadToEnd();
                    var settings = JsonSerializer.Deserialize<RandomDemoSettings>(content, JsonSerializerOptions.Default);
                    if (settings != null && settings.EventsPeriod != 0)
                        _defaultEventDelayTime = TimeSpan.FromMilliseconds(settings.EventsPeriod);
                }
            }
        }
        catch
        { }
    }

    /// <summary>
    /// OfType also matches subclasses of TSettings, and only the first matching detector gets a
    /// generator. Its last-fired time starts at DateTime.MinValue, so it fires on the first frame
    /// unless that frame's timestamp is within one period of DateTime.MinValue.
    /// </summary>
    private bool TryAddGenerator<TSettings>(Func<TSettings, IRandomEventGenerator> ctor)
        where TSettings : DetectorSettings, new()
    {
        var settings = _settings.Detectors.OfType<TSettings>().FirstOrDefault();
        if (settings == null)
            return false;
        _memory.Add(ctor(settings), DateTime.MinValue);
        return true;
    }

    /// <summary>
    /// The first objects generator registered for a type wins; later ones for the same type are
    /// ignored.
    /// </summary>
    private void TryAddObjectGenerator(Type eventGenerator, IRandomObjectsGenerator objectsGenerator)
    {
        if (!_objectGenerator.TryGetValue(eventGenerator, out _))
            _objectGenerator.Add(eventGenerator, objectsGenerator);
    }

    private IRandomObjectsGenerator? TryGetObjectsGenerator(Type eventGenerator)
    {
        if (_objectGenerator.TryGetValue(eventGenerator, out var generator))
            return generator;
        else
            return null;
    }

    /// <summary>
    /// Records the frame time before generating, so IsExpired and the generators see this frame's
    /// timestamp.
    /// </summary>
    public Task<AnalyticsProcessorResult> ProcessAsync(AnalyzeFrame frame)
    {
        _prevTime = _currentTime;
        _currentTime = frame.SourceFrame.Timestamp;

        GenerateEvents();

        return Task.FromResult(GetResult(frame));
    }

    private void GenerateEvents()
    {
        // Due generators are collected first because updating _memory while enumerating it would
        // throw InvalidOperationException.
        List<IRandomEventGenerator> expired = new();
        foreach (var pair in _memory)
        {
            if (IsExpired(pair.Key.TimeForEvent, pair.Value))
                expired.Add(pair.Key);
        }

        foreach (var evGen in expired)
        {
            // A multiple-event generator is checked first, so all of its events, each with its own
            // objects, come from one Create call.
            if (evGen is IRandomMultipleEventGenerator multiGenerator)
            {
                var events = multiGenerator.Create(_currentTime);
                _events.AddRange(events);

                foreach (var ev in events)
                {
                    var objects = CreateObjects(evGen, ev);
                    foreach (var o in objects)
                        _objects.Add(o);
                }
            }
            else
            {
                var ev = evGen.Create(_currentTime);
                _events.Add(ev);

                var objects = CreateObjects(evGen, ev);
                foreach (var o in objects)
                    _objects.Add(o);
            }

            // The last-fired time is set to the frame time rather than advanced by one period, so
            // uneven frame spacing lengthens the interval (traced in IsExpired).
            _memory[evGen] = _currentTime;
        }

        // Runs on every frame after all due generators, even when none fired, over the events
        // pending for this frame, using the updater from Initialize and no logger.
        AnchorVectorHelper.FilterShiftDetectedEventAndUpdateAnchorVector(_runtimeSettingsUpdater, _events, (ILogger?)null);
    }

    /// <summary>
    /// The lookup uses the exact runtime type, so a subclass of a registered event generator type
    /// gets no objects.
    /// </summary>
    private IReadOnlyList<AnalyticsObject> CreateObjects(IRandomEventGenerator generator, AnalyticsEvent ev)
    {
        var objectsGenerator = TryGetObjectsGenerator(generator.GetType());
        if (objectsGenerator == null)
            return Array.Empty<AnalyticsObject>();

        return objectsGenerator.CreateObjects(ev);
    }

    /// <summary>
    /// Copies and then clears both buffers, so each event and object is reported in exactly one
    /// result; empty buffers yield empty arrays.
    /// </summary>
    private AnalyticsProcessorResult GetResult(AnalyzeFrame frame)
    {
        var events = _events.Count > 0 ? _events.ToArray() : Array.Empty<AnalyticsEvent>();
        var objects = _objects.Count > 0 ? _objects.ToArray() : Array.Empty<AnalyticsObject>();
        _events.Clear();
        _objects.Clear();
        return new AnalyticsProcessorResult(frame, wasProcessed: true, events, objects);
    }

    /// <summary>
    /// Clears the generators, so later frames yield no new events; objects generators and buffered
    /// items stay.
    /// </summary>
    public void Dispose()
    {
        _memory!.Clear();
        _settings = null!;
    }

    /// <summary>
    /// A zero period means the default. Example with a 10 s period and frames every 4 s: after
    /// firing at 0, frames at 4 and 8 are not due, 12 is (12 &gt; 10) and becomes the new last
    /// time, so the next firing is at 24. The check is strict, so a frame exactly 10 s after is not
    /// due yet.
    /// </summary>
    private bool IsExpired(TimeSpan eventTime, DateTime last)
    {
        eventTime = eventTime == TimeSpan.Zero ? _defaultEventDelayTime : eventTime;
        return _currentTime - last > eventTime;
    }

    /// <summary>
    /// Used when a generator reports a zero period; ReadRandomDemoSettings replaces it when the
    /// file sets a nonzero EventsPeriod.
    /// </summary>
    private TimeSpan _defaultEventDelayTime = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Keys are concrete event generator types, filled only in Initialize.
    /// </summary>
    private readonly Dictionary<Type, IRandomObjectsGenerator> _objectGenerator = new();
    /// <summary>
    /// Filled by GenerateEvents and emptied by GetResult on each frame.
    /// </summary>
    private readonly List<AnalyticsEvent> _events = new();
    private readonly List<AnalyticsObject> _objects = new();
    /// <summary>
    /// Maps each registered generator to the frame timestamp at which it last fired.
    /// </summary>
    private readonly Dictionary<IRandomEventGenerator, DateTime> _memory = new();

    private AnalyticsSettings _settings = null!;
    private IRuntimeSettingsUpdater _runtimeSettingsUpdater = null!;
    private DateTime _prevTime;
    /// <summary>
    /// Timestamp of the frame being processed, read by IsExpired.
    /// </summary>
    private DateTime _currentTime;

    /// <summary>
    /// EventsPeriod is in milliseconds; uint rules out negative periods.
    /// </summary>
    private record RandomDemoSettings(uint EventsPeriod);
}
