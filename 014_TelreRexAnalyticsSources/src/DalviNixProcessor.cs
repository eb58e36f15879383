/*
 * Runs a loud-sound check on the audio of each analysed frame and turns calculator results above a
 * threshold into at most one event per five-second silence period. Initialize picks up the
 * detector settings, and the sensitivity and level fall back to 0.5 when none are found.
 * ProcessAsync builds or reuses a SoundCalculator for the frame's sample rate and feeds it the
 * samples. The results then go to GetEvents and GetObjects. Between calls the processor keeps the
 * calculator, the last frame time and the last event time, and Reset clears all three. Timing
 * averages over five seconds are exposed as diagnostic properties.
 */
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Analytics.Sources;
using TelreRex.Codec.Audio;

namespace TelreRex.Analytics.Sources;

[AnalyticsProcessor("DalviNix")]
[UsedImplicitly]
public class DalviNixProcessor: IAnalyticsProcessor
{
    public ILogger Logger { get; }

    [CanBeNull]
    private LoudSoundDetectorSettings    _detectorSettings;
    [CanBeNull]
    private SoundCalculator _calculator;
    private DateTime       _prevTime;
    private DateTime       _lastEventTime;

    private readonly TimeAverage           _processingAverage     = new();
    private readonly TimeMovingAverage     _fpsProcessingAverage  = new(TimeSpan.FromSeconds(MeasurementTimeSeconds));
    private readonly DoubleMovingAverage   _timeProcessingAverage = new(TimeSpan.FromSeconds(MeasurementTimeSeconds));
    private const    int                   MeasurementTimeSeconds = 5; // время измерения процессинга

    private static readonly TimeSpan SilencePeriod = TimeSpan.FromSeconds(5);

    private float Sensitivity => _detectorSettings?.Sensitivity ?? .5F; // чувствительность аудио 
    private float Level       => _detectorSettings?.Level       ?? .5F; // уровень срабатывания

    public DalviNixProcessor([NotNull] ILogger<DalviNixProcessor> logger)
    {
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    // 024's pipeline calls a processor in its synchronous form, without a runtime settings updater.
    ProcessorRequirements IAnalyticsProcessor.Initialize(AnalyticsSettings analyticsSettings) => Initialize(analyticsSettings, null);
    /// <summary>
    /// ProcessAsync only ever returns an already completed Task.FromResult, so this blocking wait
    /// returns at once.
    /// </summary>
    AnalyticsProcessorResult IAnalyticsProcessor.Process(AnalyzeFrame frame) => ProcessAsync(frame).GetAwaiter().GetResult();

    public ProcessorRequirements Initialize(AnalyticsSettings analyticsSettings, IRuntimeSettingsUpdater runtimeSettingsUpdater)
    {
        Logger.LogInformation("Initialize analyticsSettings");
        // OfType skips entries of other types. When no LoudSoundDetectorSettings is present the
        // field stays null, and Sensitivity and Level use 0.5.
        _detectorSettings = analyticsSettings.Detectors.OfType<LoudSoundDetectorSettings>().FirstOrDefault();
        return ProcessorRequirements.None;
    }

    [Diagnostic]
    [PublicAPI]
    public TimeSpan AverageProcessingTime => TimeSpan.FromMilliseconds(_timeProcessingAverage.GetValue(DateTime.Now));

    [Diagnostic]
    [PublicAPI]
    public int ProcessedFrameCount => _processingAverage.Count;

    [Diagnostic]
    [PublicAPI]
    public double ProcessedFrameRate => _fpsProcessingAverage.GetRateValue();

    public Task<AnalyticsProcessorResult> ProcessAsync(AnalyzeFrame frame)
    {
        _processingAverage.StartMeasure();
        var          sourceFrameAudio = frame.SourceFrame.Audio;
        // This compares references, so only the shared AudioData.Empty instance is skipped. Any
        // other audio object, even one without samples, goes on to the calculator.
        if (ReferenceEquals(sourceFrameAudio, AudioData.Empty))
            return Task.FromResult(AnalyticsProcessorResult.Empty(frame));

        var calculator = Initialize(frame.SourceFrame);
        var results    = calculator.AddFrame(sourceFrameAudio.Data);
        var events     = GetEvents(results, frame.SourceFrame.Timestamp);
        var objects    = GetObjects(results);

        _processingAverage.EndMeasure();
        _fpsProcessingAverage.Update(DateTime.Now);
        _timeProcessingAverage.Update(_processingAverage.Elapsed.TotalMilliseconds, DateTime.Now);
        return Task.FromResult(new AnalyticsProcessorResult(frame, true, events, objects));
    }


    [NotNull]
    private ISoundCalculator Initialize([NotNull] VideoFrame frame)
    {
        // A timestamp earlier than the previous one (for example 10:00:01 after 10:00:05) clears
        // the calculator and the silence timer, so a fresh calculator is built below.
        if (_prevTime > frame.Timestamp) Reset();
        _prevTime = frame.Timestamp;
        var audioData = frame.Audio;
        int sampleRate = audioData.SampleRate;
        // A new calculator is created on the first frame, after a reset or when the sample rate
        // changes (for example 8000 to 16000). Sensitivity is read only here, so a later settings
        // change takes effect only on rebuild.
        if (_calculator is null || _calculator.SampleRate != sampleRate)
        {
            var inputSound = SoundHelper.GetWindowTime(Sensitivity);
            _calculator = new SoundCalculator(inputSound, sampleRate);
            Logger.LogInformation("Created Calculator");
        }

        // The value written is the length of the sample buffer.
        Logger.LogInformation($"SampleRate {audioData.Data.Length}");
        return _calculator;
    }

    
    [NotNull]
    private IReadOnlyList<AnalyticsObject> GetObjects(IReadOnlyList<float> results)
    {
        // No objects are produced, so every result carries an empty object list.
        return Array.Empty<AnalyticsObject>();
    }

    
    [NotNull]
    private IReadOnlyList<AnalyticsEvent> GetEvents(IReadOnlyList<float> results, DateTime timestamp)
    {
        Logger.LogInformation("GetEvents");

        // _lastEventTime starts at DateTime.MinValue, so the first frame may fire. If the last
        // event was at 12:00:00, frames until 12:00:05 are not checked, and 12:00:05 is checked
        // again.
        bool canCheck = _lastEventTime + SilencePeriod <= timestamp;

        if (canCheck)
            foreach (float result in results)
            {
                // The comparison is strict, so a result equal to Level does not fire. The first
                // result above it yields one event and ends the scan.
                if (result > Level)
                {
                    _lastEventTime = timestamp;

                    return new AnalyticsEvent[]
                           {
                                new LoudSoundDetectedEvent
                                {
                                    EventTime = timestamp
                                }
                           };
                }
            }

        return Array.Empty<AnalyticsEvent>();
    }

    private void Reset()
    {
        _calculator    = null;
        _prevTime      = DateTime.MinValue;
        _lastEventTime = DateTime.MinValue;
    }

    public void Dispose()
    {
        Reset();
        // Clearing the settings makes Sensitivity and Level revert to 0.5 if the instance is used
        // again.
        _detectorSettings = null;
    }
}
