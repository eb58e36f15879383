using System.Net;
using TelreRex.Settings.Automation;
using TelreRex.Settings.ExportImport;
using TelreRex.Settings.Security;
using TelreRex.Settings;
using Xunit;

namespace TelreRex.Tests;

public class SettingsTests
{
    [Fact]
    public async Task Reads_the_full_dump_and_changes_a_setting_by_its_dotted_key()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        Assert.Equal("Yard", server.Configuration.GetAllSettingsSnapShot()["video.input.[1].title1251"]);

        var common = new CommonSettings(server.Settings, server.Channels, server.Version) { ServerName = "Gate house" };
        var traced = new List<string>();
        await server.ApplySettingsAsync(common, traced.Add, false, StandIn.Timeout);

        await StandIn.WaitFor(() => server.Settings.Caption == "Gate house");
        Assert.Equal("\"Gate house\"", standIn.Server.Data.Get("server.title1251"));
        Assert.Equal(new[] { "server.title1251=\"Gate house\"" }, traced);
        server.Close();
    }

    [Fact]
    public async Task A_new_ip_camera_count_resizes_the_channel_list()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();

        var common = new CommonSettings(server.Settings, server.Channels, server.Version) { IPChannelsCount = 1 };
        await server.ApplySettingsAsync(common, null, false, StandIn.Timeout);

        await StandIn.WaitFor(() => server.Channels.Count == 1);
        server.Close();
    }

    [Fact]
    public async Task Creates_a_user_denies_a_channel_and_removes_the_user()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();

        server.AdministrativeMethods.CreateNewUser("operator", "secret", new Enterprise.Domain.Shared.Security.AccessLevel(50));
        await StandIn.WaitFor(() => server.Security.Users.Any(u => u.Login == "operator"));
        var operatorLogin = await standIn.ConnectAsync("operator", "secret");
        Assert.True(operatorLogin.Channels[0].CanRealtimeVideo);
        operatorLogin.Close();

        var security = new SecurityPermissionsSettings(server);
        var permissions = security.UserPermissions.Single(u => u.UserName == "operator");
        permissions.ChannelsPermissions.First(c => c.ChannelId == 0).CanConnect = false;
        await server.ApplySettingsAsync(security, null, false, StandIn.Timeout);

        var user = server.Security.Users.Single(u => u.Login == "operator");
        await StandIn.WaitFor(() => user.Deny.Camera.Read0 == 1);
        Assert.False(new SecurityPermissionsSettings(server).UserPermissions.Single(u => u.UserName == "operator")
            .ChannelsPermissions.First(c => c.ChannelId == 0).CanConnect);

        await server.AdministrativeMethods.RemoveExistingUserAsync(user.ID, StandIn.Timeout);
        await StandIn.WaitFor(() => server.Security.Users.All(u => u.Login != "operator"));
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => standIn.ConnectAsync("operator", "secret"));
        server.Close();
    }

    [Fact]
    public async Task Applying_channel_rights_keeps_the_audio_setup_deny()
    {
        using var standIn = new StandIn();
        standIn.Server.Data.Set("security.user.[1].deny.sound.[0].write", "1");
        var server = await standIn.ConnectAsync();

        var security = new SecurityPermissionsSettings(server);
        security.UserPermissions.Single(u => u.UserName == "guest").ChannelsPermissions.First(c => c.ChannelId == 0).CanConnect = false;
        await server.ApplySettingsAsync(security, null, false, StandIn.Timeout);
        await server.ApplySettingsAsync(new CommonSettings(server.Settings, server.Channels, server.Version) { ServerName = "Gate house" }, null, false, StandIn.Timeout);

        await StandIn.WaitFor(() => server.Settings.Caption == "Gate house");
        Assert.Equal("1", standIn.Server.Data.Get("security.user.[1].deny.camera.[0].read"));
        Assert.Equal("1", standIn.Server.Data.Get("security.user.[1].deny.sound.[0].write"));
        server.Close();
    }

    [Fact]
    public async Task Setting_IsExist_true_keeps_the_icon_and_false_clears_it()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var icon = new UserIconSettings(server.Channels[0]) { IconIndex = 3 };

        icon.IsExist = true;
        Assert.Equal(3, icon.IconIndex);
        icon.IsExist = false;
        Assert.Equal(-1, icon.IconIndex);
        server.Close();
    }

    [Fact]
    public async Task Stores_automation_events_and_macros_and_exports_the_settings()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var reporter = new Reporter();

        var macro = new AutomationMacroSettings(7, "Night", new MacroCommand[] { new PauseMacroCommand(TimeSpan.FromSeconds(5)) });
        await server.ApplySettingsAsync(macro, null, false, StandIn.Timeout);
        var events = new AutomationEventsSettings(new EventSettings[] { new TimerEventSettings(7, EventBehavior.Drop, TimeSpan.FromHours(22), TimerEventPeriod.EachDay) }, reporter);
        await server.ApplySettingsAsync(events, null, false, StandIn.Timeout);

        var macros = await AutomationMacroSettings.GetMacrosListAsync(server, StandIn.Timeout);
        Assert.Equal((7, "Night"), (Assert.Single(macros).Id, macros[0].Name));
        Assert.Equal(macro, await AutomationMacroSettings.CreateAsync(server, 7, StandIn.Timeout));
        Assert.Equal(events, await AutomationEventsSettings.CreateAsync(server, reporter, StandIn.Timeout));

        var file = Path.GetTempFileName();
        try
        {
            var parameters = new ExportImportParameters { ShouldNamesBeCopied = true, ShouldMacrosAndEventsBeCopied = true, ShouldServerSettingsBeCopied = true, ShouldChannelSettingsBeCopied = new[] { true, true } };
            await new ServerSettingsExport(file, server, reporter).StartAsync(parameters, StandIn.Timeout);
            var text = File.ReadAllText(file);
            Assert.Contains("Night", text);
            Assert.Contains("Yard", text);
        }
        finally
        {
            File.Delete(file);
        }

        server.Close();
    }

    [Fact]
    public void A_macros_list_ending_with_the_zero_terminator_gives_its_macros()
    {
        var title = "Night\0"u8.ToArray();
        var data = BitConverter.GetBytes(7).Concat(BitConverter.GetBytes(title.Length)).Concat(title).Append((byte)0).ToArray();

        var macro = Assert.Single(new MacrosListMessage(data).MacrosList);
        Assert.Equal((7, "Night"), (macro.ID, macro.Name));
    }

    [Fact]
    public async Task Imports_a_settings_file_that_opens_with_an_xml_declaration()
    {
        using var standIn = new StandIn();
        var server = await standIn.ConnectAsync();
        var file = Path.GetTempFileName();
        try
        {
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><настройкиСервера><настройки><настройка имя=\"server.title1251\" значение=\"Gate house\" /></настройки></настройкиСервера>");
            var parameters = new ExportImportParameters { ShouldNamesBeCopied = true, ShouldServerSettingsBeCopied = true, ShouldChannelSettingsBeCopied = new[] { false, false } };
            await new ServerSettingsImport(file, server, new Reporter(), new Reporter()).StartAsync(parameters, StandIn.Timeout);
            await StandIn.WaitFor(() => server.Settings.Caption == "Gate house");
        }
        finally
        {
            File.Delete(file);
        }

        server.Close();
    }

    private sealed class Reporter : AutomationEventsSettings.IReporter, ServerSettingsImport.IReporter
    {
        public void LoadXmlError(Exception exception) => throw exception;

        public void FatalFormatError(string message) => throw new InvalidOperationException(message);

        public void SkipUnexpectedNode(string nodeName) => throw new InvalidOperationException(nodeName);

        public void SkipNodeWithoutAttribute(string nodeName, string settingName) => throw new InvalidOperationException(nodeName);

        public void SkipMacrosAndEvents(Exception exception) => throw exception;

        public void ReportUndefinedEventType(int eventType, int address, int argument, int macrosId, EventBehavior behavior, int access) => throw new InvalidOperationException();

        public void ReportSettingsCreationError(Exception exception, int eventType, int address, int argument, int macrosId, EventBehavior behavior, int access) => throw exception;
    }
}
