/*
 * Adds verification queries to the shared code search: find verification events, load their alarm
 * events, and list the alarm groups.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface ICovidVerification : ICodeSearch
{
    Task<FindVerificationResponse> FindVerificationEventsAsync(FindVerificationEventsRequest eventsRequest, CancellationToken cancellationToken);
    /// <summary>
    /// Same name as ICodeRecognition.GetAlarmEventsAsync, but it takes a verification request and
    /// returns a verification response.
    /// </summary>
    Task<VerificationAppearanceResponse> GetAlarmEventsAsync(GetVerificationEventsRequest request, CancellationToken cancellationToken);
    Task<AlarmConditionGroupsResponse> GetAlarmGroupsAsync(CancellationToken cancellationToken);
}
