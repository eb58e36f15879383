/*
 * Repeated-passage rule; the default is disabled, with count 2 within one minute.
 */
namespace TelreRex.Analytics.SDK;

public record RepeatedPassageSettings(bool IsEnabled, int Count, TimeSpan Interval)
{
    public static RepeatedPassageSettings CreateDefault() => new(false, 2, TimeSpan.FromMinutes(1));
}
