/*
 * Server-side person checkpoint API: read settings, optionally including deleted ones, and delete,
 * update or create them in batches. It also streams recent checkpoint events, updates one event,
 * and fetches session events. The delete, update and create calls have the same signatures as the
 * provider's batch methods.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.SDK;

public interface IPersonCheckpoints
{
	Task<GetPersonCheckpointSettingsResponse> GetSettingsAsync(bool withDeleted, CancellationToken cancellationToken);
	Task<IResponseStatus> DeleteSettingsAsync(IReadOnlyList<PersonCheckpointsSettings> conditionsToRemove, CancellationToken cancellationToken);
	Task<IResponseStatus> UpdateSettingsAsync(IReadOnlyList<PersonCheckpointsSettings> conditionsToUpdate, CancellationToken cancellationToken);
	Task<GetPersonCheckpointSettingsResponse> CreateSettingsAsync(IReadOnlyList<PersonCheckpointsSettings> conditionsToCreate, CancellationToken cancellationToken);
	/// <summary>
	/// Returns an IAsyncEnumerable to enumerate with await foreach, rather than a single response.
	/// </summary>
	IAsyncEnumerable<AnalyticsEvent> GetRecentEvents(GetRecentCheckpointRequest request, CancellationToken cancellationToken);
	Task<bool> UpdateEventAsync(UpdatePersonCheckpointEventRequest request, CancellationToken cancellationToken);
	Task<GetPersonCheckpointsSessionsResponse> GetSessionsEventsAsync(GetPersonCheckpointSessionsEventsRequest request, CancellationToken cancellationToken);
}
