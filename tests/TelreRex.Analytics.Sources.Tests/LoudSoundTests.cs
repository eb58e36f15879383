using TelreRex.Analytics.Core;
using DetectorSettings = TelreRex.Analytics.SDK.DetectorSettings;
using LoudSoundDetectorSettings = TelreRex.Analytics.SDK.LoudSoundDetectorSettings;

namespace TelreRex.Analytics.Sources.Tests;

public class LoudSoundTests
{
    private const int SampleRate = 8000;
    private static readonly DateTime Start = new(2026, 1, 1, 12, 0, 0);

    private static IAnalyticsProcessor CreateProcessor()
    {
        var processor = Plugins.Factory().CreateAnalyticsProcessor("DalviNix");
        // Sensitivity 1 measures over 0.2 s windows.
        processor.Initialize(new AnalyticsSettings
        {
            Detectors = new DetectorSettings[] { new LoudSoundDetectorSettings { Sensitivity = 1, Level = 0.5f } },
        });
        return processor;
    }

    /// <summary>
    /// Half a second of 16-bit PCM at 8 kHz, a 440 Hz tone of the given amplitude, as float samples.
    /// </summary>
    private static float[] Pcm(double amplitude)
    {
        var samples = new short[SampleRate / 2];
        for (var i = 0; i < samples.Length; i++)
            samples[i] = (short)(short.MaxValue * amplitude * Math.Sin(2 * Math.PI * 440 * i / SampleRate));
        return samples.Select(s => s / 32768f).ToArray();
    }

    private static IReadOnlyList<AnalyticsEvent> Process(IAnalyticsProcessor processor, double seconds, double amplitude)
    {
        var frame = new VideoFrame(RasterImage.CreateBgr24(16, 16))
        {
            Timestamp = Start.AddSeconds(seconds),
            Audio = new AudioData(Pcm(amplitude), SampleRate),
        };
        return processor.Process(new AnalyzeFrame(frame, true)).Events;
    }

    [Fact]
    public void A_loud_sound_raises_one_event_then_the_detector_stays_silent_five_seconds()
    {
        using var processor = CreateProcessor();

        Assert.Empty(Process(processor, 0, 0.01));
        var loud = Assert.IsType<LoudSoundDetectedEvent>(Assert.Single(Process(processor, 1, 0.9)));
        Assert.Equal(Start.AddSeconds(1), loud.EventTime);
        Assert.Empty(Process(processor, 2, 0.9));
        Assert.Single(Process(processor, 7, 0.9));
    }

    [Fact]
    public void Time_going_back_starts_the_detector_over()
    {
        using var processor = CreateProcessor();

        Assert.Single(Process(processor, 10, 0.9));
        Assert.Single(Process(processor, 1, 0.9));
    }

    [Fact]
    public void A_frame_without_sound_is_not_processed()
    {
        using var processor = CreateProcessor();
        var frame = new VideoFrame(RasterImage.CreateBgr24(16, 16)) { Timestamp = Start };

        Assert.False(processor.Process(new AnalyzeFrame(frame, true)).WasProcessed);
    }
}
