/*
 * Connects one archive channel subscription to a video pipeline that decodes frames and renders
 * them into a set of render targets, while audio packets go to an audio provider. The pipeline
 * pulls raw frames through IRawFrameSource.GetNextFrameAsync, which polls the subscription and
 * separates audio from video. Callers construct the object, call Start to attach the records
 * source and begin rendering, drive decoding with ProcessFrame, and finish with DisposeAsync.
 * After disposal, Start, ProcessFrame and the peek methods return early or return null.
 * Subscription events are mirrored into the IsStopped and IsDisconnected flags and the
 * EndOfRecording event.
 */
using Catel.IoC;
using JetBrains.Annotations;
using TelreRex.Client.SDK;
using TelreRex.Play.Audio;
using TelreRex.Play.Libav;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using TelreRex.UICommon;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelreRex.Play.Wpf;

namespace TelreRex.Client.Models
{
	public class ArchiveProcessing : IVideoProcessing, IRawFrameSource, IPeekFrame, IDisposableAsync
	{
		/// <summary>
		/// Volatile so that the flag set in DisposeAsync is seen by frame and peek calls running on
		/// other threads.
		/// </summary>
		private volatile bool _isDisposed;
		private readonly ArchiveAudioProvider _audioProvider;
		private readonly ErrorsContainer _errorsContainer = new ErrorsContainer();

		public event EventHandler? Started;

		public event EventHandler? EndOfRecording;

		public IArchiveInteraction Subscription { get; }

		public IAudioProvider? AudioProvider => _audioProvider;

		public IServerChannel Channel { get; }

		public DateTime? RenderedFrameTimestamp => VideoPipeline.LastRenderedFrame?.Timestamp;

		public ArchiveOperationsErrors ArchiveOperationErrors { get; }

		public IDiagnostic Diagnostic => _errorsContainer;

		public FrameSourceStatistic Statistic => Subscription.Statistic;

		public bool IsDisconnected { get; private set; }

		public bool IsStopped { get; private set; }

		private ArchiveVideoPipeline<BitmapSource, Bgra> VideoPipeline { get; }

		public CompositeRenderTarget<BitmapSource> RenderTargets { get; } =
			new CompositeRenderTarget<BitmapSource>();

		/// <summary>
		/// Holds a stub until Start replaces it, so the property is never null and DisposeAsync can
		/// dispose it even if Start never ran.
		/// </summary>
		public IRecordsSource RecordsSource { get; private set; } = RecordsSourceStub.Instance;

		internal ArchiveProcessing(IArchiveInteraction subscription, IServerChannel serverChannel)
		{
			Subscription = subscription ?? throw new ArgumentNullException(nameof(subscription));
			Channel = serverChannel ?? throw new ArgumentNullException(nameof(serverChannel));

			var dependencyResolver = this.GetDependencyResolver();

			// The pipeline receives this object as its raw frame source, so it pulls input through
			// GetNextFrameAsync below.
			VideoPipeline = new ArchiveVideoPipeline<BitmapSource, Bgra>(
				rawFrameSource: this,
				renderer: dependencyResolver.Resolve<IFrameRenderer<BitmapSource>>(),
				decoderService: dependencyResolver.Resolve<IDecoderService<Bgra>>());

			ArchiveOperationErrors = new ArchiveOperationsErrors(_errorsContainer);
			_audioProvider = new ArchiveAudioProvider(subscription, Channel.ChannelID);

			((System.ComponentModel.INotifyPropertyChanged)Subscription).PropertyChanged +=
				SubscriptionOnPropertyChanged;
			// These handlers, and the PropertyChanged handler above, are detached again in
			// DisposeAsync.
			Subscription.EndOfRecording += SubscriptionOnEndOfRecording;
			Subscription.Disconnected += SubscriptionOnDisconnected;
		}

		public void Start()
		{
			if (_isDisposed)
			{
				return;
			}

			RecordsSource = Subscription.GetRecordsSourceFor(Channel.Marker, _errorsContainer);
			VideoPipeline.Start(RenderTargets);
			_errorsContainer.ClearErrors();
			Started?.Invoke(this, EventArgs.Empty);
			// The redraw handler is attached only after the pipeline has started, so a size change
			// never redraws a pipeline that is not running.
			RenderTargets.RenderParamsChanged += RenderTargetsOnRenderParamsChanged;
		}

		public Task ProcessFrame(CancellationToken cancellationToken)
		{
			if (_isDisposed)
			{
				return Task.CompletedTask;
			}

			return VideoPipeline.ProcessAsync(cancellationToken);
		}

		/// <summary>
		/// Nothing in this class resets IsDisconnected to false once it has been set here or by the
		/// Disconnected event.
		/// </summary>
		public void OnConnectionFail(Exception ex)
		{
			CheckDisposed();

			_errorsContainer.AddError(ErrorDescriptorFactory.CreateFrom(ex));

			IsDisconnected = true;
		}

		public void SetPipelineStateToAwait()
		{
			VideoPipeline.SetStateToAwait();
		}

		/// <inheritdoc />
		public Task<ChannelMessage?> TryPeekFrameAsync(TimeSpan timeout, CancellationToken cancellationToken)
		{
			if (_isDisposed)
			{
				return Task.FromResult<ChannelMessage?>(null);
			}

			var frame = TryPeekFrame();
			if (frame != null)
			{
				return Task.FromResult<ChannelMessage?>(frame);
			}

			// Reached only when neither the pipeline nor the subscription has a frame ready, so
			// the subscription waits up to the timeout.
			return Subscription.TryPeekFrameAsync(Channel.ChannelID, timeout, cancellationToken);
		}

