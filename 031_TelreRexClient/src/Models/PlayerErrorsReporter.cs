using TelreRex.Client.SDK;
using static TelreRex.Client.Localization.Global;

namespace TelreRex.Client.Models;

/// <summary>
/// Writes the errors of the archive player's operations to the client's events log.
/// </summary>
public class PlayerErrorsReporter(IAppEventsLog appEventsLog) : IPlayerErrorsReporter
{
    private IAppEventsLog AppEventsLog { get; } = appEventsLog ?? throw new ArgumentNullException(nameof(appEventsLog));

    public void GetDaysListError(Exception exception) => Report(Language.GetDaysListError, exception);

    public void GetDayRecordsError(Exception exception) => Report(Language.GetDayRecordsError, exception);

    public void SetPositionError(Exception exception) => Report(Language.SetPositionError, exception);

    public void PlayForwardError(Exception exception) => Report(Language.PlayForwardError, exception);

    public void PlayBackwardError(Exception exception) => Report(Language.PlayBackwardError, exception);

    public void FrameForwardError(Exception exception) => Report(Language.FrameForwardError, exception);

    public void FrameBackError(Exception exception) => Report(Language.FrameBackError, exception);

    private void Report(string text, Exception exception)
        => AppEventsLog.Error(Marker.Empty, $"{text}: {exception.Message}", TypeOfEventMessage.FromServer, exception);
}
