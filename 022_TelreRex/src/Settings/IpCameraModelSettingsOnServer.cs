using System.ComponentModel;
using TelreRex.IPCamsDesc;
using TelreRex.Settings.Onvif;

namespace TelreRex.Settings;

/// <summary>
/// An IP camera channel's model and stream settings as the server holds them: the catalogue model,
/// its stream addresses and ports, transport, audio, two-way audio, PTZ and pin counts. Applying
/// writes the values that differ from the channel.
/// </summary>
public class IpCameraModelSettingsOnServer : ChannelSettingOnServerBase<IpCameraModelSettingsOnServer>
{
	private const string TvtAudioSender = "TVT";
	private const string RtspBackAudioSender = "rtspBackAudio";

	private readonly DominationVersion _serverVersion;
	private readonly Func<TelreRexChannel, CancellationToken, Task<OnvifPtzConfigOnCamera>> _getPtzConfigOnCamera;

	private IpCameraModelSettingsOnServer(int channelId, DominationVersion serverVersion,
		Func<TelreRexChannel, CancellationToken, Task<OnvifPtzConfigOnCamera>> getPtzConfigOnCamera) : base(channelId)
	{
		_serverVersion = serverVersion;
		_getPtzConfigOnCamera = getPtzConfigOnCamera;
	}

	public CameraModelDescription BaseModel { get; private set; }
	public int MediaType { get; private set; }
	public bool UseMJpeg { get; set; }
	public string Url { get; set; }
	public string Url2 { get; set; }
	public int PortRTSP { get; set; }
	public int PortForDetector { get; set; }
	public int PortForAudio { get; set; }
	public int PortOnvif { get; set; }
	public bool UseTcp { get; set; }
	public int Timeout { get; set; }
	public bool IsSoundEnabled { get; set; }
	public bool IsBidirectionalAudioEnabled { get; set; }
	public bool IsPtzEnabled { get; set; }
	public int NumInPins { get; set; }
	public int NumOutPins { get; set; }

	/// <summary>
	/// The channel's model is looked up in the catalogue; the PTZ configuration of an ONVIF camera
	/// is read through getPtzConfigOnCamera when PTZ is switched on.
	/// </summary>
	public static IpCameraModelSettingsOnServer Create(TelreRexChannel channel, ICameraModelDescriptions descriptions,
		Func<TelreRexChannel, Credential> getCredential,
		Func<TelreRexChannel, CancellationToken, Task<OnvifPtzConfigOnCamera>> getPtzConfigOnCamera)
	{
		return new IpCameraModelSettingsOnServer(channel.ChannelID, channel.Server.Version, getPtzConfigOnCamera)
		{
			BaseModel = descriptions.GetModelFor(channel.CamModel),
			MediaType = channel.MediaType,
			UseMJpeg = channel.IsMJpeg(),
			Url = channel.Url ?? string.Empty,
			Url2 = channel.Url2 ?? string.Empty,
			PortRTSP = channel.Port,
			PortForDetector = channel.Port2,
			PortForAudio = channel.PortHttp,
			PortOnvif = channel.PortOnvif,
			UseTcp = channel.UseTcpMainStream && channel.UseTcpSubStream,
			Timeout = channel.Timeout,
			IsSoundEnabled = channel.Server.Audio[channel.ChannelID].IsEnabled,
			IsBidirectionalAudioEnabled = !string.IsNullOrEmpty(channel.AudioSender),
			IsPtzEnabled = channel.Ptz.IPPtz != (int)IPCamMediaType.Disabled,
			NumInPins = channel.GpioProps.NumInPins,
			NumOutPins = channel.GpioProps.NumOutPins,
		};
	}

	public bool IsOnvif() => ((IPCamMediaType)MediaType).IsOnvif();

	/// <summary>
	/// Takes a catalogue model: its media type, first addresses and ports, and what it supports.
	/// </summary>
	public void CopyFrom(CameraModelDescription model, DominationVersion serverVersion, Action<Credential> setCredentials)
	{
		BaseModel = model ?? throw new ArgumentNullException(nameof(model));
		MediaType = model.MediaType;
		UseMJpeg = false;
		Url = model.PossibleUrls.FirstOrDefault()?.Url ?? string.Empty;
		Url2 = string.Empty;
		PortRTSP = model.PortRTSP;
		PortForDetector = model.PortHTTP;
		PortForAudio = model.PortHTTP;
		IsSoundEnabled &= model.IsSoundSupported;
		IsPtzEnabled = model.IsPtzSupported;
		IsBidirectionalAudioEnabled = model.GetBidirectionalAudioPossibleValues(serverVersion).All(value => value);
		NumInPins = Math.Min(NumInPins, model.MaxInPins);
		NumOutPins = Math.Min(NumOutPins, model.MaxOutPins);
	}

