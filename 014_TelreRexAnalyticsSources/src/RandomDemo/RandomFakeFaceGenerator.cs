/*
 * Produces fake face detection events that carry the caller's timestamp plus a random ID, region
 * and object ID; the only state it holds is its random source.
 */
using TelreRex.Analytics.Core;

#pragma warning disable CS1591 

namespace TelreRex.Analytics.Sources.RandomDemo;
public class RandomFakeFaceGenerator : IRandomEventGenerator
{
    public TimeSpan TimeForEvent { get; set; }
    private readonly RandomThings _random = new RandomThings();

    /// <summary>
    /// The settings argument is discarded, so no setting changes what this generator emits.
    /// </summary>
    public RandomFakeFaceGenerator(FaceRecognizerSettings _)
    {
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        return new FakeFaceDetectedEvent
        {
            ID = _random.RandomID(),
            EventTime = timestamp,
            Region = _random.RandomRect(),
            ObjectID = _random.RandomID()
        };
    }
}
