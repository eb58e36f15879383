/*
 * Produces made-up licence-plate events for testing or demonstration. The constructors turn
 * settings into a list of country codes and a not-found flag. From these the private constructor
 * builds a list of sample plates paired with their country and a weighted list of event kinds.
 * Create draws an event kind, and the matching builder fills the event with random id, confidence,
 * region, speed and direction. A known plate is used when one exists, otherwise a random plate
 * with a random configured country.
 */
using System.Drawing;
using JetBrains.Annotations;
using TelreRex.Analytics.Core;

// ReSharper disable TemplateIsNotCompileTimeConstantProblem

namespace TelreRex.Analytics.Sources;

class RandomLicensePlateEventGenerator : IRandomEventGenerator
{
    /// <summary>
    /// Defaults to eleven seconds and can be set by the caller.
    /// </summary>
    public TimeSpan TimeForEvent { get; set; } = TimeSpan.FromSeconds(11);

    private readonly RandomThings _random = new RandomThings();
    private readonly LicensePlateRecognitionDetectorSettings _settings;
    private readonly PlateDetectorSettings                   _neuroSettings;
    private readonly AutoPlateCoreDetectorSettings           _coreSettings;

    /// <summary>
    /// Fixed sample plates per country, paired with a country code in KnownCars.
    /// </summary>
    private IReadOnlyList<string> RussianCars { get; } = new[]
    {
        "E959KK159",
        "K220KX159",
        "M777MM159",
        "PB123834"
    };

    private IReadOnlyList<string> KazakhCars { get; } = new[]
    {
        "A123BC4",
        "B456AD7",
        "C789EF8",
        "D321GH9",
        "E654IJ0"
    };

    private IReadOnlyList<string> UkrainianCars { get; } = new[]
    {
        "AB1234CD",
        "XY5678ZT",
        "MN9101PQ",
        "JK2345RS",
        "GH6789UV"
    };

    private IReadOnlyList<string> BelarusianCars { get; } = new[]
    {
        "1234AB2",
        "5678CD1",
        "9101EF3",
        "2345GH4",
        "6789IJ5"
    };

    private IReadOnlyList<string> Countries { get; }

    /// <summary>
    /// Pairs of plate number and country code, or null when no countries were given.
    /// </summary>
    private IReadOnlyList<ValueTuple<string, string>> KnownCars { get; }


    /// <summary>
    /// Approaching, Receding and None are weighted 10:10:1.
    /// </summary>
    private IReadOnlyList<MovingDirection> PossibleDirections { get; } = RandomHelper.CreateProbabilityList<MovingDirection>(
        (10, MovingDirection.Approaching),
        (10, MovingDirection.Receding),
        (1, MovingDirection.None));

    private enum EventType : int
    {
        RecognizedRandom,
        Known,
        NotRecognized,
        NotFound
    }

    private IReadOnlyList<EventType> PossibleEventTypes { get; }

    private RandomLicensePlateEventGenerator([CanBeNull] IReadOnlyCollection<string> countries, bool notFound)
    {
        Countries = countries.ToArray();

        // Codes without a sample list add nothing. If none of the codes are known, KnownCars is an
        // empty array and Known events fall back to random plates.
        KnownCars = Countries.Any()
            ? countries
                .SelectMany(country =>
                {
                    // Matching is exact and case-sensitive, so "ru" gets no sample plates.
                    return country switch
                    {
                        "RU" => RussianCars.Select(x => (x, country)),
                        "KZ" => KazakhCars.Select(x => (x, country)),
                        "BY" => BelarusianCars.Select(x => (x, country)),
                        "UA" => UkrainianCars.Select(x => (x, country)),
                        _ => Array.Empty<ValueTuple<string, string>>()
                    };
                })
                .ToArray()
            : null;

        // With the flag off, NotFound gets weight 0 next to Known 10, RecognizedRandom 1 and
        // NotRecognized 1.
        int notFoundProbability = notFound ? 1 : 0;

        PossibleEventTypes = RandomHelper.CreateProbabilityList<EventType>(
            (10, EventType.Known),
            (1,  EventType.RecognizedRandom),
            (1,  EventType.NotRecognized),
            (notFoundProbability, EventType.NotFound)
        );
    }