		public ChannelMessage? TryPeekFrame()
		{
			if (_isDisposed)
			{
				return null;
			}

			// The subscription's peek result is taken first, but a frame buffered in the pipeline
			// that is still valid wins. A stale pipeline frame is released and the subscription's
			// result is returned instead.
			var result = Subscription.TryPeekFrame(Channel.ChannelID);

			var frame = VideoPipeline.GetNextFrame();
			if (frame != null)
			{
				if (IsFrameActual(frame))
				{
					return (ChannelMessage)frame;
				}
				else
				{
					VideoPipeline.ReleaseFrame(frame);
				}
			}

			return result;
		}

		public Snapshot<BitmapSource>? GetSnapshot()
		{
			var snapshot = VideoPipeline.CreateVideoSnapshot(RenderTargets);
			if (snapshot == null) return null;

			var rotation = RenderTargets.RotationMode.ToDegrees();
			// A rotation of 0 degrees returns the snapshot unchanged. A rotation of 90 wraps the
			// image in a TransformedBitmap with a 90 degree RotateTransform, keeping the same
			// video message.
			if (Math.Abs(rotation) > double.Epsilon)
			{
				var result = new TransformedBitmap(snapshot.Image, new RotateTransform(rotation));
				return new Snapshot<BitmapSource>(snapshot.VideoMessage, result);
			}

			return snapshot;
		}

		async Task<IVideoMessage> IRawFrameSource.GetNextFrameAsync(CancellationToken cancellationToken)
		{
			// Polls until a video message arrives. An empty take waits 1 ms, audio is forwarded to
			// the audio provider, and any other message type is skipped.
			while (true)
			{
				cancellationToken.ThrowIfCancellationRequested();

				var rawInput = await Subscription.TryTakeFrameAsync(Channel.ChannelID, cancellationToken);
				if (rawInput == null)
				{
					await Task.Delay(1, cancellationToken).ConfigureAwait(false);
					continue;
				}

				if (rawInput is IAudioMessage audioMessage)
				{
					_audioProvider?.OnNewAudioPacket(audioMessage);
				}
				else if (rawInput is IVideoMessage frame)
				{
					return frame;
				}
			}
		}

		public bool IsFrameActual([NotNull] IChannelMessage frame)
		{
			// The cast requires the message to be a ChannelMessage; any other implementation
			// throws InvalidCastException.
			return Subscription.IsFrameValid((ChannelMessage)frame);
		}

		private void RenderTargetsOnRenderParamsChanged(object? sender, EventArgs e)
		{
			// An empty desired size leaves nothing to draw into, so no redraw is queued.
			if (RenderTargets.DesiredFrameSize.IsEmpty)
			{
				return;
			}

			// The redraw runs in the background so the event handler returns at once, and any
			// exception from it is dropped inside the task.
			_ = Task.Run(async () =>
			{
				try
				{
					await VideoPipeline.ReDrawLastFrameAsync(RenderTargets).ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
					// task is canceled do nothing
				}
				catch (Exception)
				{
				}
			});
		}

		private void SubscriptionOnDisconnected(object? sender, EventArgs e)
		{
			IsDisconnected = true;
		}

		private void CheckDisposed()
		{
		}

		public async Task DisposeAsync()
		{
			if (_isDisposed)
			{
				return;
			}

			// Handlers are removed before the pipeline stops, so no subscription or render event
			// reaches the object while it shuts down.
			Subscription.EndOfRecording -= SubscriptionOnEndOfRecording;
			((System.ComponentModel.INotifyPropertyChanged)Subscription).PropertyChanged -=
				SubscriptionOnPropertyChanged;
			Subscription.Disconnected -= SubscriptionOnDisconnected;

			RenderTargets.RenderParamsChanged -= RenderTargetsOnRenderParamsChanged;

			try
			{
				await VideoPipeline.StopAsync().ConfigureAwait(false);
			}
			catch (Exception)
			{
				//do nothing
			}
			finally
			{
				// Runs even when StopAsync throws, so the object is still marked disposed and its
				// records source and render targets are released.
				_isDisposed = true;
				RecordsSource.Dispose();
				RenderTargets.Clear();
			}
		}

		public async Task FlushStorageAsync(CancellationToken cancellationToken)
		{
			try
			{
				// A failed flush is recorded in ArchiveOperationErrors instead of being thrown,
				// and a successful flush clears the earlier flush error.
				await Subscription.FlushStorageAsync(cancellationToken)
					.ConfigureAwait(false);
				ArchiveOperationErrors.ClearFlushStorageError();
			}
			catch (Exception ex)
			{
				ArchiveOperationErrors.AddFlushStorageError(ex);
			}
		}

		#region - On subscription model has changed

		private void SubscriptionOnPropertyChanged(object? sender,
			System.ComponentModel.PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(Subscription.IsStopped))
			{
				// The local flag changes only when it differs from the subscription's value.
				if (!IsStopped && Subscription.IsStopped)
				{
					IsStopped = true;
				}
				else if (IsStopped && !Subscription.IsStopped)
				{
					IsStopped = false;
				}
			}
		}

		private void SubscriptionOnEndOfRecording(object? sender, EventArgs args)
		{
			EndOfRecording?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
