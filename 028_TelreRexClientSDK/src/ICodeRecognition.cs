/*
 * Extends the shared code search with alarm queries: find alarm events, load them for a request,
 * and read alarm groups, code groups and single codes. Each is an async call taking a cancellation
 * token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface ICodeRecognition : ICodeSearch
{
    /// <summary>
    /// Returns a find response; GetAlarmEventsAsync then loads alarm events for a separate request.
    /// </summary>
    Task<FindCodeAlarmResponse> FindAlarmEventsAsync(FindCodeAlarmEventsRequest request, CancellationToken cancellationToken);
    Task<CodeAlarmAppearanceResponse> GetAlarmEventsAsync(GetCodeAlarmEventsRequest request, CancellationToken cancellationToken);
    Task<AlarmConditionGroupsResponse> GetAlarmGroupsAsync(CancellationToken cancellationToken);
    Task<CodeGroupsResponse> GetCodeGroupsAsync(GetCodeGroupRequest request, CancellationToken cancellationToken);
    Task<CodeResponse> GetCodeAsync(GetCodeRequest request, CancellationToken cancellationToken);
}
