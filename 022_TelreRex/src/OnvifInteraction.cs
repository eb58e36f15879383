using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Onvif;
using TelreRex.Messaging;

namespace TelreRex
{
	/// <summary>
	/// Requests to a camera through the video server's ONVIF tunnel: each request goes out as an
	/// OnvifCommand for the channel's camera, and the server's OnvifMessage with the same seqno
	/// carries the camera's whole answer back. The answer comes as text (an HTTP reply, or a
	/// WS-Discovery message). Without an answer within the timeout the request fails with
	/// OnvifCameraTimeoutException.
	/// </summary>
	internal class OnvifInteraction : IDisposable
	{
		private const int PacketVersion = 2;
		private static int _lastId;

		private readonly TelreRexChannel _camera;
		private readonly short _timeout;
		private readonly ConcurrentDictionary<int, TaskCompletionSource<OnvifCommandsPacket>> _pending =
			new ConcurrentDictionary<int, TaskCompletionSource<OnvifCommandsPacket>>();

		/// <summary>
		/// The server's id of the camera connection that this interaction holds open; 0 while it
		/// holds none.
		/// </summary>
		protected int HeldSocket { get; set; }

		public OnvifInteraction(TelreRexChannel camera, int timeout)
		{
			_camera = camera ?? throw new ArgumentNullException(nameof(camera));
			_timeout = (short)timeout;
			_camera.OnvifReply += Camera_OnvifReply;
		}

		/// <summary>
		/// Packet ids shared by every interaction of the process, so that replies of different
		/// requests never match; they wrap within the positive short range.
		/// </summary>
		public static short GetNextID()
		{
			return (short)(Interlocked.Increment(ref _lastId) % short.MaxValue + 1);
		}

		public async Task<string> SendAsync(Uri uri, int camNo, byte[] data, CancellationToken cancellationToken)
		{
			short id = GetNextID();
			var completion = new TaskCompletionSource<OnvifCommandsPacket>(TaskCreationOptions.RunContinuationsAsynchronously);
			_pending[id] = completion;
			try
			{
				_camera.Server.SendRequest(new OnvifCommand(uri, id, camNo, data, HeldSocket, PacketVersion, _timeout));

				// The server waits for the camera up to the timeout; one more second is left for
				// its answer to arrive. A zero timeout waits only for the caller's token.
				var limit = _timeout > 0 ? TimeSpan.FromSeconds(_timeout + 1) : Timeout.InfiniteTimeSpan;
				using (var timeout = new CancellationTokenSource(limit))
				using (var linked = CancellationTokenSource.CreateLinkedTokenSource(timeout.Token, cancellationToken))
				using (linked.Token.Register(() => completion.TrySetCanceled(linked.Token)))
				{
					OnvifCommandsPacket packet;
					try
					{
						packet = await completion.Task.ConfigureAwait(false);
					}
					catch (OperationCanceledException) when (timeout.IsCancellationRequested && !cancellationToken.IsCancellationRequested)
					{
						throw new OnvifCameraTimeoutException();
					}

					OnReply(packet);
					return Encoding.UTF8.GetString(packet.data, 0, packet.datasize);
				}
			}
			finally
			{
				_pending.TryRemove(id, out _);
			}
		}

		protected virtual void OnReply(OnvifCommandsPacket packet)
		{
		}

		protected TelreRexChannel Camera => _camera;

		private void Camera_OnvifReply(object sender, OnvifMessage message)
		{
			if (_pending.TryGetValue(message.Packet.seqno, out var completion))
			{
				completion.TrySetResult(message.Packet);
			}
		}

		public virtual void Dispose()
		{
			_camera.OnvifReply -= Camera_OnvifReply;
			foreach (var completion in _pending.Values)
			{
				completion.TrySetCanceled();
			}
		}
	}
}
