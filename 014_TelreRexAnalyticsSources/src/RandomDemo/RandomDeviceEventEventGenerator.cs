/*
 * Emits random device active or inactive events. ObjectNumber is drawn with the number of
 * configured Areas as the upper argument.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;

internal class RandomDeviceEventEventGenerator : IRandomEventGenerator
{
    private readonly RandomThings _random = new ();
    private readonly DeviceControlDetectorSettings _settings;

    public RandomDeviceEventEventGenerator(DeviceControlDetectorSettings settings)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        // The count is read once here, so Areas added to or removed from the settings later do not
        // change the range Create uses.
        ObjectCount = _settings.Areas.Count;
    }
        
    public TimeSpan TimeForEvent { get; set; }

    private int ObjectCount { get; }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        ActivityEvent e = _random.RandomBoolean()
            ? new DeviceActiveEvent()
            : new DeviceInactiveEvent();

        e.EventTime = timestamp;
        e.ObjectNumber = _random.RandomPercent(0, ObjectCount);
        e.Region = _random.RandomRect();

        return e;
    }
}
