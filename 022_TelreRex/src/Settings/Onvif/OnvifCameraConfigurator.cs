/*
 * Reads and changes an ONVIF camera's settings (primary stream data, PTZ presets and tours, video
 * encoders, imaging, digital inputs, relays and the IPv4 network) by opening typed SOAP sessions
 * through an OnvifCameraDispatcher. Most public methods first look up the device's service list
 * and capabilities, which are fetched together once and then cached in _services and _capabilities
 * for the life of the object. Service endpoint addresses from the capabilities are reduced to
 * paths by GetAbsoluteUri before a session is created, while the Device and DeviceIO sessions
 * always use the fixed device service path. PTZ methods share CreateOnvifPtzSession, which checks
 * support, opens the PTZ and Media sessions and picks the first media profile token for each call.
 */
#region Using directives

using JetBrains.Annotations;
using TelreRex.Onvif;
using TelreRex.ptz;
using Onvif.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Device = Onvif.Services.Device;

#endregion

namespace TelreRex.Settings.Onvif
{
	// Inside the namespace, so that PTZ names the ONVIF service and not the namespace TelreRex.PTZ.
	using PTZ = global::Onvif.Services.PTZ;

	/// <summary>
	/// Holds one dispatcher and the cached service and capability lists; disposing it disposes the
	/// dispatcher.
	/// </summary>
	public class OnvifCameraConfigurator : IDisposable
	{
		#region Constructor/destructor

		/// <summary>
		/// Takes the server version from the channel so that encoder settings can be built for it;
		/// the dispatcher works out the camera address from the channel itself.
		/// </summary>
		public OnvifCameraConfigurator(
			TelreRexChannel channel,
			Action<string> trace)
		{
			_serverVersion = channel.Server.Version;
			_onvifCameraDispatcher = new OnvifCameraDispatcher(channel, trace);
		}

		/// <summary>
		/// Connects to an explicit camera URI with the given account; _serverVersion stays at its
		/// default value with this constructor.
		/// </summary>
		public OnvifCameraConfigurator(
			TelreRexChannel channel,
			Uri uri,
			NetworkCredential account,
			Action<string> trace)
		{
			_onvifCameraDispatcher = new OnvifCameraDispatcher(channel, uri, account, trace);
		}

		#endregion

		#region Methods

		[PublicAPI]
		public async Task<string> SystemRebootAsync(CancellationToken cancellationToken)
		{
			// The reboot goes to the device service path and needs no capability lookup; the text
			// message returned by the camera is passed back.
			var response = await _onvifCameraDispatcher
				.CreateSession<Device>(DeviceXAddress, cancellationToken)
				.SystemRebootAsync(new SystemRebootRequest())
				.ConfigureAwait(false);
			return response.Message;
		}

		/// <summary>
		/// Gathers the event, imaging and port settings, then the first media profile and video
		/// source tokens and the RTSP paths of the profiles; throws NotSupportedException when the
		/// camera reports no Media capability.
		/// </summary>
		[PublicAPI]
		public async Task<OnvifPrimaryConfigOnCamera> GetPrimarySettingsAsync(CancellationToken cancellationToken)
		{
			var primaryConfigOnCamera = new OnvifPrimaryConfigOnCamera();
			var capabilities = await GetCapabilitiesAsync(cancellationToken).ConfigureAwait(false);
			CheckCapabilities(capabilities.Media, caps => caps.Media);

			// A camera without an Events capability gets no pull-point support and an empty events
			// path; otherwise only the path and query of the events address are kept, without the
			// leading slash.
			primaryConfigOnCamera.Events_PullPointSupport = capabilities.Events?.WSPullPointSupport ?? false;
			primaryConfigOnCamera.Events_XAddr = capabilities.Events != null
				? new Uri(capabilities.Events.XAddr).PathAndQuery.TrimStart('/')
				: string.Empty;
			primaryConfigOnCamera.OnvifImagingxAddr = capabilities.Imaging?.XAddr ?? string.Empty;
			
			// Only enabled protocols count, so a disabled RTSP entry falls back to the default
			// port just as a missing one does.
			NetworkProtocol[] enabledProtocols = (await GetNetworkProtocols(cancellationToken)
				    .ConfigureAwait(false))?.Where(item => item.Enabled)
				.ToArray();
			// Takes the first port of the enabled RTSP protocol, defaulting to 554 when there is
			// no such protocol or it lists no port; HTTP below defaults to 80 the same way.
			primaryConfigOnCamera.PortRTSP = enabledProtocols?
				.FirstOrDefault(item => item.Name == NetworkProtocolType.RTSP)?.Port?.FirstOrDefault() ?? 554;
			primaryConfigOnCamera.PortHTTP = enabledProtocols?
				.FirstOrDefault(item => item.Name == NetworkProtocolType.HTTP)?.Port?.FirstOrDefault() ?? 80;

			Media mediaProxy = _onvifCameraDispatcher.CreateSession<Media>(GetAbsoluteUri(capabilities.Media.XAddr),
				cancellationToken);
			GetProfilesResponse profilesResponse = await mediaProxy.GetProfilesAsync(new GetProfilesRequest())
				.ConfigureAwait(false);
			// The first profile is the one used; with no profiles the token is empty.
			primaryConfigOnCamera.OnvifProfileToken = profilesResponse.Profiles?.FirstOrDefault()?.token ?? string.Empty;
			
			primaryConfigOnCamera.PossibleUrls = await TryGetStreamsUrisAsync(mediaProxy, profilesResponse.Profiles)
				.ConfigureAwait(false);
			GetVideoSourcesResponse videoSourcesResponse = await mediaProxy
				.GetVideoSourcesAsync(new GetVideoSourcesRequest())
				.ConfigureAwait(false);
			primaryConfigOnCamera.OnvifVideoSourceToken = videoSourcesResponse.VideoSources?.FirstOrDefault()?.token ?? string.Empty;

			return primaryConfigOnCamera;
		}

