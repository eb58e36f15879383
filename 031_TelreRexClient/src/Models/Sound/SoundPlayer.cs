/*
 * Plays MP3 and WAV sound files through NAudio, either at once or through a background queue that
 * throttles repeats. EnqueueToPlay admits a file only if that file has not been admitted within
 * the larger of its duration and 5 s. A worker loop started by the constructor polls the queue,
 * drops entries older than 15 s, and plays one file at a time to completion. PlayDirectly skips
 * both the throttle and the queue. Dispose releases the lifetime whose token the worker and
 * playbacks observe, then empties the queue and the repeat timers.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using NAudio.Wave;
using TelreRex.UICommon;

namespace TelreRex.Client.Models.Sound;

public class SoundPlayer : IDisposable
{
    private static readonly TimeSpan DefaultDelay = TimeSpan.FromSeconds(5);

    private Task? _playSoundTask;
    private readonly ConcurrentQueue<SoundItem> _playSoundQueue = new();
    /// <summary>
    /// One stopwatch per SoundFile, keyed by SoundFile equality, measuring the time since that file
    /// was last admitted to the queue.
    /// </summary>
    private readonly ConcurrentDictionary<SoundFile, Stopwatch> _soundLastPlay = new();

    private readonly Lifetime _lifeTime = new Lifetime();
    /// <summary>
    /// Serialises EnqueueToPlay, so that for concurrent callers NeedPlay's read-and-restart of a
    /// stopwatch and the enqueue happen as one step.
    /// </summary>
    private readonly object _soundQueueLocker = new();

    public SoundPlayer()
    {
        _playSoundTask = Task.Run(() => PlaySoundWorkFunc(_lifeTime.Token), _lifeTime.Token);
    }

    public void PlayDirectly(SoundFile soundFile)
    {
        // Starts playback without awaiting it, so the call returns at once and the sound may
        // overlap a queued one; errors are absorbed inside PlaySoundInternalAsync.
        PlaySoundInternalAsync(soundFile, _lifeTime.Token).GetAwaiter();
    }

    public void EnqueueToPlay(SoundFile soundFile)
    {
        lock (_soundQueueLocker)
        {
            if (NeedPlay(soundFile))
            {
                _playSoundQueue.Enqueue(new SoundItem(soundFile));
            }
        }
    }

    private async Task PlaySoundWorkFunc(CancellationToken cancellationToken)
    {
        while (true)
        {
            try
            {
                // Waits for the next current item, then awaits its full playback before looping,
                // so queued sounds never overlap each other.
                await PlaySoundInternalAsync(await GetNextSoundAsync(cancellationToken).ConfigureAwait(false), cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation reaches this point from the queue wait, since playback absorbs its
                // own, and it ends the loop; any other exception is ignored and the loop moves on
                // to the next item.
                break;
            }
            catch (Exception)
            {
            }
        }
    }

    private async Task<SoundFile> GetNextSoundAsync(CancellationToken cancellationToken)
    {
        SoundItem soundItem;
        while (true)
        {
            // Polls every 10 ms while the queue is empty; the delay throws on cancellation, which
            // is how an idle worker stops.
            if (!_playSoundQueue.TryDequeue(out soundItem))
            {
                await Task.Delay(10, cancellationToken).ConfigureAwait(false);
                continue;
            }

            // Items enqueued more than 15 s ago are discarded, so a backlog built up during long
            // sounds does not play stale alerts.
            if (soundItem.IsActual)
            {
                break;
            }
        }

        return soundItem.SoundFile;
    }

    private static WaveStream LoadMp3(SoundFile soundFile)
    {
        return new Mp3FileReader(soundFile.CreateStream());
    }

    private static WaveStream LoadWav(SoundFile soundFile)
    {
        var reader = new WaveFileReader(soundFile.CreateStream());
        // Converts the WAV data to PCM, so that WAV files in other encodings can be handed to the
        // output device.
        return WaveFormatConversionStream.CreatePcmStream(reader);
    }

    private bool NeedPlay(SoundFile soundFile)
    {
        // A new stopwatch is not running, so a file's first request is admitted and starts its
        // timer. Example: a 2 s file gets a 5 s window; a repeat at 3 s is refused, and one at 6 s
        // is admitted and restarts the timer.
        var soundPlayTime = _soundLastPlay.GetOrAdd(soundFile, _ => new Stopwatch());
        if (!soundPlayTime.IsRunning)
        {
            soundPlayTime.Restart();
            return true;
        }

        var timeSincePlay = soundPlayTime.Elapsed;

        var soundDelay = GetDelayForSound(soundFile);
        // The timer restarts only on admission, so refused repeats do not extend the quiet period.
        if (timeSincePlay <= soundDelay)
        {
            return false;
        }

        soundPlayTime.Restart();
        return true;
    }

    private static async Task PlaySoundInternalAsync(SoundFile soundFile, CancellationToken cancellationToken)
    {
        try
        {
            using var reader = GetWaveStream(soundFile);
            if (reader is null)
            {
                // Formats other than MP3 and WAV produce no stream and are skipped without
                // playing.
                return;
            }

            using var soundDevice = new WaveOutEvent();
            soundDevice.Init(reader);

            soundDevice.Play();

            // Waits for the file's stated duration, then polls each millisecond until the device
            // reports Stopped, which covers playback that runs past Duration.
            await Task.Delay(soundFile.Duration, cancellationToken).ConfigureAwait(false);

            while (soundDevice.PlaybackState != PlaybackState.Stopped)
            {
                await Task.Delay(1, cancellationToken).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
        }
    }

    private static WaveStream? GetWaveStream(SoundFile soundFile)
    {
        if (soundFile.IsMp3())
        {
            return LoadMp3(soundFile);
        }

        if (soundFile.IsWav())
        {
            return LoadWav(soundFile);
        }

        return null;
    }

    private static TimeSpan GetDelayForSound(SoundFile soundFile)
    {
        // The repeat window is never shorter than 5 s and never shorter than the sound itself; for
        // example, a 12 s file gets a 12 s window.
        return Max(soundFile.Duration, DefaultDelay);
    }

    private static TimeSpan Max(TimeSpan t1, TimeSpan t2)
    {
        return new TimeSpan(Math.Max(t1.Ticks, t2.Ticks));
    }

    [Conditional("DEBUG")]
    private static void Log(string message)
    {
    }

    public void Dispose()
    {
        _lifeTime.Dispose();
        // Pending items and the per-file timers are dropped along with the worker's token.
        _playSoundTask = null;

        while (_playSoundQueue.TryDequeue(out _)) ;
        _soundLastPlay.Clear();
    }

    private class SoundItem
    {
        public SoundItem(SoundFile soundFile)
        {
            SoundFile = soundFile;
        }

        public SoundFile SoundFile { get; }

        private readonly Stopwatch _time = Stopwatch.StartNew();
        /// <summary>
        /// A fixed 15 s freshness limit, measured from construction of the item, that is, from when
        /// it was enqueued.
        /// </summary>
        private static readonly TimeSpan EventIsActualFor = TimeSpan.FromSeconds(15);

        public bool IsActual => _time.Elapsed < EventIsActualFor;
    }
}
