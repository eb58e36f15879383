/*
 * Streams recorded audio to a recording session. Chunks raised by a recording-service subscription
 * are queued in a small bounded channel. A background loop started in the constructor drains the
 * queue, converts each message to the session's codec and sends the pieces one at a time. Any
 * failure other than cancellation ends the loop and goes to the notify callback. Dispose disposes
 * the lifetime whose token the loop observes, then releases the subscription and the session.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using NAudio.Wave;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.Models.AudioRecording;

public class RecordProcess : IDisposable
{
    private const int Capacity = 10;

    private             IAudioRecordingSubscription Recorder         { get; }
    private             IAudioConverter             AudioConverter   { get; }
    private             IRecordingSession           RecordingSession { get; }
    private             Action<Exception>           Notify           { get; }
    private readonly Lifetime                       _lifetime        = new();

    /// <summary>
    /// When ten messages are waiting, a new write evicts the oldest one. A backlog therefore drops
    /// old audio instead of blocking the thread that raises NewAudioChunk.
    /// </summary>
    private readonly Channel<AudioMessage> _messages =
        System.Threading.Channels.Channel.CreateBounded<AudioMessage>(new BoundedChannelOptions(Capacity)
        {
            SingleWriter = true,
            SingleReader = true,
            AllowSynchronousContinuations = false,
            FullMode = BoundedChannelFullMode.DropOldest
        });

    public RecordProcess(IRecordingSession recordingSession, IAudioRecordingService service,
        Action<Exception> notify)
    {
        Notify = notify ?? throw new ArgumentNullException(nameof(notify));
        RecordingSession = recordingSession ?? throw new ArgumentNullException(nameof(recordingSession));
        var streamDescription = RecordingSession.GetAudioDescription();
        AudioConverter = new AudioConverter(streamDescription);
        // The subscription records 8000 Hz mono.
        Recorder = service.CreateSubscription(new WaveFormat(8000, 1));
        Recorder.NewAudioChunk += AudioRecordingSubscription_NewAudioChunk;

        // The same token cancels both the start of the task and the waits inside the loop.
        TaskWatcher.Watch(Task.Run(() => SendAudioAsync(_lifetime.Token), _lifetime.Token),
            "SendAudioAsync failed!");
    }

    private void AudioRecordingSubscription_NewAudioChunk(object sender, AudioMessage audioMessage)
    {
        _messages.Writer.TryWrite(audioMessage);
    }

    private async Task SendAudioAsync(CancellationToken cancellationToken)
    {
        ChannelReader<AudioMessage> reader = _messages.Reader;
        try
        {
            // The inner loop drains everything available before waiting again, and each send is
            // awaited in turn, so chunks reach the session in queue order.
            while (await reader.WaitToReadAsync(cancellationToken).ConfigureAwait(false))
                while (reader.TryRead(out AudioMessage? audioMessage))
                    await ConvertAsync(audioMessage, cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
        catch (TimeoutException e)
        {
            Notify?.Invoke(e);
        }
        catch (Exception e)
        {
            // After a reported failure the loop does not restart; later chunks are only queued,
            // and the oldest are dropped.
            Notify?.Invoke(e);
        }
    }

    private async Task ConvertAsync(AudioMessage audioMessage, CancellationToken cancellationToken)
    {
        foreach (byte[] audio in AudioConverter.Convert(audioMessage))
            await SendAsync(audio, cancellationToken).ConfigureAwait(false);
    }

    private Task SendAsync(byte[] data, CancellationToken cancellationToken) =>
        RecordingSession.SendAudioAsync(data, cancellationToken);

    public void Dispose()
    {
        _lifetime.Dispose();
        // The handler is unhooked before the recorder is disposed, so no new message is queued for
        // the stopped loop.
        Recorder.NewAudioChunk -= AudioRecordingSubscription_NewAudioChunk;
        Recorder.Dispose();
        RecordingSession.Dispose();
    }
}