		/// <summary>
		/// Checks both that the PTZ service is listed and that a PTZ capability exists, then fills
		/// PTZ fields from the first PTZ node only; when the camera returns no node, those fields
		/// keep their defaults and only the profile token is set.
		/// </summary>
		[PublicAPI]
		public async Task<OnvifPtzConfigOnCamera> GetPtzSettingsAsync(CancellationToken cancellationToken)
		{
			if (!await IsServiceSupportedAsync(PTZWsdl, cancellationToken).ConfigureAwait(false))
			{
				throw new NotSupportedException($"{PTZWsdl} not supported");
			}

			var result = new OnvifPtzConfigOnCamera();
			Capabilities capabilities = await GetCapabilitiesAsync(cancellationToken).ConfigureAwait(false);
			CheckCapabilities(capabilities.PTZ, caps => caps.PTZ);
			var ptz = _onvifCameraDispatcher.CreateSession<PTZ>(GetAbsoluteUri(capabilities.PTZ?.XAddr),
				cancellationToken);
			PTZNode ptzNode = (await ptz.GetNodesAsync(new GetNodesRequest()).ConfigureAwait(false)).PTZNode
				.FirstOrDefault();
			if (ptzNode != null)
			{
				result.OnvifPtzxAddr = capabilities.PTZ?.XAddr ?? string.Empty;
				// A camera counts as PTZ only when it has a PTZ address and its node describes a
				// continuous pan-tilt or zoom velocity range, as tested by CheckPtzNode.
				result.IsPTZ = !string.IsNullOrEmpty(result.OnvifPtzxAddr) && CheckPtzNode(ptzNode);
				// Velocity spaces are stored as JSON text, or null when the node does not list
				// them.
				result.OnvifContPanTiltVelSpace =
					ptzNode.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace != null
						? DominationOnvifPtzSession.JsonHelper.SerializeToJSON(
							ptzNode.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace)
						: null;
				result.OnvifContZoomVelSpace =
					ptzNode.SupportedPTZSpaces.ContinuousZoomVelocitySpace != null
						? DominationOnvifPtzSession.JsonHelper.SerializeToJSON(
							ptzNode.SupportedPTZSpaces.ContinuousZoomVelocitySpace)
						: null;
				result.IsHomePositionSupported = ptzNode.HomeSupported;
				// The fixed-home flag is optional in the reply, so it is read only when its
				// Specified flag is set.
				result.IsHomePositionFixed = ptzNode.FixedHomePositionSpecified && ptzNode.FixedHomePosition;
				result.MaximumNumberOfPresets = ptzNode.MaximumNumberOfPresets;
			}

			// The Media capability is not checked in this method, so the profile token comes from
			// the Media address as reported.
			Media mediaProxy = _onvifCameraDispatcher.CreateSession<Media>(GetAbsoluteUri(capabilities.Media.XAddr),
				cancellationToken);
			GetProfilesResponse profilesResponse = await mediaProxy.GetProfilesAsync(new GetProfilesRequest())
				.ConfigureAwait(false);
			result.OnvifProfileToken = profilesResponse.Profiles?.FirstOrDefault()?.token ?? string.Empty;

			return result;
		}

		/// <summary>
		/// Reads the presets of the first media profile; a reply without presets yields an empty
		/// list rather than null.
		/// </summary>
		[PublicAPI]
		public async Task<IReadOnlyList<PTZPreset>> GetPresetsAsync(CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			PresetsResponse response = await ptz.GetPresetsAsync(new GetPresetsRequest1(profileToken))
				.ConfigureAwait(false);
			return response.Preset ?? new PTZPreset[0];
		}

		/// <summary>
		/// Stores the current position under the first profile; in ONVIF a null token asks the
		/// device to create a new preset, an existing token overwrites it, and the token the device
		/// used is returned.
		/// </summary>
		[PublicAPI]
		public async Task<string> SaveCurrentDevicePositionAsPresetAsync([NotNull] string name, [CanBeNull] string token,
			CancellationToken cancellationToken)
		{
			if (name == null)
			{
				throw new ArgumentNullException(nameof(name));
			}

			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			SetPresetResponse response = await ptz.SetPresetAsync(new SetPresetRequest(profileToken, name, token))
				.ConfigureAwait(false);
			return response.PresetToken;
		}

		/// <summary>
		/// Deletes the preset by its token on the first profile; the rest of the preset object is
		/// not used.
		/// </summary>
		[PublicAPI]
		public async Task RemovePresetsAsync(PTZPreset preset, CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			await ptz.RemovePresetAsync(new RemovePresetRequest(profileToken, preset.token)).ConfigureAwait(false);
		}

		/// <summary>
		/// Moves to the preset with no speed given, so the device's default speed applies.
		/// </summary>
		[PublicAPI]
		public async Task GoToPresetsAsync(PTZPreset preset, CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			await ptz.GotoPresetAsync(new GotoPresetRequest(profileToken, preset.token, null)).ConfigureAwait(false);
		}

		/// <summary>
		/// Returns an empty list when the device reports no tours; otherwise each tour is paired
		/// with its own options, which costs one extra request per tour made one after another.
		/// </summary>
		[PublicAPI]
		public async Task<IReadOnlyList<PresetTourSettings>> GetPresetToursAsync(CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			GetPresetToursResponse toursResponse =
				await ptz.GetPresetToursAsync(new GetPresetToursRequest(profileToken)).ConfigureAwait(false);
			if (toursResponse.PresetTour == null)
			{
				return new PresetTourSettings[0];
			}

			var result = new List<PresetTourSettings>(toursResponse.PresetTour.Length);
			foreach (PresetTour tour in toursResponse.PresetTour)
			{
				GetPresetTourOptionsResponse optionsResponse = await ptz
					.GetPresetTourOptionsAsync(new GetPresetTourOptionsRequest(profileToken, tour.token))
					.ConfigureAwait(false);
				result.Add(
					new PresetTourSettings(tour.token, tour, optionsResponse.Options));
			}

			return result;
		}

