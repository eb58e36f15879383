/*
 * Client-side holder of person checkpoint settings in a read-only observable collection. Remove,
 * Update and Create send batches to the server. UpdateConditions reloads the settings, and
 * SettingsUpdated signals changes. BlockUpdateSettings and UnBlockUpdateSettings come as a pair
 * around settings updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.SDK;

public interface IPersonCheckpointSettingsProvider
{
	event EventHandler SettingsUpdated;

	ReadOnlyObservableCollection<PersonCheckpointsSettings> PersonCheckpointConditions { get; }

	void AddPersonCheckpointCondition(PersonCheckpointsSettings condition);

	Task<IResponseStatus> Remove(IReadOnlyList<PersonCheckpointsSettings> toRemove, CancellationToken cancellationToken);
	Task<IResponseStatus> Update(IReadOnlyList<PersonCheckpointsSettings> toUpdate, CancellationToken cancellationToken);
	Task<GetPersonCheckpointSettingsResponse> Create(IReadOnlyList<PersonCheckpointsSettings> toCreate, CancellationToken cancellationToken);

	Task UpdateConditions(CancellationToken cancellationToken);
	void BlockUpdateSettings();
	void UnBlockUpdateSettings();
}
