/*
 * Declares how to pick code-search recognizers for server channels and how to fetch code alarm
 * events for a request over tracked analytics channels, with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed.ViewModels;

public interface IAlarmEventAssistant
{
    IEnumerable<ICodeSearch> GetCodeRecognition(IEnumerable<IServerChannel> channels);
    Task<IReadOnlyList<AlarmEvent>> GetCodeAlarmsAsync(FindAlarmEventsRequestBase request, IReadOnlyList<TrackedAnalyticsChannel> channels, CancellationToken cancellationToken);
}
