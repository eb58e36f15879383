/*
 * Supplies host time as a DateTimeOffset, so callers get the offset as well.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IDateTimeProviderService
{
    DateTimeOffset GetHostTime();
}
