/*
 * Controls an IP camera's PTZ by formatting space-separated text commands that start with the
 * channel ID and sending them through the channel's server. Movement and stop reach the camera
 * through SendCommand, driven by the base class's timers and speed ramp. Preset, auto-pan and
 * reload requests are sent directly and return a completed task without waiting for a reply. Only
 * GetPrepositionsNames waits: it ties one request to the channel's PresetsReceived event, the
 * server's Disconnected event, a timeout and the session's lifetime token.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.IPCamsDesc;
using TelreRex.Messaging;
using TelreRex.Utils;

#endregion

namespace TelreRex.ptz {
	/// <summary>
	/// Immutable ID and name pair, delivered as a list by the channel's PresetsReceived event.
	/// </summary>
	public class PositionPreset {
		public int Id { get; }

		public string Name { get; }

		public PositionPreset(int id, string name) {
			Id = id;
			Name = name;
		}
	}

	internal class IpIptzSession : PtzSessionBase, IPTZSession {
		/// <summary>
		/// Cancelled on Dispose, so a pending GetPrepositionsNames ends as cancelled instead of
		/// waiting for its timeout.
		/// </summary>
		private readonly CancellationTokenSource _lifeTime;

		public IpIptzSession([NotNull] TelreRexChannel channel, [CanBeNull] PTZBehaviorSettings ptzBehavior,
			bool isContinues, Action<string> trace) : base(channel, ptzBehavior, isContinues, trace) {
			_lifeTime = new CancellationTokenSource();
			IsZoomSupported = true;
			IsHorizontalPanSupported = true;
			IsVerticalPanSupported = true;
			// ONVIF-kind channels report no focus support, and report auto-pan only when the
			// server version supports ONVIF PTZ tours.
			IsFocusSupported = !channel.Ptz.IPPtz.IsIPPtzKindOfOnvif(channel.MediaType);
			IsAutoPanSupported =
				!channel.Ptz.IPPtz.IsIPPtzKindOfOnvif(channel.MediaType) ||
				channel.Server.Version.IsOnvifPTZTourSupported();
		}

		public override void Dispose() {
			// Cancellation comes first, so an awaiting preset request completes before the base
			// clears its timers; the source is disposed only after that.
			_lifeTime.Cancel();
			base.Dispose();
			_lifeTime.Dispose();
		}

		/// <summary>
		/// The format is channel, direction, speed and interval 10, e.g. channel 3 at speed 40
		/// gives "3 &lt;direction&gt; 40 10". In continuous mode a string equal to the last one
		/// sent is skipped, so timer ticks at an unchanged speed send nothing.
		/// </summary>
		protected override void SendCommand(int direction, int speed) {
			var cmdStr = $"{Channel.ChannelID} {direction} {speed} {PTZCaptureIntervalDefault}";
			if (IsContinues && PrevCommand == cmdStr) return;

			Channel.Server.SendRequest(new IPPTZCommand(cmdStr));
			PrevCommand = cmdStr;
			Trace?.Invoke(cmdStr);
		}

		/// <summary>
		/// Fire-and-forget: the completed task only means the request was handed to the server.
		/// </summary>
		public Task GoToPosition(int position) {
			var request = new IPPTZCommand($"{Channel.ChannelID} 15 {position}");
			Channel.Server.SendRequest(request);
			Trace?.Invoke(request.CommandText);
			return TaskExt.CompletedTask;
		}

		public Task SaveCurrentPosition(int position) {
			var request = new IPPTZCommand($"{Channel.ChannelID} 16 {position}");
			Channel.Server.SendRequest(request);
			Trace?.Invoke(request.CommandText);
			return TaskExt.CompletedTask;
		}

		public override bool IsRemoveCurrentPositionSupported =>
			Channel.Server.Version.IsIpPtzRemoveCurrentPositionSupported();

		public Task RemoveCurrentPosition(int position) {
			// Checked again here, so a caller that skips IsRemoveCurrentPositionSupported gets
			// NotSupportedException before anything is sent.
			if (!Channel.Server.Version.IsIpPtzRemoveCurrentPositionSupported())
				throw new NotSupportedException();

			var request = new IPPTZCommand($"{Channel.ChannelID} 23 {position}");
			Channel.Server.SendRequest(request);
			Trace?.Invoke(request.CommandText);
			return TaskExt.CompletedTask;
		}

		public bool IsZoomSupported { get; }

		public bool IsHorizontalPanSupported { get; }

		public bool IsVerticalPanSupported { get; }

		public bool IsFocusSupported { get; }

		public bool IsAutoPanSupported { get; }

		public Task AutoPan(bool on) {
			var request = new IPPTZCommand($"{Channel.ChannelID} 0 {(on ? 1 : 0)}");
			Channel.Server.SendRequest(request);
			Trace?.Invoke(request.CommandText);
			return TaskExt.CompletedTask;
		}

		public override bool IsPrepositionNamesSupported =>
			Channel.CanControlCamera && Channel.Server.Version.IsIpPtzPresetsSupported();

		/// <summary>
		/// Permission and version are checked before anything subscribes. The first outcome wins
		/// through the TrySet calls: the preset list, ServerDisconnectedException, cancellation on
		/// Dispose, or TimeoutException after 4 seconds.
		/// </summary>
		public override async Task<IReadOnlyList<PositionPreset>> GetPrepositionsNames() {
			var server = Channel.Server;

			if (!Channel.CanControlCamera)
				throw new ControlPermissionException();

			if (!Channel.Server.Version.IsIpPtzPresetsSupported())
				throw new NotSupportedException();

			var tcs = new TaskCompletionSource<IReadOnlyList<PositionPreset>>();
			EventHandler<DisconnectedEventArgs> disconnectedHandler =
				(sender, e) => tcs.TrySetException(new ServerDisconnectedException());
			server.Disconnected += disconnectedHandler;

			EventHandler<IReadOnlyList<PositionPreset>> presetsReceiver =
				(sender, presets) => tcs.TrySetResult(presets);
			Channel.PresetsReceived += presetsReceiver;

			var cmd = new ONVIFPTZPRESETSCommand(Channel.ChannelID);
			server.SendRequest(cmd);
			Trace?.Invoke(cmd.CommandText);

			// Once the task finishes, the using blocks release the lifetime registration and the
			// timeout timer and unsubscribe both handlers, whichever way the task ended.
			using (_lifeTime.Token.Register(() => tcs.TrySetCanceled()))
			using (new Timer(state => tcs.TrySetException(new TimeoutException()), null, TimeSpan.FromSeconds(4.0),
				Timeout.InfiniteTimeSpan))
			using (new DisposableToken<TelreRexServer>(server, s => s.Disconnected -= disconnectedHandler))
			using (new DisposableToken<TelreRexChannel>(Channel, cam => cam.PresetsReceived -= presetsReceiver))
				return await tcs.Task
					.ConfigureAwait(continueOnCapturedContext: false);
		}

		public Task StartReloadPrepositionsFromCamera() {
			var request = new IPPTZCommand($"{Channel.ChannelID} 18 0 0 0");
			Channel.Server.SendRequest(request);
			Trace?.Invoke(request.CommandText);
			return TaskExt.CompletedTask;
		}

		private const int PTZCaptureIntervalDefault = 10;
	}
}