	public void SetModelToUnknowOnvif() => CopyFrom(CameraModelDescription.UnknownOnvifModel, _serverVersion, _ => { });

	/// <summary>
	/// Two-way audio goes over RTSP, so it rules out MJPEG; the RTSP back channel needs RTP over
	/// TCP, and the other senders need the camera's HTTP port for audio.
	/// </summary>
	public void CheckBidirectionalAudioConstraints(out bool canUseMJpeg, out bool[] useTcpValues, out bool isPortForAudioRequired)
	{
		canUseMJpeg = !IsBidirectionalAudioEnabled;
		useTcpValues = IsBidirectionalAudioEnabled && BaseModel.AudioSender == RtspBackAudioSender ? new[] { true } : new[] { false, true };
		isPortForAudioRequired = IsBidirectionalAudioEnabled && BaseModel.AudioSender != RtspBackAudioSender;
	}

	/// <summary>
	/// A camera that talks back through the TVT sender has its talkback switched on.
	/// </summary>
	public async Task ConfigCameraForBidirectionalAudio(TelreRexChannel channel, string login, string password, CancellationToken cancellationToken)
	{
		if (!IsBidirectionalAudioEnabled || BaseModel.AudioSender != TvtAudioSender)
			return;
		using var configurator = new TVTAudioConfigurator(channel);
		await configurator.EnsureTalkbackEnabledAsync(login, password, cancellationToken).ConfigureAwait(false);
	}

	internal override async Task<IpCameraModelSettingsOnServer> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
	{
		if (ChannelId >= server.Channels.Count)
			throw new ArgumentOutOfRangeException();

		var channel = server.Channels[ChannelId];
		var applied = Clone();

		if (applied.BaseModel.CamModel != channel.CamModel)
			SetChannelValue(server, ServerDictionary.Video.Input.CamModel, applied.BaseModel.CamModel);
		if (applied.MediaType != channel.MediaType)
			SetChannelValue(server, ServerDictionary.Video.Input.MediaType, applied.MediaType);
		if (!AreStringSettingsEqual(applied.Url, channel.Url))
			SetChannelValue(server, "video.input.[{0}].url", applied.Url);
		if (!AreStringSettingsEqual(applied.Url2, channel.Url2))
			SetChannelValue(server, "video.input.[{0}].url2", applied.Url2);
		if (applied.PortRTSP != channel.Port)
			SetChannelValue(server, ServerDictionary.Video.Input.Port, applied.PortRTSP);
		if (applied.PortForDetector != channel.Port2)
			SetChannelValue(server, ServerDictionary.Video.Input.Port2, applied.PortForDetector);
		if (applied.PortForAudio != channel.PortHttp)
			SetChannelValue(server, "video.input.[{0}].portHttp", applied.PortForAudio);
		if (applied.PortOnvif != channel.PortOnvif)
			SetChannelValue(server, "video.input.[{0}].portOnvif", applied.PortOnvif);
		if (applied.UseTcp != channel.UseTcpMainStream)
			SetChannelValue(server, ServerDictionary.Video.Input.UseTcpMainStream, applied.UseTcp);
		if (applied.UseTcp != channel.UseTcpSubStream)
			SetChannelValue(server, ServerDictionary.Video.Input.UseTcpSubStream, applied.UseTcp);
		if (applied.Timeout != channel.Timeout)
			SetChannelValue(server, ServerDictionary.Video.Input.Timeout, applied.Timeout);

		var audioSender = applied.IsBidirectionalAudioEnabled ? applied.BaseModel.AudioSender ?? string.Empty : string.Empty;
		if (!AreStringSettingsEqual(audioSender, channel.AudioSender))
			SetChannelValue(server, ServerDictionary.Video.Input.AudioSender, audioSender);

		var audioInput = server.Audio[ChannelId];
		if (applied.IsSoundEnabled != audioInput.IsEnabled)
			SetChannelValue(server, "audio.input.[{0}].enabled", applied.IsSoundEnabled);

		if (applied.NumInPins != channel.GpioProps.NumInPins)
			SetChannelValue(server, ServerDictionary.Video.Input.Gpio.NumInPins, applied.NumInPins);
		if (applied.NumOutPins != channel.GpioProps.NumOutPins)
			SetChannelValue(server, ServerDictionary.Video.Input.Gpio.NumOutPins, applied.NumOutPins);

		// PTZ on: an ONVIF camera that reports PTZ follows its media type, another model takes the
		// PTZ kind of its catalogue entry. PTZ off writes the value that turns IP PTZ off.
		var ipPtz = (int)IPCamMediaType.Disabled;
		if (applied.IsPtzEnabled)
		{
			if (applied.IsOnvif())
			{
				var ptzConfig = await _getPtzConfigOnCamera(channel, cancellationToken).ConfigureAwait(false);
				ipPtz = ptzConfig.IsPTZ ? (int)IPCamMediaType.Auto : (int)IPCamMediaType.Disabled;
			}
			else
			{
				ipPtz = (int)(applied.BaseModel.InternalDescription.IPPTZ ?? IPCamMediaType.Disabled);
			}
		}
		if ((ipPtz != (int)IPCamMediaType.Disabled) != (channel.Ptz.IPPtz != (int)IPCamMediaType.Disabled))
			SetChannelValue(server, "video.input.[{0}].ptz.ipptz", ipPtz);

		return applied;
	}

