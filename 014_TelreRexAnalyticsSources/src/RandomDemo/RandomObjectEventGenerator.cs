/*
 * Generates random object count violation events. The constructor caches the Shape enum values and
 * builds two event factories. Each Create call lets RandomThings pick one factory and invokes it
 * with the timestamp. Random values come from both RandomThings and a System.Random instance.
 */
using TelreRex.Analytics.Core;

#pragma warning disable CS1591 

namespace TelreRex.Analytics.Sources.RandomDemo;
internal class RandomObjectEventGenerator : IRandomEventGenerator
{
    private readonly ObjectDetectorSettings _settings;
    private IReadOnlyList<Func<DateTime, ObjectViolatedEvent>>
        _eventCtor = null!;
    private Array shapeValues;

    public TimeSpan TimeForEvent { get; set; }
    private readonly RandomThings _random = new RandomThings();
    private System.Random random = new System.Random();
    public RandomObjectEventGenerator(ObjectDetectorSettings settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        // Cached once, so every event can pick a Shape by index from this array.
        shapeValues = Enum.GetValues(typeof(Shape));
        InitializeCtors();
    }

    void InitializeCtors()
    {
        // The lambdas read the fields when invoked, not when built, so each event draws new
        // values. ObjectCount from Next(1, 100) lies between 1 and 99.
        _eventCtor = new List<Func<DateTime, ObjectViolatedEvent>>
        {
            time => new MaxObjectViolatedEvent
            {
                EventTime = time,
                ID = _random.RandomID(),
                Region = _random.RandomRect(),
                ObjectCount = random.Next(1,100),
                Shape = (Shape)shapeValues.GetValue(random.Next(shapeValues.Length)),
                Color= _random.RandomColor(255),
                ObjectWeight = (float) (Convert.ToDouble(random.Next(0,100)) + (random.NextDouble()))
            },
            time => new MinObjectViolatedEvent
            {
                EventTime = time,
                ID = _random.RandomID(),
                Region = _random.RandomRect(),
                ObjectCount = random.Next(1,100),
                Shape = (Shape)shapeValues.GetValue(random.Next(shapeValues.Length)),
                Color= _random.RandomColor(255),
                ObjectWeight = (float)(Convert.ToDouble(random.Next(0,100))+ (random.NextDouble()))
            }
        };
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        var value = _random.RandomItem(_eventCtor);

        return value.Invoke(timestamp);
    }
}