    /// <summary>
    /// The country list comes from the settings, and DetectCars turns on the not-found events.
    /// </summary>
    public RandomLicensePlateEventGenerator([NotNull] LicensePlateRecognitionDetectorSettings settings) : this(settings.Countries, settings.DetectCars)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    /// <summary>
    /// Core settings always mean Russian plates only and never not-found events.
    /// </summary>
    public RandomLicensePlateEventGenerator([NotNull] AutoPlateCoreDetectorSettings settings) : this(["RU"], false)
    {
        _coreSettings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    /// <summary>
    /// Russian plates only, with not-found events enabled by DetectNotfound.
    /// </summary>
    public RandomLicensePlateEventGenerator([NotNull] PlateDetectorSettings settings) : this(["RU"], settings.DetectNotfound)
    {
        _neuroSettings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        EventType eventType = _random.RandomElement(PossibleEventTypes);
        switch (eventType)
        {
            case EventType.RecognizedRandom:
                return CreateRecognizedEvent(timestamp, null);
            case EventType.Known:
                return CreateRecognizedEvent(timestamp, KnownCars);
            case EventType.NotRecognized:
                return CreateNotRecognizedEvent(timestamp);
            case EventType.NotFound:
                return CreateNotFoundEvent(timestamp);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private LicensePlateRecognizedEvent CreateRecognizedEvent(DateTime timestamp, IReadOnlyList<ValueTuple<string, string>> cars)
    {
        string number;
        string country;

        // Null or empty means a random plate together with a random configured country. Otherwise
        // number and country come from the same known pair, so they always match.
        if (cars is null || cars.Count <= 0)
        {
            number  = RandomLicensePlate(_random);
            country = _random.RandomElement(Countries);
        }
        else
        {
            (number, country) = _random.RandomItem(cars);
        }

        // Speed is drawn between 0 and 100, and the class type is drawn from car, bike and
        // airplane.
        return new LicensePlateRecognizedEvent
        {
            EventTime = timestamp,
            ObjectID = _random.RandomID(),
            Number = number,
            Country = country,
            Confidence = _random.RandomPercent(),
            Region = _random.RandomRect(0.3f, 0.3f, 0.05f, 0.05f,0.3f, 0.1f),
            Direction = _random.RandomElement(PossibleDirections),
            Speed     = _random.RandomFloat(0, 100),
            ClassType = _random.RandomItem(new List<ObjectClassType>
                                           {
                                               ObjectClassType.CAR,
                                               ObjectClassType.BIKE,
                                               ObjectClassType.AIRPLANE
                                           })

        };
    }

    /// <summary>
    /// Uses the same random plate and country as the random recognised case, but without a class
    /// type.
    /// </summary>
    private LicensePlateNotRecognizedEvent CreateNotRecognizedEvent(DateTime timestamp)
    {
        return new LicensePlateNotRecognizedEvent()
        {
            EventTime = timestamp,
            ObjectID = _random.RandomID(),
            Number = RandomLicensePlate(_random),
            Country = _random.RandomElement(Countries),
            Confidence = _random.RandomPercent(),
            Region = _random.RandomRect(0.3f, 0.3f, 0.05f, 0.05f,0.3f, 0.1f),
            Speed = _random.RandomFloat(0, 100),
            Direction = _random.RandomElement(PossibleDirections)
        };
    }

    private LicensePlateNumberNotFoundEvent CreateNotFoundEvent(DateTime timestamp)
    {
        // There is no number or country, and the region is fixed at (0, 0, 1, 1) instead of
        // random.
        return new LicensePlateNumberNotFoundEvent
        {
            EventTime = timestamp,
            ObjectID = _random.RandomID(),
            Number = null,
            Confidence = _random.RandomPercent(),
            Region = new RectangleF(0,0,1,1),
            Speed = _random.RandomFloat(0, 100),
            Direction = _random.RandomElement(PossibleDirections)
        };
    }

    /// <summary>
    /// The plate is one letter, three digits, two letters and three digits, with letters from the
    /// twelve-character set, for example A123BC456.
    /// </summary>
    private static string RandomLicensePlate(RandomThings random)
    {
        return random.RandomString(1, "ABCEHKMOPTYX") +
               random.RandomNumberString(3) +
               random.RandomString(2, "ABCEHKMOPTYX") +
               random.RandomNumberString(3);
    }
}
