using System.Reflection;
using TelreRex.Archive;
using Xunit;

namespace TelreRex.Tests;

public class ArchiveTests
{
    [Fact]
    public async Task Lists_the_recorded_days_and_plays_the_archive_from_a_time()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var archive = new TelreRexArchiveSubscription(server.Archive, isExport: false);
        await archive.ConnectAsync(StandIn.Timeout);
        var frames = new List<MediaPacket>();
        archive.NewMedia += (_, packet) => { lock (frames) frames.Add(packet); };

        var day = new DateTime(2025, 3, 4);
        var settings = new PlaybackSettings(archive) { Position = day.AddHours(10).AddMinutes(1) };
        settings.Channels[0].IsPlayRecord = true;
        var daysReceived = new TaskCompletionSource();
        archive.Records.DaysChanged += (_, _) => daysReceived.TrySetResult();
        await archive.ApplyPlaybackSettingsAsync(settings, StandIn.Timeout);
        await daysReceived.Task.WaitAsync(TimeSpan.FromSeconds(10));

        var range = new TimeRange(day, day.AddHours(23));
        var days = await archive.Records.GetRecordsAsync(0, range, RecordsDetalization.DaysList, StandIn.Timeout);
        Assert.Equal(day, Assert.Single(days).BeginTime);
        var records = await archive.Records.GetRecordsAsync(0, range, RecordsDetalization.TimeIntervals, StandIn.Timeout);
        var record = Assert.Single(records);
        Assert.Equal(day.AddHours(10), record.BeginTime);
        Assert.Equal(day.AddHours(10).AddMinutes(5), record.EndTime);

        settings.Direction = ArchivePlayDirection.Forward;
        await archive.ApplyPlaybackSettingsAsync(settings, StandIn.Timeout);

        await StandIn.WaitFor(() => { lock (frames) return frames.Count >= 5; });
        lock (frames)
        {
            Assert.All(frames, frame => Assert.Equal(0, frame.ChannelID));
            Assert.All(frames, frame => Assert.InRange(frame.Timestamp, settings.Position, day.AddHours(10).AddMinutes(5)));
        }

        archive.Close();
        server.Close();
    }

    [Fact]
    public async Task A_channel_s_days_list_skips_the_days_on_which_only_another_channel_recorded()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var archive = new TelreRexArchiveSubscription(server.Archive, isExport: false);
        await archive.ConnectAsync(StandIn.Timeout);
        var day = new DateTime(2025, 3, 4);
        var settings = new PlaybackSettings(archive) { Position = day.AddHours(10) };
        settings.Channels[0].IsPlayRecord = settings.Channels[1].IsPlayRecord = true;
        await archive.ApplyPlaybackSettingsAsync(settings, StandIn.Timeout);

        var days = await archive.Records.GetRecordsAsync(0, new TimeRange(day, day.AddDays(1).AddHours(23)), RecordsDetalization.DaysList, StandIn.Timeout);

        Assert.Equal(day, Assert.Single(days).BeginTime);
        archive.Close();
        server.Close();
    }

    private static DailyRecords Day(DateTime day, Func<DateTime, int, CancellationToken, Task> acquireDay)
    {
        var mask = new TelreRexMask(new bool[16]);
        return new DailyRecords(new StorageItemRecord(day, day.AddHours(1), mask, mask, mask, mask, MiscMask.None, 0), default, () => default,
            acquireDay, (_, _) => Task.CompletedTask, _ => true, () => true);
    }

    [Fact]
    public async Task A_failed_day_request_leaves_no_later_request_waiting()
    {
        var day = new DateTime(2025, 3, 4);
        var sends = 0;
        var records = Day(day, (_, _, _) => { sends++; return Task.FromException(new IOException()); });

        for (var i = 0; i < 2; i++)
            await Assert.ThrowsAsync<IOException>(() => records.GetRecordsAsync(0, new TimeRange(day, day.AddHours(1)), RecordsDetalization.TimeIntervals, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(5)));
        Assert.Equal(2, sends);
    }

    [Fact]
    public async Task A_caller_that_cancels_does_not_cancel_another_caller_s_day_request()
    {
        var day = new DateTime(2025, 3, 4);
        var sends = 0;
        var records = Day(day, (_, _, _) => { sends++; return Task.CompletedTask; });
        using var first = new CancellationTokenSource();
        var range = new TimeRange(day, day.AddHours(1));

        var cancelled = records.GetRecordsAsync(0, range, RecordsDetalization.TimeIntervals, first.Token);
        var kept = records.GetRecordsAsync(0, range, RecordsDetalization.TimeIntervals, CancellationToken.None);
        first.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
        records.UpdateRecords([], default);

        await kept.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(2, sends);
    }

    private static RecordsMap Map() => new((_, _, _) => Task.CompletedTask, (_, _) => Task.CompletedTask, () => default, _ => true, () => true);

    [Fact]
    public void An_empty_list_for_a_cached_day_reports_the_whole_day_changed()
    {
        var map = Map();
        var day = new DateTime(2025, 3, 4);
        var mask = TelreRexMask.Create((ushort)1);
        var filter = new StorageFilter { CameraMask = mask };
        map.UpdateRecordsForADay(day, [new StorageItemRecord(day.AddHours(10), day.AddHours(11), mask, mask, mask, mask, MiscMask.None, 0)], filter);
        var changes = new List<TimeRange>();
        map.RecordsChanged += (_, range) => changes.Add(range);

        Assert.True(map.UpdateRecordsForADay(day, [], filter));
        Assert.Equal(new TimeRange(day, day.AddDays(1).AddSeconds(-1)), Assert.Single(changes));
    }

    [Fact]
    public async Task A_days_list_that_comes_while_the_caller_cancels_does_not_hang()
    {
        var map = Map();
        using var cancel = new CancellationTokenSource();
        var day = new DateTime(2025, 3, 4);
        var summary = map.GetSummaryAsync(new TimeRange(day, day.AddHours(1)), RecordsDetalization.DaysList, cancel.Token);

        // The days list holds the request lock when the cancellation's callback starts.
        var requestLock = typeof(RecordsMap).GetField("_daysListTaskSyncRoot", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(map)!;
        var canceller = new Thread(cancel.Cancel) { IsBackground = true };
        var daysList = new Thread(() =>
        {
            lock (requestLock)
            {
                canceller.Start();
                while ((canceller.ThreadState & ThreadState.WaitSleepJoin) == 0)
                    Thread.Yield();
                map.UpdateDaysList([], default);
            }
        }) { IsBackground = true };
        daysList.Start();

        Assert.True(daysList.Join(TimeSpan.FromSeconds(5)));
        Assert.Empty(await summary.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task A_days_request_with_a_cancelled_token_is_cancelled()
    {
        using var cancel = new CancellationTokenSource();
        cancel.Cancel();
        var day = new DateTime(2025, 3, 4);

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Map().GetSummaryAsync(new TimeRange(day, day.AddHours(1)), RecordsDetalization.DaysList, cancel.Token));
    }
}