		/// <summary>
		/// Creates an empty tour on the device, then reads the new tour and its options back so the
		/// result holds the device's own values.
		/// </summary>
		[PublicAPI]
		public async Task<PresetTourSettings> CreateNewPresetTourSettingsAsync(CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			CreatePresetTourResponse createTourResponse = await ptz
				.CreatePresetTourAsync(new CreatePresetTourRequest(profileToken))
				.ConfigureAwait(false);
			GetPresetTourResponse tourResponse = await ptz
				.GetPresetTourAsync(new GetPresetTourRequest(profileToken, createTourResponse.PresetTourToken))
				.ConfigureAwait(false);
			GetPresetTourOptionsResponse optionsResponse = await ptz.GetPresetTourOptionsAsync(
				new GetPresetTourOptionsRequest(profileToken, createTourResponse.PresetTourToken)).ConfigureAwait(false);
			return new PresetTourSettings(tourResponse.PresetTour.token, tourResponse.PresetTour,
				optionsResponse.Options);
		}

		/// <summary>
		/// Sends the caller's tour, then re-reads it so the result reflects what the device stored;
		/// the options are taken from the caller unchanged and are not fetched again.
		/// </summary>
		[PublicAPI]
		public async Task<PresetTourSettings> ModifyPresetTourSettingsAsync(PresetTourSettings settings, CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			await ptz.ModifyPresetTourAsync(new ModifyPresetTourRequest(profileToken, settings.Tour))
				.ConfigureAwait(false);
			GetPresetTourResponse tourResponse = await ptz
				.GetPresetTourAsync(new GetPresetTourRequest(profileToken, settings.Token))
				.ConfigureAwait(false);
			return new PresetTourSettings(settings.Token, tourResponse.PresetTour, settings.Options);
		}

		/// <summary>
		/// Deletes the tour by its token on the first profile.
		/// </summary>
		[PublicAPI]
		public async Task RemovePresetTourSettingsAsync(PresetTourSettings settings, CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			await ptz.RemovePresetTourAsync(new RemovePresetTourRequest(profileToken, settings.Token))
				.ConfigureAwait(false);
		}

		/// <summary>
		/// Start and Stop differ only in the operation value sent for the tour token.
		/// </summary>
		[PublicAPI]
		public async Task StartPresetTourAsync(PresetTourSettings settings, CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			await ptz
				.OperatePresetTourAsync(new OperatePresetTourRequest(profileToken, settings.Token,
					PTZPresetTourOperation.Start)).ConfigureAwait(false);
		}

		[PublicAPI]
		public async Task StopPresetTourAsync(PresetTourSettings settings, CancellationToken cancellationToken)
		{
			OnvifPtzSessionContext session = await CreateOnvifPtzSession(cancellationToken);
			PTZ ptz = session.Ptz;
			string profileToken = session.ProfileToken;
			await ptz
				.OperatePresetTourAsync(new OperatePresetTourRequest(profileToken, settings.Token,
					PTZPresetTourOperation.Stop)).ConfigureAwait(false);
		}

		/// <summary>
		/// Requires the Media capability and returns every encoder configuration with its options.
		/// </summary>
		[PublicAPI]
		public async Task<VideoEncoderSettings[]> GetVideoEncoderConfigurations(CancellationToken cancellationToken)
		{
			Capabilities capabilities = await GetCapabilitiesAsync(cancellationToken).ConfigureAwait(false);
			CheckCapabilities(capabilities.Media, caps => caps.Media);
			Media mediaProxy = _onvifCameraDispatcher.CreateSession<Media>(GetAbsoluteUri(capabilities.Media.XAddr),
				cancellationToken);
			return await GetVideoEncoderConfigurationsInternal(mediaProxy, _serverVersion);
		}

		/// <summary>
		/// Writes one encoder configuration, with the ONVIF ForcePersistence flag set, and then
		/// returns all configurations read back again so the caller sees the device's result rather
		/// than its own input.
		/// </summary>
		[PublicAPI]
		public async Task<VideoEncoderSettings[]> SetVideoEncoderConfiguration(
			VideoEncoderSettings settings,
			CancellationToken cancellationToken)
		{
			Capabilities capabilities = await GetCapabilitiesAsync(cancellationToken).ConfigureAwait(false);
			CheckCapabilities(capabilities.Media, caps => caps.Media);
			Media mediaProxy = _onvifCameraDispatcher.CreateSession<Media>(GetAbsoluteUri(capabilities.Media.XAddr),
				cancellationToken);
			await mediaProxy
				.SetVideoEncoderConfigurationAsync(new SetVideoEncoderConfigurationRequest(
					settings.BuildNativeConfig(), true)).ConfigureAwait(false);
			return await GetVideoEncoderConfigurationsInternal(mediaProxy, _serverVersion);
		}

