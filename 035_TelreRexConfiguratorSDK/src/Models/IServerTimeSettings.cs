/*
 * Server clock settings; the time is read-only and changed through SetDateTime.
 */
namespace TelreRex.Configurator.SDK.Models;

public interface IServerTimeSettings : ISettings
{
    DateTime DateTime { get; }
    void SetDateTime(DateTime value);

    string NtpServerAddress { get; set; }
    TimeSpan TimezoneOffset { get; set; }
}
