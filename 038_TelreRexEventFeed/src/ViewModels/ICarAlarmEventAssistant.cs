/*
 * Declares how to pick car recognizers for server channels and how to fetch car alarm events for a
 * car request over tracked analytics channels, with cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed.ViewModels
{
    public interface ICarAlarmEventAssistant
    {
        IEnumerable<ICarRecognition> GetCarRecognition(IEnumerable<IServerChannel> channels);
        Task<IReadOnlyList<AlarmEvent>> GetCarAlarmsAsync(FindCarAlarmEventsRequest request, IReadOnlyList<TrackedAnalyticsChannel> channels, CancellationToken cancellationToken);
    }
}
