using System.ComponentModel;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Archive;
using TelreRex.Client.ViewModels;
using TelreRex.Codec;
using TelreRex.EventFeed.Tests;
using TelreRex.Export;
using TelreRex.Play;
using TelreRex.Play.Video;
using TelreRex.UICommon.Collections;
using Xunit;
using TimeRange = TelreRex.Enterprise.Domain.Shared.TimeRange;

namespace TelreRex.Client.Tests;

/// <summary>
/// The archive cell's timeline draws its player controls' TimelineRecords.Records, read when the
/// controls take new records (their range) and followed in between.
/// </summary>
public class TimelineRecordsTests
{
    [Fact]
    public async Task Records_added_to_the_players_source_appear_in_what_the_timeline_reads()
    {
        var source = new SummarizedRecordsSource(new ErrorsContainer());
        var controls = new PlayerControlsViewModel(new Player(source), null!, new DispatcherService(), new ViewModelFactory(null!), new Security());
        var rangeRead = new TaskCompletionSource();
        controls.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(controls.TimelineRecords)) rangeRead.TrySetResult(); };
        await rangeRead.Task.WaitAsync(TimeSpan.FromSeconds(10));
        var timeline = controls.TimelineRecords!.Records;
        Assert.Empty(timeline);

        var record = new RecordInterval(DateTime.Now.AddHours(-1), DateTime.Now.AddMinutes(-50), RecordingContent.Motion);
        source.Add(new ChannelRecords(record));

        Assert.Equal([record], timeline);
    }

    /// <summary>
    /// The export of an archive channel with its sound: the export adapter hands each PCM sound
    /// packet to the exporter once, as PCM, and ends the stream with the error of a packet it
    /// cannot take.
    /// </summary>
    [Fact]
    public async Task The_export_of_an_archive_channel_takes_its_pcm_sound()
    {
        var packet = new AudioMessage { ChannelID = 1, Timestamp = DateTime.Now, SampleRate = 8000, Data = new SafeNativeMemoryHandle(320),
            AudioCodecType = TelreRex.Play.Decoding.AudioCodecType.PCM };
        var managed = new AudioMessage { ChannelID = 1, Timestamp = DateTime.Now, SampleRate = 8000, Data = new SoHArray(new byte[320]),
            AudioCodecType = TelreRex.Play.Decoding.AudioCodecType.PCM };
        var sent = 0;
        var archive = Fake<IArchiveInteraction>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["add_EndOfRecording"] = _ => null, ["remove_EndOfRecording"] = _ => null, ["add_Disconnected"] = _ => null, ["remove_Disconnected"] = _ => null,
            ["ConnectAsync"] = _ => Task.FromResult(Fake<IConnectionReport>.Of(new Dictionary<string, Func<object?[], object?>> { ["get_IsSuccess"] = _ => true })),
            ["EnableChannelAsync"] = _ => Task.FromResult(true), ["SetAudioModeAsync"] = _ => Task.CompletedTask,
            ["SetAnalyticsPlayModeAsync"] = _ => Task.CompletedTask, ["PlayFromPositionAsync"] = _ => Task.CompletedTask,
            ["TryPeekFrameAsync"] = a => Interlocked.Increment(ref sent) <= 2 ? Task.FromResult<ChannelMessage?>(packet)
                : Task.Delay(-1, (CancellationToken)a[2]!).ContinueWith(_ => (ChannelMessage?)null),
            ["TryTakeFrameAsync"] = _ => Task.FromResult<ChannelMessage?>(sent == 1 ? packet : managed), ["Dispose"] = _ => null
        });
        using var source = new ArchiveSourceExportAdapter(archive, 1, "Entrance", "Gate");

        await source.Start(packet.Timestamp, true, false, CancellationToken.None);

        var message = await source.VideoStream.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(CodecType.PCM, Assert.IsAssignableFrom<IExportAudioMessage>(message).AudioCodecType);
        await Assert.ThrowsAsync<ArgumentNullException>(() => source.VideoStream.Completion.WaitAsync(TimeSpan.FromSeconds(5)));
        Assert.False(source.VideoStream.TryRead(out _));
    }

    private sealed class ChannelRecords(RecordInterval record) : IRecordsSource
    {
        public bool IsConnected => true;
        public IDiagnostic Diagnostic { get; } = new ErrorsContainer();
        public IReadOnlyObservableCollection<DateTime> Days { get; } = new AdvancedObservableCollection<DateTime>();
        public IStorageRecords GetRecordsObservable(TimeRange range) => new StorageRecords(range, [record]);
        public Task<IReadOnlyList<RecordInterval>> GetRecordsSnapshotAsync(TimeRange range, CancellationToken cancellationToken) => Task.FromResult<IReadOnlyList<RecordInterval>>([record]);
        public Task<bool> HasRecordsAtAsync(DateTime time, CancellationToken cancellationToken) => Task.FromResult(true);
        public void Dispose() { }
    }

    private sealed class Player(IRecordsSource records) : IPlayerModel
    {
        public event PropertyChangedEventHandler? PropertyChanged { add { } remove { } }
        public DateTime Position => DateTime.MinValue;
        public float Speed => 1;
        public int SkipSeconds => -1;
        public bool IsAlarmPlaying => false;
        public bool CanAlarmPlay => false;
        public bool IsPlaying => false;
        public bool IsForwardDirection => true;
        public IRecordsSource RecordsSource => records;
        public void SetSkipSeconds(int skipSecondsValue) { }
        public void SetSpeed(float speed) { }
        public void SetAlarmPlaying(bool value) { }
        public void ResetPosition() { }
        public void RewindToPosition(DateTime position) { }
        public void Play() { }
        public void PlayBackward() { }
        public void Pause() { }
        public void FrameBackward() { }
        public void FrameForward() { }
    }

    private sealed class Security : ISecurityService
    {
        public bool CanExportSnapshots => true;
        public bool CanExportVideo => true;
        public bool CanExportReport => true;
        public bool CanEditProfile => true;
        public bool CanLogin => true;
        public bool NeedWatermark => false;
        public bool BlockTabConnections => false;
        public void Dispose() { }
    }
}