		/// <summary>
		/// Fetches the options for each configuration in turn; the array position i is passed
		/// along, so the order of the result matches the device's reply.
		/// </summary>
		private static async Task<VideoEncoderSettings[]> GetVideoEncoderConfigurationsInternal(Media mediaProxy,
			DominationVersion serverVersion)
		{
			GetVideoEncoderConfigurationsResponse videoEncodersConfigurationsResponse = await mediaProxy
				.GetVideoEncoderConfigurationsAsync(new GetVideoEncoderConfigurationsRequest())
				.ConfigureAwait(false);
			var settings = new VideoEncoderSettings[videoEncodersConfigurationsResponse.Configurations.Length];
			for (var i = 0; i < videoEncodersConfigurationsResponse.Configurations.Length; i++)
			{
				VideoEncoderConfiguration cfg = videoEncodersConfigurationsResponse.Configurations[i];
				GetVideoEncoderConfigurationOptionsResponse options = await mediaProxy
					.GetVideoEncoderConfigurationOptionsAsync(
						new GetVideoEncoderConfigurationOptionsRequest { ConfigurationToken = cfg.token })
					.ConfigureAwait(false);
				settings[i] = new VideoEncoderSettings(cfg, i, options.Options, serverVersion);
			}

			return settings;
		}

		/// <summary>
		/// Lists the digital inputs from the device service path; the idle-state options are
		/// optional extras, so if that request fails the inputs are still returned without
		/// SupportedOptions.
		/// </summary>
		[PublicAPI]
		public async Task<IReadOnlyList<DigitalInputConfig>> GetDigitalInputsConfigAsync(CancellationToken cancellationToken)
		{
			DeviceIOPort deviceIoProxy =
				_onvifCameraDispatcher.CreateSession<DeviceIOPort>(DeviceXAddress, cancellationToken);
			GetDigitalInputsResponse inputs = await deviceIoProxy.GetDigitalInputsAsync(new GetDigitalInputsRequest())
				.ConfigureAwait(false);
			DigitalInputConfig[] digitalInputs = inputs.DigitalInputs?
				.Select(desc => new DigitalInputConfig(desc.token, Convert(desc.IdleState))).ToArray() ??
				new DigitalInputConfig[0];

			try
			{
				GetDigitalInputConfigurationOptionsResponse options =
					await deviceIoProxy.GetDigitalInputConfigurationOptionsAsync(
							new GetDigitalInputConfigurationOptionsRequest())
						.ConfigureAwait(false);
				DigitalIdleState[] supportedOptions = options.DigitalInputOptions?.IdleState;
				if (supportedOptions != null)
				{
					// The device gives one set of idle-state options for all inputs, so the same
					// options object is shared by every input.
					var commonSupportedOptions = new DigitalInputConfigOptions(supportedOptions.Select(Convert)
						.ToArray());
					foreach (DigitalInputConfig input in digitalInputs)
					{
						input.SupportedOptions = commonSupportedOptions;
					}
				}
			}
			catch (Exception)
			{
			}

			return digitalInputs;
		}

		/// <summary>
		/// Lists the relay outputs with their mode, idle state and delay; a missing or unreadable
		/// delay time becomes 1 second.
		/// </summary>
		[PublicAPI]
		public async Task<IReadOnlyList<RelayConfig>> GetRelaysConfigAsync(CancellationToken cancellationToken)
		{
			DeviceIOPort deviceIoProxy =
				_onvifCameraDispatcher.CreateSession<DeviceIOPort>(DeviceXAddress, cancellationToken);
			GetRelayOutputsResponse1 outputs = await deviceIoProxy.GetRelayOutputsAsync(new GetRelayOutputsRequest1());
			RelayConfig[] relays = outputs.RelayOutputs?.Select(desc => new RelayConfig(desc.token,
					desc.Properties.IdleState == RelayIdleState.open ? IdleState.Open : IdleState.Closed,
					Convert(desc.Properties.Mode), ReadDelayTime(desc.Properties.DelayTime) ?? 1))
				.ToArray() ?? new RelayConfig[0];

			try
			{
				GetRelayOutputOptionsResponse options =
					await deviceIoProxy.GetRelayOutputOptionsAsync(new GetRelayOutputOptionsRequest())
						.ConfigureAwait(false);
				// Options are matched to relays by token, so a relay absent from the options reply
				// keeps no SupportedOptions; a failed options request is ignored the same way.
				foreach (RelayConfig relay in relays)
				{
					RelayOutputOptions relayOptions =
						options.RelayOutputOptions?.FirstOrDefault(item => item.token == relay.Token);
					if (relayOptions != null)
					{
						relay.SupportedOptions = new RelayConfigOptions(
							relayOptions.Mode.Select(Convert).ToArray(), ReadDelayTimes(relayOptions.DelayTimes));
					}
				}
			}
			catch (Exception)
			{
			}

			return relays;
		}

		/// <summary>
		/// An empty list returns before any request is made, even before the DeviceIO support
		/// check; otherwise all inputs are sent in a single request.
		/// </summary>
		[PublicAPI]
		public async Task SetDigitalInputsConfigAsync(IReadOnlyList<DigitalInputConfig> cfg, CancellationToken cancellationToken)
		{
			if (cfg.Count == 0)
			{
				return;
			}

			if (!await IsServiceSupportedAsync(DeviceIoWsdl, cancellationToken).ConfigureAwait(false))
			{
				throw new NotSupportedException($"{DeviceIoWsdl} not supported");
			}

			DeviceIOPort deviceIoProxy =
				_onvifCameraDispatcher.CreateSession<DeviceIOPort>(DeviceXAddress, cancellationToken);
			DigitalInput[] inputs = cfg
				.Select(input => new DigitalInput { token = input.Token, IdleState = ConvertForInput(input.IdleState) })
				.ToArray();
			await deviceIoProxy.SetDigitalInputConfigurationsAsync(new SetDigitalInputConfigurationsRequest(inputs));
		}

