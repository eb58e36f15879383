using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// The errors of a records source by the request that failed; when a request of a kind succeeds,
/// the errors of that kind are taken back.
/// </summary>
public sealed class RecordsSourceErrors(ErrorsContainer internalContainer) : ErrorsHolderBase(internalContainer)
{
	private readonly Dictionary<string, List<IErrorDescriptor>> _errors = new();

	public void AddGetRecordsSnapshotError(Exception exception) => Add(nameof(AddGetRecordsSnapshotError), exception);

	public void ClearGetRecordsSnapshotError() => Clear(nameof(AddGetRecordsSnapshotError));

	public void AddGetRecordsAsyncError(Exception exception) => Add(nameof(AddGetRecordsAsyncError), exception);

	public void ClearGetRecordsAsyncError() => Clear(nameof(AddGetRecordsAsyncError));

	public void AddGetSummarySnapshotError(Exception exception) => Add(nameof(AddGetSummarySnapshotError), exception);

	public void ClearGetSummarySnapshotError() => Clear(nameof(AddGetSummarySnapshotError));

	public void AddGetSummaryAsyncError(Exception exception) => Add(nameof(AddGetSummaryAsyncError), exception);

	public void ClearGetSummaryAsyncError() => Clear(nameof(AddGetSummaryAsyncError));

	public void AddUpdateAsyncError(Exception exception) => Add(nameof(AddUpdateAsyncError), exception);

	public void ClearUpdateAsyncError() => Clear(nameof(AddUpdateAsyncError));

	private void Add(string kind, Exception exception)
	{
		lock (_errors)
		{
			if (!_errors.TryGetValue(kind, out var errors))
				_errors[kind] = errors = new List<IErrorDescriptor>();
			errors.Add(AddError(ErrorDescriptorFactory.CreateFrom(exception)));
		}
	}

	private void Clear(string kind)
	{
		lock (_errors)
		{
			if (!_errors.Remove(kind, out var errors))
				return;
			foreach (var error in errors)
				InternalContainer.RemoveError(error);
		}
	}
}
