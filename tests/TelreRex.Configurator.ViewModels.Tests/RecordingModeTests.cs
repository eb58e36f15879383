using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.ViewModels;
using TelreRex.Settings;
using TelreRex.Tests;
using Xunit;

namespace TelreRex.Configurator.ViewModels.Tests;

/// <summary>
/// A channel's recording mode per time zone, as the channel's page (and the page of several
/// channels) writes it to the video-server stand-in and reads it back.
/// </summary>
public class RecordingModeTests
{
    [Fact]
    public async Task A_channel_s_recording_mode_in_a_time_zone_is_written_to_the_server()
    {
        using var standIn = new StandIn();
        var channels = await ConnectAsync(standIn);
        var descriptor = new ChannelWorkingModeSettingsDescriptor(channels[0]);

        var mode = await WriteAndReadBackAsync(descriptor);

        using var other = new ChannelWorkingModeSettingsDescriptor(channels[1]).CreateChannelRecordingSettings();
        Assert.NotEqual(mode, other.TimeZoneModes[0].Permanent);
    }

    [Fact]
    public async Task Several_channels_selected_get_one_recording_mode()
    {
        using var standIn = new StandIn();
        var channels = await ConnectAsync(standIn);
        var configurator = new ManyChannelsConfiguratorViewModel(new ModelsList(new object[] { channels[0], channels[1] }));
        var descriptor = configurator.Settings.OfType<IChannelWorkingModeSettingsDescriptor>().Single();

        var mode = await WriteAndReadBackAsync(descriptor);

        foreach (var channel in channels.Take(2))
        {
            using var settings = new ChannelWorkingModeSettingsDescriptor(channel).CreateChannelRecordingSettings();
            Assert.Equal(mode, settings.TimeZoneModes[0].Permanent);
        }
    }

    [Fact]
    public async Task A_time_zone_changed_elsewhere_after_an_apply_is_flagged_on_the_channel_s_page()
    {
        using var standIn = new StandIn();
        var channels = await ConnectAsync(standIn);
        var page = new ChannelWorkingModeViewModel(new ChannelWorkingModeSettingsDescriptor(channels[0]), new ServerPagesTests.Trace());
        var zone = page.Model.TimeZoneModes[0];
        zone.Permanent = zone.PermanentPossibleValues.First(value => value != zone.Permanent);
        page.ApplySettingsCommand.Execute(null);
        await StandIn.WaitFor(() => !page.Model.HasUnsavedChanges);

        using var zones = channels[0].Server.GetTimeZonesSettings();
        zones.AddTimeZone();
        await zones.SaveAsync(null, StandIn.Timeout);

        await StandIn.WaitFor(() => page.HasTimeZonesExternalChanges);
    }

    internal static async Task<VideoChannel[]> ConnectAsync(StandIn standIn)
    {
        var server = new SDK.Models.Servers.VideoServer(new ServerHostInfo("127.0.0.1", (uint)standIn.Server.Port)) { Credentials = new SDK.Models.Credential("root", "root") };
        await server.ConnectAsync(StandIn.Timeout);
        return server.VideoChannels.Cast<VideoChannel>().ToArray();
    }

    /// <summary>
    /// Sets the first time zone's permanent mode to another of its possible values, saves, and
    /// waits until settings made anew read it.
    /// </summary>
    private static async Task<VideoRecordingMode?> WriteAndReadBackAsync(IChannelWorkingModeSettingsDescriptor descriptor)
    {
        using var settings = descriptor.CreateChannelRecordingSettings();
        var zone = settings.TimeZoneModes[0];
        var mode = zone.PermanentPossibleValues.First(value => value != zone.Permanent);
        zone.Permanent = mode;
        Assert.True(settings.HasUnsavedChanges);

        await settings.SaveAsync(null, StandIn.Timeout);

        await StandIn.WaitFor(() =>
        {
            using var readBack = descriptor.CreateChannelRecordingSettings();
            return readBack.TimeZoneModes[0].Permanent == mode;
        });
        return mode;
    }
}
