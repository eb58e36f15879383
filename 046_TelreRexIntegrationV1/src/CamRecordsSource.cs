/*
 * Serves one channel's recording intervals from the archive records map to V1RecordsSourceBase,
 * passing the channel ID and detail level on every query. The synchronous snapshot and the async
 * fetch both turn archive intervals into RecordInterval values, and both record a translated error
 * in the shared container on failure or clear it on success.
 */
using TelreRex.Archive;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
// IArchiveRecords takes 022's TelreRex.Archive.TimeRange, which this one converts to.
using TimeRange = TelreRex.Enterprise.Domain.Shared.TimeRange;

namespace TelreRex.IntegrationV1;

public class CamRecordsSource : V1RecordsSourceBase, IChannelRecordsSource
{
	private readonly int _channelID;
	private readonly Action<CamRecordsSource> _onDispose;

	public CamRecordsSource(IArchiveRecords recordsMap, int channelID, Marker marker,
		ErrorsContainer errorsContainer, Action<IChannelRecordsSource> onDispose)
		: base(recordsMap, marker, errorsContainer)
	{
		_channelID = channelID;
		// An Action<IChannelRecordsSource> fits this field through delegate contravariance.
		_onDispose = onDispose;
		UpdateDays();
	}

	public override void Dispose()
	{
		// Notifies the owner before base cleanup runs, which waits for the last caller that holds
		// the source.
		_onDispose(this);
		if (IsInUse)
			return;
		base.Dispose();
	}

	protected override bool TryGetRecordsSnapshot(TimeRange range, bool detailed, out IReadOnlyList<RecordInterval> records)
	{
		IReadOnlyList<RecordingInterval> intervals = [];
#pragma warning disable CA1031 // Do not catch general exception types
		// Stays false if the archive call throws, so an exception takes the same path as a
		// snapshot the archive could not supply.
		bool success = false;
        try
		{
            success = Records.TryGetRecordsSnapshot(_channelID, range, ToDetalization(detailed), out intervals);
        }
        catch (Exception exception)
        {
            Errors.AddGetRecordsSnapshotError(ExceptionsTranslator.Translate(exception));
        }
#pragma warning restore CA1031 // Do not catch general exception types
		if (success)
        {
			Errors.ClearGetRecordsSnapshotError();
			records = intervals.Select(CreateRecordInterval).ToArray();
            return true;
        }
		// Only detailed requests are deferred; a failed coarse snapshot just yields an empty list.
		if (detailed)
        {
            AddDeferredRequest(range);
		}
        records = [];
        return false;
	}

	protected override async Task<IReadOnlyList<RecordInterval>> GetRecordsAsync(TimeRange range, bool detailed, CancellationToken cancellationToken)
	{
#pragma warning disable CA1031  // Do not catch general exception types
		IReadOnlyList<RecordingInterval> intervals;
        try
		{
            intervals = await Records.GetRecordsAsync(_channelID, range, ToDetalization(detailed), cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            Errors.AddGetRecordsAsyncError(ExceptionsTranslator.Translate(exception));
			// Exceptions are swallowed here, and the error stays recorded until a later successful
			// fetch clears it.
			return [];
        }
#pragma warning restore CA1031  // Do not catch general exception types
        Errors.ClearGetRecordsAsyncError();
		return intervals.Select(CreateRecordInterval).ToList();
	}
}
