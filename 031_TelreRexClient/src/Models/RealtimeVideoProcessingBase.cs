/*
 * Keeps one RealtimeProcessing per enabled server channel, matched by channel marker, and
 * reconnects processings that report a disconnect. The list is replaced with a new copy under
 * _syncRoot on every change, so GetChannels returns a snapshot that stays stable while callers
 * iterate it. Disconnects are buffered and handled by a timer four seconds after the latest one.
 * That timer recreates still-listed disconnected processings and raises ProcessingRecreated for
 * each. Subclasses supply the processing type through CreateProcessing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.Models;

internal abstract class RealtimeVideoProcessingBase<T> : IVideoProcessingCollection<T>, IDisposableAsync
	where T : RealtimeProcessing
{
	public event EventHandler<T> ProcessingRecreated;

	public RealtimeVideoProcessingBase()
	{
		_processingsReconnectTimer = new Timer(OnReconnectTimerCallback);
	}

	public IReadOnlyList<T> GetChannels()
	{
		return _rtChannels;
	}

	/// <summary>
	/// Compares the requested channels against the current ones. For example, with A and B existing
	/// and B and C requested, C is created, A is disposed in the background and B is kept, so the
	/// new list is B, C.
	/// </summary>
	public virtual void SetEnabledChannels(IReadOnlyList<IServerChannel> channels, Action<T> onVideoProcessingConnected)
	{
		CheckDisposed();

		lock (_syncRoot)
		{
			IReadOnlyList<T> existingChannels = GetChannels();

			List<IServerChannel> channelsToEnable = channels
				.Where(channel => existingChannels.All(processing => !processing.ChannelMatch(channel.Marker)))
				.ToList();

			List<T> processingsToDestroy = existingChannels
				.Where(processing => channels.All(channel => !processing.ChannelMatch(channel.Marker)))
				.ToList();

			IEnumerable<T> enabledProcessings = existingChannels
				.Where(processing => !processingsToDestroy.Contains(processing));

			IReadOnlyList<T> processing = EnableChannelsAsync(channelsToEnable, onVideoProcessingConnected);
			TaskWatcher.Watch(DisableChannelsAsync(processingsToDestroy), "disable rt processing failed");

			List<T> processings = enabledProcessings.Concat(processing).ToList();

			SetChannels(processings);
		}
	}

	public Task DisposeAsync()
	{
		if (_disposed)
		{
			return Task.CompletedTask;
		}

		_disposed = true;

		_processingsReconnectTimer.Dispose();

		IReadOnlyList<T> processings = GetChannels();

		return(DisableChannelsAsync(processings));
	}

	/// <summary>
	/// The processing is created and started outside the lock and appended afterwards. The returned
	/// element is the one new processing.
	/// </summary>
	public virtual T AddChannel(IServerChannel channel)
	{
		CheckDisposed();

		IReadOnlyList<T> addedProcessings = EnableChannelsAsync(new[] { channel }, _ => { });

		lock (_syncRoot)
		{
			IReadOnlyList<T> processings = GetChannels();

			List<T> newProcessings = processings.Concat(addedProcessings).ToList();

			SetChannels(newProcessings);
		}

		return addedProcessings[0];
	}

	public Task RemoveChannelAsync(IServerChannel channel)
	{
		CheckDisposed();

		// Single throws if no processing, or more than one, matches the marker.
		T processing = GetChannels().Single(x => x.ChannelMatch(channel.Marker));

		return DisableChannelsAsync(new[] { processing });
	}

	/// <summary>
	/// DisableChannelsAsync drops the old processing from the list before it returns, so the Single
	/// lookup after AddChannel finds only the replacement. The old processing's disposal is not
	/// awaited.
	/// </summary>
	public void ReconnectChannels(IReadOnlyList<IServerChannel> channelsToReconnect)
	{
		foreach (IServerChannel reconnectingChannel in channelsToReconnect)
		{
			RemoveChannelAsync(reconnectingChannel);
			AddChannel(reconnectingChannel);
			var processingToNotify = GetChannels().Single(x => x.ChannelMatch(reconnectingChannel.Marker));
			ProcessingRecreated?.Invoke(this, processingToNotify);
		}
	}

	private void CheckDisposed()
	{
	}

	/// <summary>
	/// Runs synchronously despite its name. The subscription connects on the thread pool, and
	/// failures there are only traced. Meanwhile the processing is started, listed and passed to
	/// the callback without waiting for the connection.
	/// </summary>
	protected IReadOnlyList<T> EnableChannelsAsync(IReadOnlyList<IServerChannel> channels, Action<T> onVideoProcessingConnected)
	{
		var result = new List<T>(channels.Count);

		foreach (IServerChannel channel in channels)
		{
			IChannelInteraction subscription = channel.CreateRealtimeSubscription();
			T rtProcessing = CreateProcessing(subscription, channel);
			rtProcessing.Disconnected += ProcessingOnDisconnected;

			async Task OpenChannelAsync()
			{
				try
				{
					await subscription.ConnectAsync(CancellationToken.None).ConfigureAwait(false);
				}
				catch (Exception exception)
				{
					Trace.WriteLine(exception);
				}
			}

			Task.Run(OpenChannelAsync);

			rtProcessing.Start();
			result.Add(rtProcessing);
			onVideoProcessingConnected(rtProcessing);
		}

		return result;
	}

	private void ProcessingOnDisconnected(object sender, EventArgs e)
	{
		T processing = (T)sender;
		AddChannelToReconnect(processing);
		// Each disconnect pushes the due time back, so several disconnects within four seconds are
		// handled in one callback.
		_processingsReconnectTimer.Change(DelayForReconnectChannel, DelayForReconnectChannel);
	}

	private void OnReconnectTimerCallback(object state)
	{
		// Stops the periodic timer so the callback runs once per burst; a later disconnect re-arms
		// it.
		_processingsReconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);

		IReadOnlyList<T> bufferedChannelsForReconnect = null;

		lock (_reconnectLocker)
		{
			bufferedChannelsForReconnect = _channelsForReconnect.ToList();
			_channelsForReconnect.Clear();
		}

		IReadOnlyList<T> channelsForReconnect = GetChannels();
		var validSources = new List<IServerChannel>();

		// Buffered processings that are no longer listed are disposed. Listed ones are reconnected
		// only if still disconnected, so one that received a message meanwhile is left alone.
		foreach (var processing in bufferedChannelsForReconnect)
		{
			if (channelsForReconnect.Contains(processing))
			{
				if (processing.IsDisconnected)
				{
					validSources.Add(processing.Channel);
				}
			}
			else
			{
				TaskWatcher.Watch(KillProcessingAsync(processing), "dispose buffered for reconnecting channel");
			}
		}

		if (validSources.Count > 0)
		{
			ReconnectChannels(validSources);
		}
	}

	private void AddChannelToReconnect(T processing)
	{
		lock (_reconnectLocker)
		{
			_channelsForReconnect.Add(processing);
		}
	}

	protected Task DisableChannelsAsync(IReadOnlyList<T> channels)
	{
		// Select is lazy, so disposal starts only when Task.WhenAll enumerates it, after the list
		// has been updated.
		IEnumerable<Task> tasks = channels.Select(KillProcessingAsync);

		lock (_syncRoot)
		{
			List<T> processings = new List<T>(_rtChannels);

			foreach (T channel in channels)
			{
				processings.Remove(channel);
			}

			SetChannels(processings);
		}

		return Task.WhenAll(tasks);
	}

	private Task KillProcessingAsync(T processing)
	{
		// Unhooked before disposal, so a Disconnected event raised afterwards no longer queues
		// this processing for reconnect.
		processing.Disconnected -= ProcessingOnDisconnected;

		return processing.DisposeAsync();
	}

	protected abstract T CreateProcessing(IChannelInteraction subscription, IServerChannel channel);

	protected void SetChannels(IReadOnlyList<T> channels)
	{
		lock (_syncRoot)
		{
			_rtChannels = new List<T>(channels);
		}
	}
	
	private IReadOnlyList<T> _rtChannels = new List<T>();
	private readonly IList<T> _channelsForReconnect = new List<T>();
	protected readonly object _syncRoot					= new object();
	private readonly object _reconnectLocker				= new object();
	private readonly Timer _processingsReconnectTimer;
	private static readonly TimeSpan DelayForReconnectChannel = TimeSpan.FromSeconds(4);
	private volatile bool _disposed;
}
