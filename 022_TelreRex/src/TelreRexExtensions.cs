/*
 * Extension methods that give channels and archives their live and archive subscriptions, choose a
 * PTZ session implementation from a channel's camera type and server version, and switch camera
 * output pins either with a server command or by calling the camera over ONVIF. Disk enable and
 * disable are fire-and-forget server requests carrying a 0 or 1 exchange command.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Onvif.Services;
using TelreRex.Archive;
using TelreRex.IPCamsDesc;
using TelreRex.Messaging;
using TelreRex.ptz;
using TelreRex.Utils;
using TelreRex.Onvif;
using IPTZSession = TelreRex.ptz.IPTZSession;

namespace TelreRex;

[PublicAPI]
public static class TelreRexExtensions
{
	public static RealtimeVideoSubscription Subscribe(this TelreRexChannel channel)
	{
		return new RealtimeVideoSubscription(channel);
	}

	public static RealtimeAudioSubscription SubscribeAudio(this TelreRexChannel channel)
	{
		return new RealtimeAudioSubscription(channel);
	}

	public static Realtime.RealtimeVideoAnalyticsSubscription	SubscribeVideoAnalytics(this TelreRexChannel channel, DetectorSubscriptionMode mode)
	{
		return new Realtime.RealtimeVideoAnalyticsSubscription(channel, mode);
	}

	public static TelreRexArchiveSubscription Subscribe(this TelreRexArchive archive, bool isExport)
	{
		return new TelreRexArchiveSubscription(archive, isExport);
	}

	public static TelreRexArchiveSubscription Subscribe(this TelreRexArchive archive, TelreRexArchiveSettings settings, bool isExport)
	{
		return new TelreRexArchiveSubscription(archive, settings, isExport);
	}

	public static PlaybackSettings CreatePlaybackSettings(this TelreRexArchiveSubscription subscription)
	{
		return new PlaybackSettings(subscription);
	}

	/// <summary>
	/// Treats value 1 as a placeholder and tests the channel's media type instead, so ipptz 1 with
	/// an ONVIF pull-point media type counts as ONVIF.
	/// </summary>
	internal static bool IsIPPtzKindOfOnvif(this int ipptz, int mediaType)
	{
		// PTZServiceType::LocalPush
		if (ipptz == 1)
		{
			// For legacy servers.
			ipptz = mediaType;
		}

		return ipptz == 50 || IPCamMediaTypeHelper.IsOnvifPullPoint((IPCamMediaType)ipptz);
	}

	/// <summary>
	/// Checks run in priority order: ONVIF-kind cameras first, then any non-zero IP PTZ setting,
	/// then a serial address and protocol pair with PTZ2 preferred over PTZ1. A channel matching
	/// none of these, or a server supporting none of them, gets NotSupportedException, and lacking
	/// control permission throws before any check.
	/// </summary>
	public static IPTZSession AcquirePTZSession(this TelreRexChannel channel, Action<string> trace, PTZBehaviorSettings preferences = null)
	{
		if (channel.CanControlCamera == false)
			throw new ControlPermissionException();

		// Relay request for onvif camera through IPPTZ if super camera
		if (IsIPPtzKindOfOnvif(channel.Ptz.IPPtz, channel.MediaType)
		  && TelreRexServerFeatures.Onvif(channel.Server.Version))
		{
			// Servers that can relay ONVIF PTZ through IPPTZ get a continuous session without
			// model behavior; other servers get a direct ONVIF session.
			if (TelreRexServerFeatures.CanOnvifPtzThroughtIPPTZ(channel.Server.Version))
			{
				return new IpIptzSession(channel, ptzBehavior: null, isContinues: true, trace: trace);
			}

			return new DominationOnvifPtzSession(channel, trace);
		}

		if (channel.Ptz.IPPtz != 0 &&
		    TelreRexServerFeatures.PTZForIPCameras(channel.Server.Version))
		{
			// A missing model description leaves behavior null and makes the session
			// non-continuous.
			IPCamDescription camDescriptions = IPCamDescriptionList.Instance[(IPCamModelType)IPCamDescriptionList.Instance.Translate(index: channel.CamModel)];
			var continuesPTZ = camDescriptions?.PTZBehavior?.ContinuesPTZ == true;

			return new IpIptzSession(channel, ptzBehavior: camDescriptions?.PTZBehavior, isContinues: continuesPTZ, trace: trace);
		}

		if (channel.Ptz.Address != 0 &&
		    channel.Ptz.Protocol != 0)
		{
			if (TelreRexServerFeatures.PTZ2(channel.Server.Version))
				return new Ptz2Session(channel, preferences, trace);

			if (TelreRexServerFeatures.PTZ(channel.Server.Version))
				return new Ptz1Session(channel, preferences, trace);
		}

		throw new NotSupportedException();
	}

	/// <summary>
	/// A permission failure throws synchronously rather than returning a faulted task. ONVIF
	/// cameras are switched directly only when the server cannot relay; otherwise the pin command
	/// is sent and an already completed task is returned without waiting for any reply.
	/// </summary>
	public static Task SwitchOutPinAsync(this TelreRexChannel channel, int pinIndex, bool state, Action<string> trace, CancellationToken cancellationToken)
	{
		if (channel.CanControlCamera == false)
			throw new ControlPermissionException();

		if (IPCamMediaTypeHelper.IsOnvif((IPCamMediaType)channel.MediaType) &&
		    TelreRexServerFeatures.CanOnvifPtzThroughtIPPTZ(channel.Server.Version) == false)
		{
			return SwitchOnvifOutPinAsync(channel, pinIndex, state, trace, cancellationToken);
		}

		var message = new IPCameraPinCommand(channel.ChannelID, pinIndex, state);
		channel.Server.SendRequest(message);

		return TaskExt.CompletedTask;
	}

	private static async Task SwitchOnvifOutPinAsync(this TelreRexChannel channel, int pinIndex, bool state, Action<string> trace, CancellationToken cancellationToken)
	{
		string onvifToken;

		// Only the token is taken under the lock, so the network call runs unlocked. With two
		// pins, index 2 or -1 throws ArgumentException, which surfaces through the returned task.
		lock (channel.Gpio.OutPinsSyncRoot)
		{
			if (pinIndex < 0 || pinIndex >= channel.Gpio.OutPins.Count)
				throw new ArgumentException($"{nameof(pinIndex)} is out of cameras pins range", nameof(pinIndex));

			onvifToken = channel.Gpio.OutPins[pinIndex].OnvifToken;
		}

		// The dispatcher is disposed once the relay request completes or fails.
		using (OnvifCameraDispatcher onvifDispatcher = new OnvifCameraDispatcher(channel, trace))
		{
			await onvifDispatcher.CreateSession<DeviceIOPort>("/onvif/device_service", cancellationToken)
			.SetRelayOutputStateAsync(new SetRelayOutputStateRequest1(onvifToken, state ? RelayLogicalState.active : RelayLogicalState.inactive));
		}
	}

	public static bool IsRTSP_H264(this TelreRexChannel channel, ICameraModelDescriptions modelDescriptions)
	{
		return IPCamMediaTypeHelper.IsRTSP_H264((IPCamMediaType)channel.MediaType, (IPCamModelType)channel.CamModel, modelDescriptions);
	}

	public static bool IsMJpeg(this TelreRexChannel channel)
	{
		return channel.MediaType == 1;
	}

	[PublicAPI]
	public static void DisableDisk(this TelreRexServer server, int diskIndex)
	{
		server.SendRequest(new HddHotExchangeCommand(diskIndex, exchangeCommand: 0));
	}

	[PublicAPI]
	public static void EnableDisk(this TelreRexServer server, int diskIndex)
	{
		server.SendRequest(new HddHotExchangeCommand(diskIndex, exchangeCommand: 1));
	}
}
