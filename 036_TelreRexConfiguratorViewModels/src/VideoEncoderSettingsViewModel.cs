using System.ComponentModel;
using TelreRex.Settings.Onvif;
using VideoEncoding = TelreRex.Settings.Onvif.VideoEncoding;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// One video encoder of an ONVIF camera on the encoders page: its encoding and the configuration of
/// that encoding, which the view edits in place. <see cref="HasErrorsOnvif"/> is set while a value of
/// that configuration lies outside the range that the camera allows.
/// </summary>
public class VideoEncoderSettingsViewModel : NotifyObject, IDisposable
{
    private bool _hasErrorsOnvif;

    public VideoEncoderSettings Model { get; }

    public string Name => Model.Name;

    public IReadOnlyList<VideoEncoding> DisplayedEncoding => Model.DisplayedEncoding;

    public VideoEncoding Encoding
    {
        get => Model.Encoding;
        set => Model.Encoding = value;
    }

    /// <summary>
    /// The configuration of the selected encoding.
    /// </summary>
    public VideoEncoderConfigurationBase Configuration => Model.Encoding switch
    {
        VideoEncoding.JPEG => Model.JPEGVideoEncoderConfiguration,
        VideoEncoding.MPEG4 => Model.MPEG4VideoEncoderConfiguration,
        _ => Model.H264VideoEncoderConfiguration,
    };

    public bool HasErrorsOnvif
    {
        get => _hasErrorsOnvif;
        private set => SetProperty(ref _hasErrorsOnvif, value);
    }

    public VideoEncoderSettingsViewModel(VideoEncoderSettings model)
    {
        Model = model ?? throw new ArgumentNullException(nameof(model));
        Model.PropertyChanged += ModelOnPropertyChanged;
        Model.JPEGVideoEncoderConfiguration.PropertyChanged += ConfigurationOnPropertyChanged;
        Model.H264VideoEncoderConfiguration.PropertyChanged += ConfigurationOnPropertyChanged;
        Model.MPEG4VideoEncoderConfiguration.PropertyChanged += ConfigurationOnPropertyChanged;
        Validate();
    }

    private void ModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(VideoEncoderSettings.Encoding))
        {
            OnPropertyChanged(nameof(Encoding));
            OnPropertyChanged(nameof(Configuration));
            Validate();
        }
    }

    private void ConfigurationOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (ReferenceEquals(sender, Configuration))
            Validate();
    }

    private void Validate()
    {
        var configuration = Configuration;
        HasErrorsOnvif = !IsInRange(configuration.Quality, configuration.QualityRange)
                         || !IsInRange(configuration.FrameRateLimit, configuration.FrameRateLimitRange)
                         || !IsInRange(configuration.EncodingInterval, configuration.EncodingIntervalRange)
                         || !IsInRange(configuration.BitrateLimit, configuration.BitrateLimitRange)
                         || configuration is H264VideoEncoderConfiguration h264 && !IsInRange(h264.GovLength, h264.GovLengthRange);
    }

    /// <summary>
    /// A value without a range from the camera is never out of it.
    /// </summary>
    private static bool IsInRange(double value, IntRange? range) => range is null || value >= range.Min && value <= range.Max;

    public void Dispose()
    {
        Model.PropertyChanged -= ModelOnPropertyChanged;
        Model.JPEGVideoEncoderConfiguration.PropertyChanged -= ConfigurationOnPropertyChanged;
        Model.H264VideoEncoderConfiguration.PropertyChanged -= ConfigurationOnPropertyChanged;
        Model.MPEG4VideoEncoderConfiguration.PropertyChanged -= ConfigurationOnPropertyChanged;
    }
}
