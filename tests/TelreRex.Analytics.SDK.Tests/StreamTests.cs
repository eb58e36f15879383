using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TelreRex.Analytics.SDK.Events;
using Xunit;

namespace TelreRex.Analytics.SDK.Tests;

public class StreamTests : ServerTests
{
    private async Task WaitUntilAsync(Func<bool> condition)
    {
        while (!condition())
            await Task.Delay(20, Timeout);
    }

    [Fact]
    public async Task TheEventStreamDeliversEventsTheirImagesAndAlarmsUntilItBreaks()
    {
        var service = await ConnectAsync();
        var reader = new EventsStreamReader(BaseUri, service.GetBearer()!, new EventsStreamFilter());
        var events = new ConcurrentQueue<AnalyticsEvent>();
        var images = new ConcurrentQueue<EventImage>();
        var alarms = new ConcurrentQueue<AlarmEvent>();
        reader.EventReceived += (_, e) => events.Enqueue(e);
        reader.EventImageReceived += (_, i) => images.Enqueue(i);
        reader.AlarmEventReceived += (_, a) => alarms.Enqueue(a);
        var reading = reader.StartAsync(Timeout);
        await WaitUntilAsync(() => Server.OpenStreams == 1);

        Server.PublishEvent("analytics", new JObject { ["event"] = "MotionDetected", ["id"] = "e1", ["channel"] = 2, ["timestamp"] = DateTime.UtcNow, ["image"] = "i1" });
        Server.Publish("image/jpeg", new byte[] { 0xFF, 0xD8, 0x01, 0x0D, 0x0A, 0xFF, 0xD9 }, ("image", "i1"));
        Server.PublishEvent("alarm", new JObject { ["event_type"] = "code", ["id"] = "a1", ["timestamp"] = DateTime.UtcNow, ["alarm_code"] = new JObject { ["Id"] = "c1", ["Name"] = "Пропуск", ["CodeValue"] = "42" } });
        await WaitUntilAsync(() => alarms.Count == 1);
        Server.CutStreams();
        var broken = await Record.ExceptionAsync(() => reading);

        Assert.Equal("i1", Assert.IsType<MotionDetectedEvent>(Assert.Single(events)).ImageID);
        var image = Assert.Single(images);
        Assert.Equal("i1", image.EventImageID);
        Assert.Equal(new byte[] { 0xFF, 0xD8, 0x01, 0x0D, 0x0A, 0xFF, 0xD9 }, image.Data.ToArray());
        Assert.Equal("42", Assert.IsType<CodeAlarmEvent>(Assert.Single(alarms)).AlarmCode.CodeValue);
        Assert.IsAssignableFrom<IOException>(broken);
    }

    [Fact]
    public async Task DetectorFramesAndSettingsPushesArriveOverTheirWebSockets()
    {
        var service = await ConnectAsync();
        using var frames = new WebSocketReader(BaseUri, service.GetBearer()!);
        using var settings = new ServerSettingsWebSocketReader(BaseUri, service.GetBearer()!);
        var received = new ConcurrentQueue<FrameResponseObject>();
        var pushes = new ConcurrentQueue<BaseServerSettingsResponse>();
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(Timeout);
        var readingFrames = frames.ReadAsync(3, null, received.Enqueue, stop.Token);
        var readingSettings = settings.ReadAsync(pushes.Enqueue, stop.Token);
        await WaitUntilAsync(() => Server.OpenStreams == 2);

        Server.PublishFrame(3, new JObject
        {
            ["ChannelID"] = 3, ["Timestamp"] = DateTime.UtcNow, ["WasProcessed"] = true,
            ["Image"] = new JObject { ["IsKeyFrame"] = true, ["ImageCodecType"] = "Jpeg" }
        }, Encoding.ASCII.GetBytes("jpeg"));
        await service.Channels.CreateAnalyticsChannelAsync(new Channel("Ворота"), Timeout);
        await WaitUntilAsync(() => received.Count == 1 && pushes.Count == 1);
        stop.Cancel();
        await Task.WhenAll(readingFrames, readingSettings).ContinueWith(_ => { });

        var frame = Assert.Single(received);
        Assert.Equal((3, "jpeg"), (frame.ChannelID, Encoding.ASCII.GetString(frame.Image.Data)));
        Assert.IsType<ChannelsServerSettingsResponse>(Assert.Single(pushes));
    }
}
