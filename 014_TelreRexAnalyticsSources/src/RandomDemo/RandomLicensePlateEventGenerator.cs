/*
 * Generates random license plate events of four kinds: recognized from a known list, recognized
 * with a generated plate, not recognized, and not found. Each public constructor turns its
 * settings into a country list and a not-found flag for the private constructor, which builds the
 * known plates and the kind weights. Create draws a kind and dispatches to a builder.
 */
using System.Drawing;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomLicensePlateEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random = new ();
    private readonly LicensePlateRecognitionDetectorSettings? _settings;
    private readonly PlateDetectorSettings? _neuroSettings;
    private readonly AutoPlateCoreDetectorSettings? _coreSettings;
    /// <summary>
    /// Starts at 11 seconds, while the other generators in this folder leave it at TimeSpan.Zero.
    /// </summary>
    public TimeSpan TimeForEvent { get; set; } = TimeSpan.FromSeconds(11);

    private IReadOnlyList<string> Countries { get; }

    /// <summary>
    /// These lists are property initializers, so they are already filled when the private
    /// constructor body reads them to build KnownCars.
    /// </summary>
    private IReadOnlyList<string> RussianCars { get;  } = 
    [ 
        "E959KK159", 
        "K220KX159", 
        "M777MM159", 
        "PB123834" 
    ];

    private IReadOnlyList<string> KazakhCars { get;  } = 
    [ 
        "A123BC4", 
        "B456AD7", 
        "C789EF8", 
        "D321GH9", 
        "E654IJ0" 
    ];

    private IReadOnlyList<string> UkrainianCars { get;  } = 
    [ 
        "AB1234CD", 
        "XY5678ZT", 
        "MN9101PQ", 
        "JK2345RS", 
        "GH6789UV" 
    ];

    private IReadOnlyList<string> BelarusianCars { get; } = 
    [ 
        "1234AB2", 
        "5678CD1", 
        "9101EF3", 
        "2345GH4", 
        "6789IJ5" 
    ];

    private IReadOnlyList<(string car, string country)>? KnownCars { get;  }
    /// <summary>
    /// Pairs a number with each direction: None and In get 10 each, and Out gets 1.
    /// </summary>
    private IReadOnlyList<MovingDirection> PossibleDirections { get;  } = RandomHelper.CreateProbabilityList([
            (10, MovingDirection.None),
            (10, MovingDirection.In),
            (1, MovingDirection.Out)]);

    private enum EventType
    {
        RecognizedRandom,
        Known,
        NotRecognized,
        NotFound
    }

    private IReadOnlyList<EventType> PossibleEventTypes { get;  }

    /// <summary>
    /// Countries come from the settings, and DetectCars is what switches the NotFound kind on.
    /// </summary>
    public RandomLicensePlateEventGenerator(LicensePlateRecognitionDetectorSettings settings)
        : this(settings.Countries, settings.DetectCars)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    /// <summary>
    /// Fixes the country list to RU and passes false, so the NotFound kind is paired with weight 0.
    /// </summary>
    public RandomLicensePlateEventGenerator(AutoPlateCoreDetectorSettings settings) : this(["RU"], false)
    {
        _coreSettings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    /// <summary>
    /// Also fixes the country list to RU; here DetectNotfound decides whether NotFound gets weight
    /// 1.
    /// </summary>
    public RandomLicensePlateEventGenerator(PlateDetectorSettings settings) : this(["RU"], settings.DetectNotfound)
    {
        _neuroSettings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    private RandomLicensePlateEventGenerator(IReadOnlyCollection<string> countries, bool notFound)
    {
        Countries = countries.ToArray();
        // Each known code pulls in its sample list tagged with that code, and unknown codes add
        // nothing. For example, ["RU", "XX"] yields the four RU plates, and an empty list leaves
        // KnownCars null.
        if (countries is { Count: > 0 })
            KnownCars = countries.SelectMany(country => country switch
                {
                    "RU" => RussianCars.Select(x => (x, country)),
                    "KZ" => KazakhCars.Select(x => (x, country)),
                    "BY" => BelarusianCars.Select(x => (x, country)),
                    "UA" => UkrainianCars.Select(x => (x, country)),
                    _ => []
                }).ToArray();
        else
            KnownCars = null;

        // With notFound false, NotFound is paired with 0, while Known gets 10 and the other two
        // kinds get 1 each.
        var notFoundWeight = notFound ? 1 : 0;
        PossibleEventTypes = RandomHelper.CreateProbabilityList([
            (10, EventType.Known),
            (1, EventType.RecognizedRandom),
            (1, EventType.NotRecognized),
            (notFoundWeight, EventType.NotFound)
        ]);
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        var eventType =  _random.RandomElement(PossibleEventTypes);

        // The default arm throws only for an EventType value outside the four declared members.
        return eventType switch
        {
            EventType.RecognizedRandom => CreateRecognizedEvent(timestamp, null),
            EventType.Known => CreateRecognizedEvent(timestamp, KnownCars),
            EventType.NotRecognized => CreateNotRecognizedEvent(timestamp),
            EventType.NotFound => CreateNotFoundEvent(timestamp),
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    private LicensePlateRecognizedEvent CreateRecognizedEvent(DateTime timestamp,
        IReadOnlyList<(string car, string country)>? cars)
    {
        string number, country;
        // When cars is null or empty, the code falls back to a generated plate and a country drawn
        // from Countries. This covers RecognizedRandom, and Known when no listed code matched.
        if (cars is { Count: > 0 })
        {
            var data = _random.RandomItem(cars);
            (number, country) = (data.car, data.country);
        }
        else
        {
            number = RandomLicensePlate(_random);
            country = _random.RandomElement(Countries);
        }

        // A new three-item list is built on every call, so ClassType is one of Bus, Van or
        // Vehicle.
        return new LicensePlateRecognizedEvent
        {
            EventTime = timestamp,
            NumberID = _random.RandomID(),
            Number = number,
            Country = country,
            Confidence = _random.RandomPercent(0, 101),
            Region = _random.RandomRect(0.3f, 0.3f, 0.05f, 0.05f, 0.3f, 0.1f),
            Direction = _random.RandomElement(PossibleDirections),
            Speed = _random.RandomFloat(0,100),
            ClassType = _random.RandomItem(new List<ObjectClassType>()
            {
                ObjectClassType.Bus,
                ObjectClassType.Van,
                ObjectClassType.Vehicle
            })
        };
    }

    /// <summary>
    /// Always uses a generated plate and never the known list, and unlike the recognized event it
    /// sets no ClassType.
    /// </summary>
    private LicensePlateNotRecognizedEvent CreateNotRecognizedEvent(DateTime timestamp)
    {
        return new LicensePlateNotRecognizedEvent
        {
            EventTime = timestamp,
            NumberID = _random.RandomID(),
            Number = RandomLicensePlate(_random),
            Country = _random.RandomElement(Countries),
            Confidence = _random.RandomPercent(0, 101),
            Region = _random.RandomRect(0.3f, 0.3f, 0.05f, 0.05f, 0.3f, 0.1f),
            Speed = _random.RandomFloat(0,100),
            Direction = _random.RandomElement(PossibleDirections),
        };
    }

    /// <summary>
    /// Number is null and Region is the fixed rectangle (0, 0, 1, 1) rather than a random one;
    /// Country is not set.
    /// </summary>
    private LicensePlateNumberNotFoundEvent CreateNotFoundEvent(DateTime timestamp)
    {
        return new LicensePlateNumberNotFoundEvent()
        {
            EventTime = timestamp,
            NumberID = _random.RandomID(),
            Number = null,
            Confidence = _random.RandomPercent(0, 101),
            Region = new RectangleF(0, 0, 1, 1),
            Speed = _random.RandomFloat(0,100),
            Direction = _random.RandomElement(PossibleDirections),
        };
    }

    /// <summary>
    /// Joins letter and number blocks of lengths 1, 3, 2 and 3, taking letters from the given set.
    /// This is the same layout as the first three RussianCars entries.
    /// </summary>
    private static string RandomLicensePlate(RandomThings random)
    {
        return random.RandomString(1, "ABCEHKMOPTYX")
               + random.RandomNumberString(3)
               + random.RandomString(2, "ABCEHKMOPTYX")
               + random.RandomNumberString(3);
    }
}
