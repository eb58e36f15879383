/*
 * Hands out one primary audio stream and per-subchannel secondary streams built by the
 * constructor's factory, keeping all of them at one sample rate. A primary request reuses the
 * current primary at the same rate; otherwise it replaces the primary and drops secondaries at
 * other rates. A secondary request succeeds only when the primary is absent or matches its rate.
 * Map changes happen under _syncRoot, and ActiveStreams is then replaced by a freshly built list.
 * ActiveStreamsChanged is raised in finally, after the lock is released, and only when the set of
 * streams changed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using TelreRex.Play.Video;

namespace TelreRex.Play.Audio;

public class AudioStreamsDispatcher : IDisposable
{
    /// <summary>
    /// Keyed by subChannelId; each entry holds that subchannel's stream.
    /// </summary>
    private readonly Dictionary<int, IAudioStream> _secondaryStreams = new Dictionary<int, IAudioStream>();
    [CanBeNull] private IAudioStream _primaryStream;
    private readonly Func<int, IAudioStream> _createAudioStream;
    private readonly object _syncRoot = new object();

    public AudioStreamsDispatcher([NotNull] Func<int, IAudioStream> createAudioStream)
    {
        _createAudioStream = createAudioStream ?? throw new ArgumentNullException(nameof(createAudioStream));
    }

    /// <summary>
    /// Primary first when present, then secondaries. It is replaced with a new list on each change
    /// rather than modified.
    /// </summary>
    public IReadOnlyList<IAudioStream> ActiveStreams { get; private set; } = Array.Empty<IAudioStream>();

    /// <summary>
    /// Only buffers are cleared; registered streams and event subscribers stay in place.
    /// </summary>
    public void Dispose()
    {
        ClearBuffers();
    }

    public event EventHandler ActiveStreamsChanged;

    public IAudioStream AcquirePrimaryStream(int sampleRate)
    {
        // Set inside the lock but acted on in finally, so subscribers run without _syncRoot held.
        bool shouldRaiseChanged = false;

        try
        {
            lock (_syncRoot)
            {
                if (_primaryStream != null)
                {
                    // The same rate returns the existing stream with no event raised.
                    if (_primaryStream.WaveFormat.SampleRate == sampleRate)
                    {
                        return _primaryStream;                        
                    }

                    // For example, a primary at 8000 Hz requested at 16000 Hz is cleared, dropped
                    // and recreated at 16000.
                    _primaryStream.ClearBuffer();
                    _primaryStream = null;
                }

                _primaryStream = _createAudioStream(sampleRate);
                // Secondaries at any other rate are cleared and removed, so afterwards every
                // remaining stream shares the primary's rate.
                EnsureSecondaryStreamsHaveSampleRate(sampleRate);
                shouldRaiseChanged = true;
                ActiveStreams = GetActiveStreams();
                return _primaryStream;
            }
        }
        finally
        {
            if (shouldRaiseChanged)
            {
                ActiveStreamsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// При каждом поиске по архиву может меняться sampleRate. После того как зазвучит primary, secondary должны синхронизироваться с ним.
    private void EnsureSecondaryStreamsHaveSampleRate(int sampleRate)
    {
        List<int> secondaryStreamsToRemove = new List<int>();
        
        foreach (var pair in _secondaryStreams)
        {
            var secondaryStream = pair.Value;
            if (secondaryStream.WaveFormat.SampleRate != sampleRate)
            {
                secondaryStream.ClearBuffer();
                secondaryStreamsToRemove.Add(pair.Key);
            }
        }

        foreach (var streamToRemove in secondaryStreamsToRemove)
        {
            _secondaryStreams.Remove(streamToRemove);
        }
    }

    /// Other subChannels streams could come and go during playback.
    /// We start playing streams, who has subChannelId != 0 only if primary stream is absent
    /// or has the same SampleRate as the secondary stream.
    public IAudioStream AcquireSecondaryStream(int subChannelId, int sampleRate)
    {
        bool shouldRaiseChanged = false;

        try
        {
            lock (_syncRoot)
            {
                // For example, a primary at 8000 Hz with a request at 16000 Hz makes this false.
                bool primaryStreamAbsentOrCompatible = _primaryStream == null || _primaryStream.WaveFormat.SampleRate == sampleRate;

                if (_secondaryStreams.TryGetValue(subChannelId, out var secondaryStream))
                {
                    // An existing secondary that conflicts with the primary is removed and null
                    // returned, with the event raised.
                    if (!primaryStreamAbsentOrCompatible)
                    {
                        secondaryStream.ClearBuffer();
                        _secondaryStreams.Remove(subChannelId);
                        shouldRaiseChanged = true;
                        ActiveStreams = GetActiveStreams();
                        return null;
                    }

                    if (secondaryStream.WaveFormat.SampleRate == sampleRate)
                    {
                        return secondaryStream;
                    }

                    // The subchannel's rate changed, so the stream is cleared here and recreated
                    // below.
                    secondaryStream.ClearBuffer();
                    _secondaryStreams.Remove(subChannelId);
                }

                if (primaryStreamAbsentOrCompatible)
                {
                    secondaryStream = _createAudioStream(sampleRate);
                    _secondaryStreams.Add(subChannelId, secondaryStream);
                    shouldRaiseChanged = true;
                    ActiveStreams = GetActiveStreams();
                }

                // When the primary conflicts and no stream existed, this is the null from
                // TryGetValue, returned without raising the event.
                return secondaryStream;
            }
        }
        finally
        {
            if (shouldRaiseChanged)
            {
                ActiveStreamsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    private IReadOnlyList<IAudioStream> GetActiveStreams()
    {
        List<IAudioStream> activeStreams = new List<IAudioStream>();
        
        if (_primaryStream != null)
        {
            activeStreams.Add(_primaryStream);
        }
        
        activeStreams.AddRange(_secondaryStreams.Values);

        return activeStreams;
    }

    public void ClearBuffers()
    {
        lock (_syncRoot)
        {
            // Drops buffered audio only; every stream stays registered.
            _primaryStream?.ClearBuffer();
            
            foreach (var secondaryStream in _secondaryStreams.Values)
            {
                secondaryStream.ClearBuffer();
            }
        }
    }
}
