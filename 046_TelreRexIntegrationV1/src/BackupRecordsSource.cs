/*
 * Serves backup recording intervals for a video server from a shared backup history cache, either
 * for a changeable set of active channels or for a single channel. Cache records are mapped to
 * intervals timed on the reserved server, tagged as backup content, and carrying the backup
 * channel and the range on the backup server. Per-channel sources are shared per marker by a
 * registry that counts captures. The registry drops an entry once a disposal callback's release
 * brings the count to zero.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Archive;
using TelreRex.Enterprise.Domain.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.IntegrationV1;

public abstract partial class BackupRecordsSource : RecordsSourceBase<RecordsSourceErrors>
{
	private VideoServerId ServerId { get; }
	protected IReadOnlyList<int> Channels { get; set; }
	private IBackupHistoryCache HistoryCache { get; }

	protected BackupRecordsSource( VideoServerId serverId, IReadOnlyList<int> channels, IBackupHistoryCache historyCache, ErrorsContainer errorsContainer )
		: base( errorsContainer, new RecordsSourceErrors( errorsContainer ) )
	{
		ServerId = serverId;
		Channels = channels;
		HistoryCache = historyCache;
		// Cache events stay subscribed for the source's whole life, so Dispose must run to
		// unsubscribe them, or the cache keeps this source reachable.
		HistoryCache.DaysChanged += HistoryCacheOnDaysChanged;
		HistoryCache.RecordsChanged += HistoryCacheOnRecordsChanged;
	}

	public override void Dispose()
	{
		HistoryCache.DaysChanged -= HistoryCacheOnDaysChanged;
		HistoryCache.RecordsChanged -= HistoryCacheOnRecordsChanged;
		base.Dispose();
	}

	protected override StorageRecordsBase CreateObservableCollection( TimeRange range )
	{
		// The success flag is ignored: on a cache miss the out value is an empty array, so the
		// collection starts empty instead of failing.
		TryGetRecordsSnapshot( range, out var records );
		return new StorageRecords( range, records! );
	}

	protected override async Task<IReadOnlyList<RecordInterval>> GetRecordsAsync( TimeRange range, bool detailed, CancellationToken cancellationToken )
	{
		var records = await HistoryCache.GetBackupHistoryAsync( ServerId, Channels, range, _errorsContainer, cancellationToken );
		return records.Select( ToRecordInterval ).ToList();
	}

	private static RecordInterval ToRecordInterval( ChannelReservingRecord record )
	{
		return new RecordInterval( record.RangeOnReservedServer.Start,
			record.RangeOnReservedServer.End,
			RecordingContent.Backup,
			record.BackupChannel,
			record.RangeOnBackupServer );
	}

	protected override bool TryGetRecordsSnapshot( TimeRange range, out IReadOnlyList<RecordInterval> records )
	{
		if( !HistoryCache.TryGetRecordsSnapshot( ServerId, Channels, range, _errorsContainer, out var cachedRecords ) )
		{
			records = Array.Empty<RecordInterval>();
			return false;
		}

		records = cachedRecords.Select( ToRecordInterval ).ToList();
		return true;
	}

	protected override bool TryGetDaysListSnapshot( out IReadOnlyList<DateTime> days )
	{
		return HistoryCache.TryGetDaysListSnapshot( ServerId, Channels, out days );
	}
}


public class BackupServerRecordsSource : BackupRecordsSource
{
	public BackupServerRecordsSource( VideoServerId serverId, IBackupHistoryCache historyCache, ErrorsContainer errorsContainer )
		: base( serverId, Array.Empty<int>(), historyCache, errorsContainer )
	{ }

	public void OnActiveChannelsChanged( IReadOnlyList<int> channels )
	{
		Channels = channels;
		// Recomputes the days list for the new channel set; later record queries also use the
		// replaced list.
		UpdateDays();
	}
}

public class BackupChannelRecordsSource : BackupRecordsSource, IChannelRecordsSource
{
	/// <summary>
	/// Owner callback invoked on each Dispose call; null when no registry tracks this source.
	/// </summary>
	private readonly Action<BackupChannelRecordsSource>? _onDispose;

	public BackupChannelRecordsSource( VideoServerId serverId, int channel, IBackupHistoryCache historyCache, ErrorsContainer errorsContainer,
		Action<BackupChannelRecordsSource>? onDispose )
		: base( serverId, new[] { channel }, historyCache, errorsContainer )
	{
		_onDispose = onDispose;
	}

	public override void Dispose()
	{
		// The owner is notified before base disposal, while the source is still subscribed and
		// usable; a source that another caller still holds stays so.
		_onDispose?.Invoke( this );
		if( IsInUse )
			return;
		base.Dispose();
	}
}

sealed class ChannelsRecordsSources : IDisposable
{
	public delegate IChannelRecordsSource CreateRecordSourceHandler( int channelID, Marker marker,
			ErrorsContainer errorsContainer, Action<IChannelRecordsSource> onDispose );

	private readonly CreateRecordSourceHandler _createRecordSource;
	private readonly Dictionary<Marker, IChannelRecordsSource> _recordsSources = new();

	public ChannelsRecordsSources( CreateRecordSourceHandler createRecordSource )
	{
		_createRecordSource = createRecordSource;
	}

	public void Dispose()
	{
		lock( _recordsSources )
		{
			// Disposing a source runs its callback, which removes it from this dictionary on the
			// same thread under the reentrant lock, so iterating a copy avoids changing the
			// dictionary mid-enumeration.
			foreach( var recordsSource in _recordsSources.Values.ToList() )
				recordsSource.Dispose();
			_recordsSources.Clear();
		}
	}

	public IRecordsSource GetRecordsSourceFor( Marker marker, ErrorsContainer errorsContainer )
	{
		lock( _recordsSources )
		{
			if( _recordsSources.TryGetValue( marker, out var recordsSource ) )
			{
				recordsSource.Capture();
				return recordsSource;
			}
			// Only markers that yield a camera index get a real source; any other marker gets the
			// shared stub, which is neither captured nor cached.
			if( marker.TryGetCameraIndex( out var cameraIndex ) )
			{
				recordsSource = _createRecordSource( cameraIndex, marker, errorsContainer, OnRecordsSourceDispose );
				recordsSource.Capture();
				_recordsSources.Add( marker, recordsSource );
				return recordsSource;
			}
			return RecordsSourceStub.Instance;
		}

		// Closes over marker, so the removal targets the key this source was created under.
		void OnRecordsSourceDispose( IChannelRecordsSource camRecordsSource )
		{
			lock( _recordsSources )
			{
				// Each Dispose of a handed-out source releases one capture, and the entry stays
				// cached until a release reports zero; the next request for that marker then
				// creates a fresh source.
				if( camRecordsSource.Release() == 0 )
					_recordsSources.Remove( marker );
			}
		}
	}
}
