/*
 * Keeps editable copies of an ONVIF camera's video encoder configurations, tracks whether they
 * differ from the last loaded originals, and writes changed ones back to the camera. CreateAsync
 * reads the configurations over ONVIF and passes them to the constructor. Init clones them and
 * subscribes to the events of each clone and of its three codec sections. Every change then
 * recomputes HasUnsavedChanges by comparing the clones with the originals in order. SetAsync sends
 * each changed encoder. If at least one was sent, it unsubscribes and reinitialises from the
 * camera's returned list.
 */
using TelreRex.Settings.Onvif;
using System.ComponentModel;
using System.Net;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public class OnvifCameraEncodersSettings : NotifyObject, IDisposable
{
	private IReadOnlyList<VideoEncoderSettings> _encoders;
	public IReadOnlyList<VideoEncoderSettings> Encoders 
	{ 
		get => _encoders; 
		private set
		{
			SetProperty(ref _encoders, value);
		}
	}

	private bool _hasUnsavedChanges;
	public bool HasUnsavedChanges
	{
		get => _hasUnsavedChanges;
		private set => SetProperty(ref _hasUnsavedChanges, value);
	}

	private TelreRexChannel Channel { get; }
	private Uri Uri { get; }
	private NetworkCredential Account { get; }

	/// <summary>
	/// While false, CheckForUnsavedChanges returns at once, so no comparison runs during Init.
	/// </summary>
	private bool _inited;
	private VideoEncoderSettings[] _settingsOriginal;

	public OnvifCameraEncodersSettings(TelreRexChannel channel, Uri uri, NetworkCredential account, VideoEncoderSettings[] settings)
	{
		Channel = channel;
		Uri = uri;
		Account = account;

		Init(settings);
	}

	private void Init(VideoEncoderSettings[] settings)
	{
		_inited = false;

		// The originals are kept as given, and the bound list holds clones. Edits therefore never
		// touch the originals used for comparison.
		_settingsOriginal = settings;
		Encoders = _settingsOriginal.Select(item => item.Clone()).ToArray();
		foreach (var encoder in Encoders)
		{
			encoder.PropertyChanged += EncoderSettingsOnPropertyChanged;
			encoder.H264VideoEncoderConfiguration.PropertyChanged += VideoEncoderSettingsOnPropertyChanged;
			encoder.JPEGVideoEncoderConfiguration.PropertyChanged += VideoEncoderSettingsOnPropertyChanged;
			encoder.MPEG4VideoEncoderConfiguration.PropertyChanged += VideoEncoderSettingsOnPropertyChanged;
		}

		_inited = true;
	}

	public void Dispose()
	{
		foreach (var encoder in Encoders)
		{
			encoder.PropertyChanged -= EncoderSettingsOnPropertyChanged;
			encoder.H264VideoEncoderConfiguration.PropertyChanged -= VideoEncoderSettingsOnPropertyChanged;
			encoder.JPEGVideoEncoderConfiguration.PropertyChanged -= VideoEncoderSettingsOnPropertyChanged;
			encoder.MPEG4VideoEncoderConfiguration.PropertyChanged -= VideoEncoderSettingsOnPropertyChanged;
		}
	}

	public static async Task<OnvifCameraEncodersSettings> CreateAsync(TelreRexChannel channel, OnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken)
	{
		var uriBuilder = new UriBuilder
		{
			Host = connectionPoint.IP!,
			Port = connectionPoint.PortOnvif ?? 80
		};
		var uri = uriBuilder.Uri;
		var account = new NetworkCredential(connectionPoint.Login!, connectionPoint.Password!);

		using var onvifConfig = new OnvifCameraConfigurator(channel, uri, account, trace);

		VideoEncoderSettings[]? settings;
		try
		{
			settings = await onvifConfig.GetVideoEncoderConfigurations(cancellationToken).ConfigureAwait(false);
		}
		catch (global::Onvif.OnvifCameraException ex)
		{
			// ONVIF library exceptions are translated before leaving this class; SetAsync does the
			// same.
			throw OnvifExceptionsTranslator.Translate(ex);
		}

		return new OnvifCameraEncodersSettings(channel, uri, account, settings);
	}

	public async Task SetAsync(Action<string> trace, CancellationToken cancellationToken)
	{
		VideoEncoderSettings[]? encoders = null;
		using (var onvifConfig = new OnvifCameraConfigurator(Channel, Uri, Account, trace))
		{
			for (int i = 0; i < Encoders.Count; i++)
			{
				var encoder = Encoders[i];
				// Clones and originals are paired by index. For example, with three encoders where
				// only the second was edited, one request is sent.
				if (!encoder.Equals(_settingsOriginal[i]))
				{
					try
					{
						// Only the list returned by the last request is kept; it becomes the new
						// set of originals.
						encoders = await onvifConfig.SetVideoEncoderConfiguration(encoder, cancellationToken).ConfigureAwait(false);
					}
					catch (global::Onvif.OnvifCameraException ex)
					{
						throw OnvifExceptionsTranslator.Translate(ex);
					}
				}
			}
		}

		if (encoders != null)
		{
			// Handlers are removed from the old clones before Init subscribes to new ones, so old
			// clones no longer trigger change checks.
			Dispose();
			Init(encoders);
		}

		// The flag is cleared even when nothing differed and no request was sent.
		HasUnsavedChanges = false;
	}

	private void EncoderSettingsOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
	{
		if (args.PropertyName == nameof(VideoEncoderSettings.Encoding))
		{
			var encoder = (VideoEncoderSettings)sender!;
			// Switching encoding resets the other two codec sections; for example, choosing H264
			// resets the JPEG and MPEG4 configurations.
			if (encoder.Encoding != VideoEncoding.JPEG)
			{
				encoder.ResetJPEGVideoEncoderConfiguration();
			}
			if (encoder.Encoding != VideoEncoding.H264)
			{
				encoder.ResetH264VideoEncoderConfiguration();
			}
			if (encoder.Encoding != VideoEncoding.MPEG4)
			{
				encoder.ResetMPEG4VideoEncoderConfiguration();
			}
		}

		CheckForUnsavedChanges();
	}

	private void VideoEncoderSettingsOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
	{
		CheckForUnsavedChanges();
	}

	public void CheckForUnsavedChanges()
	{
		if (!_inited)
		{
			return;
		}

		HasUnsavedChanges = false == Encoders.SequenceEqual(_settingsOriginal);
	}
}