	public IpCameraModelSettingsOnServer Clone() => new(ChannelId, _serverVersion, _getPtzConfigOnCamera)
	{
		BaseModel = BaseModel,
		MediaType = MediaType,
		UseMJpeg = UseMJpeg,
		Url = Url,
		Url2 = Url2,
		PortRTSP = PortRTSP,
		PortForDetector = PortForDetector,
		PortForAudio = PortForAudio,
		PortOnvif = PortOnvif,
		UseTcp = UseTcp,
		Timeout = Timeout,
		IsSoundEnabled = IsSoundEnabled,
		IsBidirectionalAudioEnabled = IsBidirectionalAudioEnabled,
		IsPtzEnabled = IsPtzEnabled,
		NumInPins = NumInPins,
		NumOutPins = NumOutPins,
	};

	public bool Equals(IpCameraModelSettingsOnServer other)
		=> other != null && Equals(BaseModel, other.BaseModel) && MediaType == other.MediaType && UseMJpeg == other.UseMJpeg
		   && AreStringSettingsEqual(Url, other.Url) && AreStringSettingsEqual(Url2, other.Url2)
		   && PortRTSP == other.PortRTSP && PortForDetector == other.PortForDetector && PortForAudio == other.PortForAudio
		   && PortOnvif == other.PortOnvif && UseTcp == other.UseTcp && Timeout == other.Timeout
		   && IsSoundEnabled == other.IsSoundEnabled && IsBidirectionalAudioEnabled == other.IsBidirectionalAudioEnabled
		   && IsPtzEnabled == other.IsPtzEnabled && NumInPins == other.NumInPins && NumOutPins == other.NumOutPins;

	public override bool Equals(object obj) => Equals(obj as IpCameraModelSettingsOnServer);

	public override int GetHashCode() => ChannelId;

	/// <summary>
	/// Forwards the changes of the channel, its PTZ and pin settings and its audio input.
	/// </summary>
	public static IPropertyWatcher CreateWatcher(TelreRexChannel channel) => new Watcher(channel);

	private sealed class Watcher : PropertyWatcherBase
	{
		private readonly TelreRexChannel _channel;
		private readonly AudioInputProperties _audioInput;

		public Watcher(TelreRexChannel channel)
		{
			_channel = channel;
			_audioInput = channel.Server.Audio[channel.ChannelID];
			_channel.PropertyChanged += InvokePropertyChanged;
			_channel.Ptz.PropertyChanged += InvokePropertyChanged;
			_channel.GpioProps.PropertyChanged += InvokePropertyChanged;
			_audioInput.PropertyChanged += InvokePropertyChanged;
		}

		public override void Dispose()
		{
			_channel.PropertyChanged -= InvokePropertyChanged;
			_channel.Ptz.PropertyChanged -= InvokePropertyChanged;
			_channel.GpioProps.PropertyChanged -= InvokePropertyChanged;
			_audioInput.PropertyChanged -= InvokePropertyChanged;
			base.Dispose();
		}
	}
}