		/// <summary>
		/// Uses the DeviceIO service when the camera lists it and falls back to the device service
		/// otherwise; an empty list returns without any request.
		/// </summary>
		[PublicAPI]
		public async Task SetRelaysConfigAsync(IReadOnlyList<RelayConfig> cfg, CancellationToken cancellationToken)
		{
			if (cfg.Count == 0)
			{
				return;
			}

			bool isDeviceIoSupported = await IsServiceSupportedAsync(DeviceIoWsdl, cancellationToken)
				.ConfigureAwait(false);

			Device deviceProxy = null;
			DeviceIOPort deviceIoProxy = null;
            if (isDeviceIoSupported)
			{
				deviceIoProxy = _onvifCameraDispatcher.CreateSession<DeviceIOPort>(DeviceXAddress, cancellationToken);
			}
			else
			{
				deviceProxy = _onvifCameraDispatcher.CreateSession<Device>(DeviceXAddress, cancellationToken);
			}

			// One request per relay, sent in list order, so a failure part way leaves the earlier
			// relays already changed.
			foreach (RelayConfig c in cfg)
			{
				var relay = new RelayOutput
				{
					token = c.Token,
					Properties = new RelayOutputSettings
					{
						Mode = Convert(c.Mode), IdleState = ConvertForRelay(c.IdleState),
						DelayTime = $"PT{c.DelaySeconds}S"
					}
				};
				if (deviceIoProxy != null)
				{
					await deviceIoProxy.SetRelayOutputSettingsAsync(new SetRelayOutputSettingsRequest1(relay))
						.ConfigureAwait(false);
				}
				else
				{
					await deviceProxy
						.SetRelayOutputSettingsAsync(new SetRelayOutputSettingsRequest(relay.token, relay.Properties))
						.ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// Any value other than Bistable maps to Monostable, in this and the reverse conversion.
		/// </summary>
		private static global::Onvif.Services.RelayMode Convert(RelayMode mode)
		{
			return mode == RelayMode.Bistable
				? global::Onvif.Services.RelayMode.Bistable
				: global::Onvif.Services.RelayMode.Monostable;
		}

		private static RelayMode Convert(global::Onvif.Services.RelayMode mode)
		{
			return mode == global::Onvif.Services.RelayMode.Bistable ? RelayMode.Bistable : RelayMode.Monostable;
		}

		/// <summary>
		/// Any state other than Open maps to closed, here and in the relay and reverse conversions.
		/// </summary>
		private static DigitalIdleState ConvertForInput(IdleState state)
		{
			return state == IdleState.Open ? DigitalIdleState.open : DigitalIdleState.closed;
		}

		private static RelayIdleState ConvertForRelay(IdleState state)
		{
			return state == IdleState.Open ? RelayIdleState.open : RelayIdleState.closed;
		}

		private static IdleState Convert(DigitalIdleState idleState)
		{
			return idleState == DigitalIdleState.open ? IdleState.Open : IdleState.Closed;
		}

		/// <summary>
		/// Parses an xs:duration into whole seconds: PT1M30S gives 90 and PT2.5S gives 2 because
		/// the cast drops the fraction; null, empty or unparsable text gives null.
		/// </summary>
		private static int? ReadDelayTime(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return default(int?);
			}

			try
			{
				return (int)XmlConvert.ToTimeSpan(s).TotalSeconds;
			}
			catch (Exception)
			{
			}

			return default(int?);
		}

		/// <summary>
		/// The device lists allowed delays separated by spaces; entries that do not parse are
		/// dropped, so "PT1S PT5S x" gives [1, 5].
		/// </summary>
		private static int[] ReadDelayTimes(string @string)
		{
			return @string.Split(' ').Select(ReadDelayTime)
				.Where(item => item.HasValue)
				.Select(item => item.Value).ToArray();
		}

		/// <summary>
		/// Needs both Media and Imaging capabilities and returns the settings and options of the
		/// first video source only; throws when the camera reports no video source.
		/// </summary>
		[PublicAPI]
		public async Task<ImagingSettings> GetImagingSettingsAsync(CancellationToken cancellationToken)
		{
			Capabilities capabilities = await GetCapabilitiesAsync(cancellationToken).ConfigureAwait(false);
			CheckCapabilities(capabilities.Media, caps => caps.Media);
			CheckCapabilities(capabilities.Imaging, caps => caps.Imaging);
			if (capabilities.Imaging == null)
			{
				throw new NotSupportedException("Imaging not supported.");
			}

			Media mediaProxy = _onvifCameraDispatcher.CreateSession<Media>(GetAbsoluteUri(capabilities.Media.XAddr),
				cancellationToken);
			ImagingPort imagingPort = _onvifCameraDispatcher.CreateSession<ImagingPort>(
				GetAbsoluteUri(capabilities.Imaging.XAddr), cancellationToken);

			GetVideoSourcesResponse videoSourcesResponse = await mediaProxy
				.GetVideoSourcesAsync(new GetVideoSourcesRequest()).ConfigureAwait(false);
			// The loop returns on its first item, so it serves only to take the first source and
			// to reach the exception when there is none.
			foreach (string videoSourceToken in videoSourcesResponse.VideoSources.Select(source => source.token))
			{
				GetImagingSettingsResponse imagingSettingsResponse = await imagingPort
					.GetImagingSettingsAsync(new GetImagingSettingsRequest(videoSourceToken)).ConfigureAwait(false);
				GetOptionsResponse options = await imagingPort
					.GetOptionsAsync(new GetOptionsRequest(videoSourceToken)).ConfigureAwait(false);
				return new ImagingSettings(videoSourceToken, imagingSettingsResponse.ImagingSettings,
					options.ImagingOptions);
			}

			throw new Exception("No video sources found.");
		}

		/// <summary>
		/// Writes the settings for the given source token with persistence forced, then reads them
		/// back; the options are carried over from the caller and not fetched again.
		/// </summary>
		[PublicAPI]
		public async Task<ImagingSettings> SetImagingSettingsAsync(ImagingSettings settings, CancellationToken cancellationToken)
		{
			Capabilities capabilities = await GetCapabilitiesAsync(cancellationToken).ConfigureAwait(false);
			CheckCapabilities(capabilities.Imaging, caps => caps.Imaging);

			ImagingPort imagingPort = _onvifCameraDispatcher.CreateSession<ImagingPort>(
				GetAbsoluteUri(capabilities.Imaging.XAddr), cancellationToken);
			await imagingPort
				.SetImagingSettingsAsync(new SetImagingSettingsRequest(settings.Token, settings.Settings, true))
				.ConfigureAwait(false);
			GetImagingSettingsResponse response = await imagingPort
				.GetImagingSettingsAsync(new GetImagingSettingsRequest(settings.Token)).ConfigureAwait(false);
			return new ImagingSettings(settings.Token, response.ImagingSettings, settings.Options);
		}

		/// <summary>
		/// Returns null when no enabled interface with IPv4 enabled exists; otherwise it builds the
		/// config from the interface chosen by GetMainNetworkInterface and all network protocols of
		/// the device.
		/// </summary>
		[PublicAPI]
		public async Task<OnvifNetworkConfigOnCamera> GetNetworkConfigAsync(CancellationToken cancellationToken)
		{
			Device deviceProxy = _onvifCameraDispatcher.CreateSession<Device>(DeviceXAddress, cancellationToken);
			GetNetworkInterfacesResponse interfaces =
				await deviceProxy.GetNetworkInterfacesAsync(new GetNetworkInterfacesRequest()).ConfigureAwait(false);
			NetworkInterface networkInterface = GetMainNetworkInterface(interfaces.NetworkInterfaces);
			if (networkInterface == null)
			{
				return null;
			}

			NetworkProtocol[] protocols = (await deviceProxy
					.GetNetworkProtocolsAsync(new GetNetworkProtocolsRequest()).ConfigureAwait(false))
				.NetworkProtocols;
			var protocolsOnCamera = protocols.Select(item => new OnvifNetworkProtocolSettingsOnCamera(item)).ToArray();

			bool isIPv4Enabled = networkInterface.IPv4.Enabled;
			// The DHCP-assigned address is read only when DHCP is on; manual addresses become an
			// empty array when the device lists none.
			bool isDhcpEnabled = networkInterface.IPv4.Config.DHCP;
			return new OnvifNetworkConfigOnCamera(networkInterface.token,
				isIPv4Enabled,
				isDhcpEnabled,
				isDhcpEnabled ? new PrefixedIPAddress(
					networkInterface.IPv4.Config.FromDHCP.Address,
					networkInterface.IPv4.Config.FromDHCP.PrefixLength) : null,
				networkInterface.IPv4.Config.Manual?
					.Select(item => new PrefixedIPAddress(item.Address, item.PrefixLength)).ToArray() ??
				new PrefixedIPAddress[0],
				protocolsOnCamera
			);
		}

		/// <summary>
		/// Switches the interface to a static address: DHCP is turned off and the manual list is
		/// replaced by this one address. The Specified flags make the XML serializer send the
		/// optional DHCP and Enabled values.
		/// </summary>
		private static async Task<SetNetworkInterfacesResponse> SetNetworkAddressInternalAsync(string interfaceToken,
			bool isIPv4Enabled,
			PrefixedIPAddress address, Device deviceProxy)
		{
			var networkInterfaceSetConfiguration = new NetworkInterfaceSetConfiguration
			{
				IPv4 = new IPv4NetworkInterfaceSetConfiguration
				{
					DHCP = false, DHCPSpecified = true,
					Enabled = isIPv4Enabled, EnabledSpecified = true,
					Manual = new[] { new PrefixedIPv4Address { Address = address.Address, PrefixLength = address.Prefix } }
				}
			};
			var interfaces = new SetNetworkInterfacesRequest(interfaceToken, networkInterfaceSetConfiguration);
			return await deviceProxy.SetNetworkInterfacesAsync(interfaces).ConfigureAwait(false);
		}

		/// <summary>
		/// Sends only what differs from oldSettings and reboots the device when the address change
		/// requires it; with no oldSettings both the address and the protocols are always sent.
		/// </summary>
		[PublicAPI]
		public async Task<OnvifNetworkConfigOnCamera> SetManualNetworkAddressAsync(
			string interfaceToken, 
			bool isIPv4Enabled, 
			PrefixedIPAddress address,
			OnvifNetworkProtocolSettingsOnCamera[] protocols, 
			[CanBeNull] OnvifNetworkConfigOnCamera oldSettings,  
			CancellationToken cancellationToken)
		{
			// Lazy means the device session is created only when at least one request is needed,
			// so an unchanged setting makes no network call.
			var deviceProxy = new Lazy<Device>(() => _onvifCameraDispatcher.CreateSession<Device>(DeviceXAddress, cancellationToken));
			SetNetworkInterfacesResponse response = null;
			// The address is sent when nothing is known of the old state, when DHCP was on, or
			// when the address is not among the old manual addresses.
			if (oldSettings == null || oldSettings.IsDHCPEnabled || !oldSettings.ManualAddresses.Contains(address))
			{
				response = await SetNetworkAddressInternalAsync(interfaceToken, isIPv4Enabled, address, deviceProxy.Value);
			}

			// Protocols are compared in order with SequenceEqual; any difference sends the whole
			// list.
			if (oldSettings == null || !oldSettings.Protocols.SequenceEqual(protocols))
			{
				var request = new SetNetworkProtocolsRequest(protocols
					.Select(p => p.BuildActualDescriptor()).ToArray());
				await deviceProxy.Value.SetNetworkProtocolsAsync(request).ConfigureAwait(false);
			}
			
			// A reboot happens only after an address change whose response says it is needed; a
			// protocol change alone never triggers one.
			if (response?.RebootNeeded == true)
			{
				// reboot device
				await deviceProxy.Value.SystemRebootAsync(new SystemRebootRequest()).ConfigureAwait(false);
			}
			
			// The result is built locally rather than read back: DHCP off, the single new address,
			// the old DHCP address if any, and copies of the protocols so later edits by the
			// caller do not change it.
			return new OnvifNetworkConfigOnCamera(interfaceToken, isIPv4Enabled, false, oldSettings?.FromDHCPAddress,
				new[] { address }, protocols.Select(p => p.Clone()).ToArray()
			);
		}

		public void Dispose()
		{
			_onvifCameraDispatcher?.Dispose();
		}

		/// <summary>
		/// Shared setup for the PTZ methods; each call repeats the profile request, while services
		/// and capabilities come from the cache. Throws NotSupportedException when PTZ is not
		/// listed or the Media or PTZ capability is missing.
		/// </summary>
		private async Task<OnvifPtzSessionContext> CreateOnvifPtzSession(CancellationToken cancellationToken)
		{
			if (!await IsServiceSupportedAsync(PTZWsdl, cancellationToken).ConfigureAwait(false))
			{
				throw new NotSupportedException($"{PTZWsdl} not supported");
			}

			Capabilities capabilities = await GetCapabilitiesAsync(cancellationToken).ConfigureAwait(false);
			CheckCapabilities(capabilities.Media, caps => caps.Media);
			CheckCapabilities(capabilities.PTZ, caps => caps.PTZ);
			var ptz = _onvifCameraDispatcher.CreateSession<PTZ>(GetAbsoluteUri(capabilities.PTZ.XAddr),
				cancellationToken);
			Media mediaProxy = _onvifCameraDispatcher.CreateSession<Media>(GetAbsoluteUri(capabilities.Media.XAddr),
				cancellationToken);
			GetProfilesResponse profilesResponse = await mediaProxy
				.GetProfilesAsync(new GetProfilesRequest()).ConfigureAwait(false);
			// Uses the first profile's token, or null when the profile list is empty.
			string profileToken = profilesResponse.Profiles.Select(p => p.token).FirstOrDefault();
			return new OnvifPtzSessionContext(ptz, profileToken);
		}

		/// <summary>
		/// Picks the enabled IPv4 interface whose address equals the dispatcher's address: for a
		/// DHCP interface only the DHCP address is compared, otherwise the manual list. When none
		/// matches, the first enabled interface is returned, or null when there is none.
		/// </summary>
		private NetworkInterface GetMainNetworkInterface(NetworkInterface[] interfaces)
		{
			IEnumerable<NetworkInterface> enabledInterfaces = interfaces.Where(item => item.Enabled && item.IPv4.Enabled);
			foreach (NetworkInterface @interface in enabledInterfaces)
			{
				if (@interface.IPv4.Config.DHCP)
				{
					if (@interface.IPv4.Config.FromDHCP.Address != _onvifCameraDispatcher.Address)
					{
						continue;
					}

					return @interface;
				}

				if (@interface.IPv4.Config.Manual.Any(addr => addr.Address == _onvifCameraDispatcher.Address))
				{
					return @interface;
				}
			}

			return enabledInterfaces.FirstOrDefault();
		}
		
		/// <summary>
		/// The namespace is compared exactly with each service's Namespace; the first call to this
		/// method or GetCapabilitiesAsync fills both caches.
		/// </summary>
		private async Task<bool> IsServiceSupportedAsync(string @namespace, CancellationToken cancellationToken)
		{
			if (_services == null)
			{
				await GetServicesAndCapabilities(cancellationToken);
			}

			return _services.Any(s => s.Namespace == @namespace);
		}

		/// <summary>
		/// Capabilities are fetched once and never refreshed by this class, so changes made on the
		/// device later are not seen through this cache.
		/// </summary>
		private async Task<Capabilities> GetCapabilitiesAsync(CancellationToken cancellationToken)
		{
			if (_capabilities == null)
			{
				await GetServicesAndCapabilities(cancellationToken);
			}

			return _capabilities;
		}

		/// <summary>
		/// Services are requested before capabilities, so a failure in the second request leaves
		/// _services set and _capabilities null, and the next capability lookup fetches both again.
		/// </summary>
		private async Task GetServicesAndCapabilities(CancellationToken cancellationToken)
		{
			Device deviceProxy = _onvifCameraDispatcher.CreateSession<Device>(DeviceXAddress, cancellationToken);
			GetServicesResponse servicesResponse =
				await deviceProxy.GetServicesAsync(new GetServicesRequest()).ConfigureAwait(false);
			_services = servicesResponse.Service;
			GetCapabilitiesResponse capabilitiesResponse =
				await deviceProxy.GetCapabilitiesAsync(new GetCapabilitiesRequest()).ConfigureAwait(false);
			_capabilities = capabilitiesResponse.Capabilities;
		}

		/// <summary>
		/// Returns the protocol array as the device sent it, which may be null;
		/// GetPrimarySettingsAsync handles that case.
		/// </summary>
		private async Task<NetworkProtocol[]> GetNetworkProtocols(CancellationToken cancellationToken)
		{
			Device deviceProxy = _onvifCameraDispatcher.CreateSession<Device>(DeviceXAddress, cancellationToken);
			GetNetworkProtocolsResponse protocolsResponse = await deviceProxy
				.GetNetworkProtocolsAsync(new GetNetworkProtocolsRequest()).ConfigureAwait(false);
			return protocolsResponse.NetworkProtocols;
		}

		/// <summary>
		/// Asks for an RTSP URI for each profile that has a video resolution, all at once; profiles
		/// whose request fails are dropped. The result is sorted by width, largest first, so a
		/// 1920-wide stream comes before a 640-wide one.
		/// </summary>
		private static async Task<IReadOnlyList<StreamUriDescriptor>> TryGetStreamsUrisAsync(Media mediaProxy,
			Profile[] profiles)
		{
			if (profiles == null || profiles.Length == 0)
			{
				return new StreamUriDescriptor[0];
			}

			// A concurrent dictionary is used because the requests complete on different threads
			// and add to it at the same time.
			var result = new ConcurrentDictionary<Profile, string>();
			await Task.WhenAll(profiles
				.Where(p => p.VideoEncoderConfiguration?.Resolution != null).Select(profile =>
					Task.Factory.StartNew(async () =>
					{
						try
						{
							string uri = await GetStreamUriAsync(mediaProxy, profile.token).ConfigureAwait(false);
							result.TryAdd(profile, GetLocalPath(uri));
						}
						catch (Exception)
						{
						}
					}).Unwrap()));

			return result.OrderByDescending(item => item.Key.VideoEncoderConfiguration.Resolution.Width).Select(item =>
				new StreamUriDescriptor(item.Key.Name, item.Value,
					(VideoEncoding)item.Key.VideoEncoderConfiguration.Encoding)).ToArray();
		}

		/// <summary>
		/// Keeps the path and query of an absolute URI without the leading slash; null or empty
		/// input gives an empty string.
		/// </summary>
		private static string GetLocalPath(string s)
		{
			return string.IsNullOrEmpty(s) ? string.Empty : new Uri(s).PathAndQuery.TrimStart('/');
		}

		/// <summary>
		/// Requests a unicast RTP stream over RTSP for the profile; a null token returns null
		/// without a request.
		/// </summary>
		private static async Task<string> GetStreamUriAsync(Media mediaProxy, string profileToken)
		{
			if (profileToken == null)
			{
				return null;
			}

			var transport = new Transport { Protocol = TransportProtocol.RTSP };
			var stream = new StreamSetup { Stream = StreamType.RTPUnicast, Transport = transport };
			var request = new GetStreamUriRequest { ProfileToken = profileToken, StreamSetup = stream };
			GetStreamUriResponse response = await mediaProxy.GetStreamUriAsync(request).ConfigureAwait(false);
			return response?.MediaUri.Uri;
		}

		/// <summary>
		/// True when the first continuous pan-tilt velocity space has both X and Y ranges;
		/// otherwise true only when the first continuous zoom velocity space has an X range.
		/// </summary>
		private static bool CheckPtzNode(PTZNode ptzNode)
		{
			Space2DDescription detDescriptionSpace = ptzNode.SupportedPTZSpaces?.ContinuousPanTiltVelocitySpace?.First();
			if (detDescriptionSpace?.XRange != null && detDescriptionSpace.YRange != null)
			{
				return true;
			}

			Space1DDescription space1DDescriptionZoomVelocityRange = ptzNode.SupportedPTZSpaces
				?.ContinuousZoomVelocitySpace?.First();
			return space1DDescriptionZoomVelocityRange?.XRange != null;
		}

		/// <summary>
		/// Throws when obj is null and uses the expression only for its member name, so caps =&gt;
		/// caps.PTZ gives the message "PTZ service not supported.".
		/// </summary>
		private void CheckCapabilities(object obj, Expression<Func<Capabilities, object>> propertyExpression)
		{
			if (obj != null)
			{
				return;
			}

			throw new NotSupportedException(
				$"{((MemberExpression)propertyExpression.Body).Member.Name} service not supported.");
		}

		/// <summary>
		/// Pairs a PTZ session with the profile token every PTZ request must name.
		/// </summary>
		private struct OnvifPtzSessionContext
		{
			public PTZ Ptz { get; }
			public string ProfileToken { get; }

			public OnvifPtzSessionContext(PTZ ptz, string profileToken)
			{
				Ptz = ptz;
				ProfileToken = profileToken;
			}
		}

		/// <summary>
		/// Despite its name this returns a path: a string containing "http:" is reduced to its
		/// absolute path, for example a full Media address becomes /onvif/media_service. Other
		/// strings, including https addresses, are returned unchanged, and null or empty gives an
		/// empty string.
		/// </summary>
		internal static string GetAbsoluteUri(string uriString)
		{
			if (string.IsNullOrEmpty(uriString))
			{
				return string.Empty;
			}

			var result = uriString;
			if (!uriString.Contains("http:"))
			{
				return result;
			}

			var uri = new Uri(uriString);
			result = uri.AbsolutePath;
			return result;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Passed to each VideoEncoderSettings so the settings can be built for this server
		/// version.
		/// </summary>
		private readonly DominationVersion _serverVersion;
		private readonly OnvifCameraDispatcher _onvifCameraDispatcher;
		/// <summary>
		/// Relative path used for every Device and DeviceIO session, since those calls do not
		/// depend on the reported capabilities.
		/// </summary>
		private const string DeviceXAddress = "/onvif/device_service";
		/// <summary>
		/// Namespaces compared with the Namespace of each service the device lists, to decide
		/// whether DeviceIO or PTZ is available.
		/// </summary>
		private const string DeviceIoWsdl = @"http://www.onvif.org/ver10/deviceIO/wsdl";
		private const string PTZWsdl = @"http://www.onvif.org/ver20/ptz/wsdl";
		/// <summary>
		/// Both caches start null and are filled together by GetServicesAndCapabilities.
		/// </summary>
		private Capabilities _capabilities;
		private Service[] _services;

		#endregion
	}
}
