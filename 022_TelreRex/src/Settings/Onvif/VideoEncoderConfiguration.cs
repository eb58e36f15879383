/*
 * Models a video encoder configuration for the JPEG, H264 and MPEG4 encodings, pairing each
 * editable value with the limits the device allows. The shared base keeps quality, resolution,
 * frame rate limit, encoding interval and bitrate limit as change-notifying properties and reads
 * them from an ONVIF configuration in InitFrom. Each codec class fills its allowed resolutions and
 * ranges from its own codec block of the options in its constructor, then calls InitFrom. Clone
 * builds a fresh object from a configuration and options and then overwrites its values with the
 * ones held here, and Equals compares values but not the allowed ranges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Onvif.Services;

namespace TelreRex.Settings.Onvif;

/// <summary>
/// Immutable min/max pair filled from the ONVIF library's range type; the constructor does not
/// check that Min is at most Max.
/// </summary>
public class IntRange
{
    public int Min { get; }

    public int Max { get; }

    public IntRange(int min, int max)
    {
        Min = min;
        Max = max;
    }
}

/// <summary>
/// Holds the values every codec shares; derived classes set the available resolutions and ranges
/// through the protected setters.
/// </summary>
public abstract class VideoEncoderConfigurationBase : NotifyObject
{
    private float _quality;

    private Size _resolution;

    private int _frameRateLimit;

    private int _encodingInterval;

    private int _bitrateLimit;

    public float Quality
    {
        get => _quality;
        set => SetProperty(ref _quality, value);
    }

    /// <summary>
    /// Set only by the base constructor, and left null when the options carry no quality range.
    /// </summary>
    public IntRange? QualityRange { get; }

    public Size Resolution
    {
        get => _resolution;
        set => SetProperty(ref _resolution, value);
    }

    /// <summary>
    /// Filled by each codec constructor from its codec's options; stays null when that codec block
    /// is missing.
    /// </summary>
    public IReadOnlyList<Size> ResolutionsAvailable { get; protected set; }

    public int FrameRateLimit
    {
        get => _frameRateLimit;
        set => SetProperty(ref _frameRateLimit, value);
    }

    public IntRange? FrameRateLimitRange { get; protected set; }

    public int EncodingInterval
    {
        get => _encodingInterval;
        set => SetProperty(ref _encodingInterval, value);
    }

    public IntRange? EncodingIntervalRange { get; protected set; }

    public int BitrateLimit
    {
        get => _bitrateLimit;
        set => SetProperty(ref _bitrateLimit, value);
    }

    public IntRange? BitrateLimitRange { get; protected set; }

    /// <summary>
    /// Quality is a float, so Equals treats values closer than this as the same.
    /// </summary>
    private readonly float QualityTolerance = 0.001f;

    public VideoEncoderConfigurationBase(VideoEncoderConfigurationOptions options)
    {
        if (options.QualityRange != null)
        {
            QualityRange = new IntRange(options.QualityRange.Min, options.QualityRange.Max);
        }
    }

    /// <summary>
    /// Called from each codec constructor after the ranges are set; RateControl must be non-null or
    /// reading it throws. Virtual so the H264 class can add its own fields.
    /// </summary>
    internal virtual void InitFrom(VideoEncoderConfiguration cfg)
    {
        Resolution = new Size(cfg.Resolution.Width, cfg.Resolution.Height);
        Quality = cfg.Quality;
        FrameRateLimit = cfg.RateControl!.FrameRateLimit;
        EncodingInterval = cfg.RateControl.EncodingInterval;
        BitrateLimit = cfg.RateControl.BitrateLimit;
    }

    protected bool Equals(VideoEncoderConfigurationBase other)
    {
        // Example: qualities 50.0 and 50.0005 differ by 0.0005 and count as equal, while 50.0 and
        // 50.002 do not.
        if (!(Math.Abs(Quality - other.Quality) < QualityTolerance)) return false;
        if (!Resolution.Equals(other.Resolution)) return false;
        if (FrameRateLimit != other.FrameRateLimit) return false;
        if (EncodingInterval != other.EncodingInterval) return false;
        return BitrateLimit == other.BitrateLimit;
    }
}

public class JPEGVideoEncoderConfiguration : VideoEncoderConfigurationBase, IEquatable<JPEGVideoEncoderConfiguration>
{
    internal JPEGVideoEncoderConfiguration(VideoEncoderConfiguration cfg, VideoEncoderConfigurationOptions options)
        : base(options)
    {
        // With no JPEG block, ResolutionsAvailable and the frame rate, interval and bitrate ranges
        // all stay null, yet values are still read from cfg.
        if (options.JPEG != null)
        {
            ResolutionsAvailable = options.JPEG.ResolutionsAvailable
                .Select(item => new Size(item.Width, item.Height))
                .ToArray();

            global::Onvif.Services.IntRange? frameRateRange = options.JPEG.FrameRateRange;
            if (frameRateRange != null)
            {
                FrameRateLimitRange = new IntRange(frameRateRange.Min, frameRateRange.Max);
            }

            global::Onvif.Services.IntRange? encodingIntervalRange = options.JPEG.EncodingIntervalRange;
            if (encodingIntervalRange != null)
            {
                EncodingIntervalRange = new IntRange(encodingIntervalRange.Min, encodingIntervalRange.Max);
            }

            // The bitrate range comes from the options' Extension rather than the JPEG block, and
            // either level may be null.
            global::Onvif.Services.IntRange? bitrateRange = options.Extension?.JPEG?.BitrateRange;
            if (bitrateRange != null)
            {
                BitrateLimitRange = new IntRange(bitrateRange.Min, bitrateRange.Max);
            }
        }

        // Runs last, after the ranges are filled; it sets values but does not check them against
        // those ranges.
        InitFrom(cfg);
    }

    public bool Equals(JPEGVideoEncoderConfiguration? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Only the base values are compared; allowed resolutions and ranges are ignored.
        return base.Equals(other);
    }

    public override bool Equals(object? obj)
    {
        if (obj == null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((JPEGVideoEncoderConfiguration)obj);
    }

    /// <summary>
    /// The constructor reads cfg first, then the initializer replaces every value with this
    /// instance's, so the copy keeps edited values while taking ranges and available resolutions
    /// from the given options.
    /// </summary>
    internal JPEGVideoEncoderConfiguration Clone(VideoEncoderConfiguration cfg, VideoEncoderConfigurationOptions options)
    {
        return new JPEGVideoEncoderConfiguration(cfg, options)
        {
            Resolution = Resolution,
            Quality = Quality,
            FrameRateLimit = FrameRateLimit,
            EncodingInterval = EncodingInterval,
            BitrateLimit = BitrateLimit,
        };
    }
}

public class H264VideoEncoderConfiguration : VideoEncoderConfigurationBase, IEquatable<H264VideoEncoderConfiguration>
{
    private H264Profile _h264Profile;

    private int _govLength;

    public H264Profile H264Profile
    {
        get => _h264Profile;
        set => SetProperty(ref _h264Profile, value);
    }

    /// <summary>
    /// Null when the options have no H264 block.
    /// </summary>
    public IReadOnlyList<H264Profile> H264ProfilesAvailable { get; }

    public int GovLength
    {
        get => _govLength;
        set => SetProperty(ref _govLength, value);
    }

    public IntRange? GovLengthRange { get; }

    internal H264VideoEncoderConfiguration(VideoEncoderConfiguration cfg, VideoEncoderConfigurationOptions options)
        : base(options)
    {
        if (options.H264 != null)
        {
            ResolutionsAvailable = options.H264.ResolutionsAvailable
                .Select(item => new Size(item.Width, item.Height))
                .ToArray();

            // Each supported ONVIF profile is cast to the local H264Profile enum by its underlying
            // value, so the two enums must keep matching numbers.
            H264ProfilesAvailable = options.H264.H264ProfilesSupported
                .Select(item => (H264Profile)item)
                .ToArray();

            global::Onvif.Services.IntRange? govLengthRange = options.H264.GovLengthRange;
            if (govLengthRange != null)
            {
                GovLengthRange = new IntRange(govLengthRange.Min, govLengthRange.Max);
            }

            global::Onvif.Services.IntRange? frameRateRange = options.H264.FrameRateRange;
            if (frameRateRange != null)
            {
                FrameRateLimitRange = new IntRange(frameRateRange.Min, frameRateRange.Max);
            }

            global::Onvif.Services.IntRange? encodingIntervalRange = options.H264.EncodingIntervalRange;
            if (encodingIntervalRange != null)
            {
                EncodingIntervalRange = new IntRange(encodingIntervalRange.Min, encodingIntervalRange.Max);
            }

            global::Onvif.Services.IntRange? bitrateRange = options.Extension?.H264?.BitrateRange;
            if (bitrateRange != null)
            {
                BitrateLimitRange = new IntRange(bitrateRange.Min, bitrateRange.Max);
            }
        }

        InitFrom(cfg);
    }

    /// <summary>
    /// Runs from the base-class call in the constructor; when cfg has no H264 block, profile and
    /// GOV length keep their current values.
    /// </summary>
    internal override void InitFrom(VideoEncoderConfiguration cfg)
    {
        base.InitFrom(cfg);
        H264Configuration? h264Config = cfg.H264;
        if (h264Config != null)
        {
            H264Profile = (H264Profile)h264Config.H264Profile;
            GovLength = h264Config.GovLength;
        }
    }

    public bool Equals(H264VideoEncoderConfiguration? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Adds profile and GOV length to the shared value comparison.
        return base.Equals(other) &&
               H264Profile == other.H264Profile &&
               GovLength == other.GovLength;
    }

    public override bool Equals(object? obj)
    {
        if (obj == null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((H264VideoEncoderConfiguration)obj);
    }

    /// <summary>
    /// Builds only the H264 part of the native configuration, converting the profile back to the
    /// library enum by value.
    /// </summary>
    internal H264Configuration BuildNativeConfig()
    {
        return new H264Configuration
        {
            GovLength = GovLength,
            H264Profile = (global::Onvif.Services.H264Profile)H264Profile
        };
    }

    internal H264VideoEncoderConfiguration Clone(VideoEncoderConfiguration cfg, VideoEncoderConfigurationOptions options)
    {
        // As in the JPEG clone, the initializer overwrites what the constructor read from cfg,
        // including the H264-only profile and GOV length.
        return new H264VideoEncoderConfiguration(cfg, options)
        {
            Resolution = Resolution,
            Quality = Quality,
            H264Profile = H264Profile,
            GovLength = GovLength,
            FrameRateLimit = FrameRateLimit,
            EncodingInterval = EncodingInterval,
            BitrateLimit = BitrateLimit,
        };
    }
}

public class MPEG4VideoEncoderConfiguration : VideoEncoderConfigurationBase, IEquatable<MPEG4VideoEncoderConfiguration>
{
    internal MPEG4VideoEncoderConfiguration(VideoEncoderConfiguration cfg, VideoEncoderConfigurationOptions options)
        : base(options)
    {
        // Same pattern as JPEG, reading the MPEG4 block and the MPEG4 bitrate range from the
        // options' Extension.
        if (options.MPEG4 != null)
        {
            ResolutionsAvailable = options.MPEG4.ResolutionsAvailable
                .Select(item => new Size(item.Width, item.Height))
                .ToArray();

            global::Onvif.Services.IntRange? frameRateRange = options.MPEG4.FrameRateRange;
            if (frameRateRange != null)
            {
                FrameRateLimitRange = new IntRange(frameRateRange.Min, frameRateRange.Max);
            }

            global::Onvif.Services.IntRange? encodingIntervalRange = options.MPEG4.EncodingIntervalRange;
            if (encodingIntervalRange != null)
            {
                EncodingIntervalRange = new IntRange(encodingIntervalRange.Min, encodingIntervalRange.Max);
            }

            global::Onvif.Services.IntRange? bitrateRange = options.Extension?.MPEG4?.BitrateRange;
            if (bitrateRange != null)
            {
                BitrateLimitRange = new IntRange(bitrateRange.Min, bitrateRange.Max);
            }
        }

        InitFrom(cfg);
    }

    public bool Equals(MPEG4VideoEncoderConfiguration? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return base.Equals(other);
    }

    public override bool Equals(object? obj)
    {
        if (obj == null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((MPEG4VideoEncoderConfiguration)obj);
    }

    internal MPEG4VideoEncoderConfiguration Clone(VideoEncoderConfiguration cfg, VideoEncoderConfigurationOptions options)
    {
        return new MPEG4VideoEncoderConfiguration(cfg, options)
        {
            Resolution = Resolution,
            Quality = Quality,
            FrameRateLimit = FrameRateLimit,
            EncodingInterval = EncodingInterval,
            BitrateLimit = BitrateLimit,
        };
    }
}
