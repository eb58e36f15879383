using TelreRex.Messaging;
using Xunit;

namespace TelreRex.Tests;

public class RealtimeTests
{
    [Fact]
    public async Task Live_video_audio_and_the_server_log_arrive_for_what_is_subscribed()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var channel = server.Channels[1];

        var frames = new List<TelreRexImage>();
        var video = new RealtimeVideoSubscription(channel) { Mode = VideoStreamMode.AllFrames };
        video.NewMedia += (_, packet) => { lock (frames) frames.Add((TelreRexImage)packet); };
        await video.ConnectAsync(StandIn.Timeout);

        var sounds = new List<TelreRexAudio>();
        var audio = new RealtimeAudioSubscription(channel);
        audio.NewMedia += (_, packet) => { lock (sounds) sounds.Add((TelreRexAudio)packet); };
        await audio.ConnectAsync(StandIn.Timeout);

        var log = new List<LogMessage>();
        server.LogMessage += (_, message) => { lock (log) log.Add(message); };

        await StandIn.WaitFor(() => { lock (frames) lock (sounds) lock (log) return frames.Count >= 3 && sounds.Count >= 3 && log.Count >= 3; });
        lock (frames)
            Assert.All(frames, frame => Assert.Equal(1, frame.ChannelID));
        lock (sounds)
            Assert.All(sounds, sound => Assert.Equal(1, sound.ChannelID));
        lock (log)
            Assert.Contains(log, message => message.SenderName == "guest");

        video.Close();
        audio.Close();
        server.Close();
        Assert.False(video.IsConnected);
    }

    [Fact]
    public void Frames_before_the_first_key_frame_keep_the_server_time()
    {
        var corrector = new FloatCorrector();
        var time = new DateTime(2025, 3, 4, 10, 0, 0);

        Assert.Equal(TimeSpan.Zero, corrector.Process(time, false, 0, 25));
        Assert.Equal(TimeSpan.Zero, corrector.Process(time.AddMilliseconds(40), false, 0, 25));
    }

    [Fact]
    public void An_ip_camera_signal_of_a_bare_channel_number_has_an_empty_description()
    {
        var signal = new IPCameraSignal("5");
        Assert.Equal((5, ""), (signal.ChannelID, signal.Description));
    }

    [Fact]
    public void A_hardware_packet_of_an_unknown_length_keeps_the_controller()
    {
        var controllers = new THWControllerList();
        controllers.HWPacketDecode(new byte[3], 5, DateTime.UtcNow, true);
        controllers.HWPacketDecode(new byte[4], 5, DateTime.UtcNow, true);
        Assert.IsType<TAdam>(Assert.Single(controllers));
    }
}
