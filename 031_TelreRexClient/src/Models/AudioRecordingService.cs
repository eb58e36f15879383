/*
 * Captures audio-input audio with an NAudio WaveInEvent only while at least one subscription is
 * open. Each recorded buffer is wrapped as a PCM AudioMessage and written to a small bounded
 * channel. A background task, started in the constructor, drains the channel and hands every chunk
 * to each subscription's NewAudioChunk event. The subscriber list is replaced under a lock on
 * every change, so the distribution loop can read it without locking. The first subscription
 * starts the recorder and disposing the last one stops it. CanRecord follows whether any capture
 * device is present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using NAudio.Wave;
using TelreRex.Client.SDK;
using TelreRex.Play;
using TelreRex.Play.Audio;
using TelreRex.Play.Decoding;
using TelreRex.UICommon;

namespace TelreRex.Client.Models;

// The player's codec names, not the server protocol's AudioCodecType of namespace TelreRex.
using AudioCodecType = TelreRex.Play.Decoding.AudioCodecType;

public class AudioRecordingService : NotifyObject, IAudioRecordingService, INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Handle given to callers. Disposing it removes it from the service, and removing the last one
    /// stops the recorder.
    /// </summary>
    private class AudioRecordingSubscription : IAudioRecordingSubscription
    {
        private readonly Action<AudioRecordingSubscription> _removeSubscriber;

        public AudioRecordingSubscription(Action<AudioRecordingSubscription> removeSubscriber)
        {
            _removeSubscriber = removeSubscriber ?? throw new ArgumentNullException(nameof(removeSubscriber));
        }

        public event EventHandler<AudioMessage>? NewAudioChunk;

        internal void OnNewAudioChunk(AudioMessage msg)
        {
            try
            {
                // Handler exceptions are swallowed, so one failing subscriber neither stops
                // delivery to the others nor ends the distribution loop.
                NewAudioChunk?.Invoke(this, msg);
            }
            catch (Exception)
            {
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            _removeSubscriber(this);
        }

        #endregion
    }


    /// <summary>
    /// At most 10 chunks wait in the channel. When it is full, the oldest unread chunk is
    /// discarded, so the recording callback never blocks.
    /// </summary>
    private const int Capacity = 10;


    private bool _canRecord;

    private IWaveIn? Recorder { get; set; }
    private AudioDeviceNotification? AudioDeviceNotification { get; }

    public bool CanRecord
    {
        get => _canRecord;
        private set => SetProperty(ref _canRecord, value);
    }

    private Channel<AudioMessage> Chunks { get; } = System.Threading.Channels.Channel.CreateBounded<AudioMessage>(
        new BoundedChannelOptions(Capacity)
        {
            SingleReader = true,
            SingleWriter = true,
            AllowSynchronousContinuations = false,
            FullMode = BoundedChannelFullMode.DropOldest
        });


    private readonly object _syncRoot = new();
    /// <summary>
    /// Copy-on-write list: it is replaced under _syncRoot and read without a lock by
    /// DistributeAudioAsync, which therefore always iterates a consistent snapshot.
    /// </summary>
    private IReadOnlyList<AudioRecordingSubscription> _subscribers = Array.Empty<AudioRecordingSubscription>();
    private readonly Lifetime _lifetime = new();

    public AudioRecordingService()
    {
        try
        {
            // If device notifications can't be set up, CheckRecord falls back to a one-time device
            // count, and CanRecord is not refreshed afterwards.
            AudioDeviceNotification = new AudioDeviceNotification();
            AudioDeviceNotification.CaptureDevicesCountChanged += AudioDeviceNotification_CaptureDevicesCountChanged;
        }
        catch (Exception)
        {
        }

        CheckRecord();

        // Runs for the whole life of the service and waits idle while no chunks arrive.
        TaskWatcher.Watch(Task.Run(() => DistributeAudioAsync(_lifetime.Token), _lifetime.Token),
            "DistributeAudioAsync failed!");
    }

    private void AudioDeviceNotification_CaptureDevicesCountChanged(object? sender, EventArgs eventArgs)
    {
        CheckRecord();
    }

    private void CheckRecord()
    {
        if (AudioDeviceNotification != null)
        {
            CanRecord = AudioDeviceNotification.CaptureDevicesCount > 0;
            return;
        }

        try
        {
            CanRecord = WaveInEvent.DeviceCount > 0;
        }
        catch (Exception)
        {
            CanRecord = false;
        }
    }

    private async Task DistributeAudioAsync(CancellationToken cancellationToken)
    {
        var reader = Chunks.Reader;
        // Ends when the writer has been completed and the channel drained, or when the token is
        // cancelled.
        while (await reader.WaitToReadAsync(cancellationToken).ConfigureAwait(false))
        {
            while (reader.TryRead(out var msg))
            {
                foreach (var subscriber in _subscribers)
                {
                    subscriber.OnNewAudioChunk(msg);
                }
            }
        }
    }

    private void Recorder_DataAvailable(object? sender, WaveInEventArgs e)
    {
        var source = (IWaveIn) sender!;
        var audioMessage = new AudioMessage
        {
            Data = FrameDataFactory.FromBytes(e.Buffer, 0, e.BytesRecorded),
            AudioCodecType = AudioCodecType.Pcm,
            SampleRate = source.WaveFormat.SampleRate,
            Timestamp = DateTime.Now,
        };
        // Never waits. When the channel is full the oldest chunk is evicted, and once Dispose has
        // completed the writer the write is refused.
        Chunks.Writer.TryWrite(audioMessage);
    }

    public IAudioRecordingSubscription CreateSubscription(WaveFormat waveFormat)
    {
        if (waveFormat == null)
        {
            throw new ArgumentNullException(nameof(waveFormat));
        }

        lock (_syncRoot)
        {
            // Only the first subscriber's format opens the recorder; later subscribers share the
            // running recorder whatever format they pass.
            if (_subscribers.Count < 1)
            {
                CreateRecorder(waveFormat);
            }

            var newSubscriber = new AudioRecordingSubscription(RemoveSubscriber);
            _subscribers = new List<AudioRecordingSubscription>(_subscribers)
            {
                newSubscriber
            };
            return newSubscriber;
        }
    }

    private void RemoveSubscriber(AudioRecordingSubscription subscriber)
    {
        lock (_syncRoot)
        {
            var newSubscribers = new List<AudioRecordingSubscription>(_subscribers);
            // Removing an unknown or already-removed subscriber leaves the list unchanged. If the
            // list is then empty, CloseRecorder returns at once when no recorder exists.
            newSubscribers.Remove(subscriber);
            _subscribers = newSubscribers;
            if (_subscribers.Count == 0)
            {
                CloseRecorder();
            }
        }
    }

    private void CreateRecorder(WaveFormat waveFormat)
    {
        Recorder = new WaveInEvent {WaveFormat = waveFormat};
        Recorder.DataAvailable += Recorder_DataAvailable;
        Recorder.StartRecording();
    }

    private void CloseRecorder()
    {
        if (Recorder is null)
        {
            return;
        }

        // Unhooked before stopping, so no chunk is queued from a recorder that is being torn down.
        Recorder.DataAvailable -= Recorder_DataAvailable;
        Recorder.StopRecording();
        Recorder.Dispose();
        Recorder = null;
    }

    #region IDisposable Members

    public void Dispose()
    {
        if (AudioDeviceNotification != null)
        {
            AudioDeviceNotification.CaptureDevicesCountChanged -= AudioDeviceNotification_CaptureDevicesCountChanged;
            AudioDeviceNotification.Dispose();
        }

        CloseRecorder();
        // Completing the writer lets the distribution loop finish after draining; the lifetime,
        // whose token started that loop, is disposed last.
        Chunks.Writer.TryComplete();
        _lifetime.Dispose();
    }

    #endregion
}
