using System.Collections.ObjectModel;
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Configurator.Services;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Settings.Automation;
using TelreRex.Tests;
using Xunit;

namespace TelreRex.Configurator.ViewModels.Tests;

/// <summary>
/// A server's pages as the configurator opens them: their view models made by the view-model
/// factory from their descriptors, initialized when the page loads and closed when it unloads.
/// </summary>
public class ServerPagesTests
{
    [Fact]
    public async Task A_network_adapter_edit_validates_the_other_adapters_and_saves()
    {
        using var standIn = new StandIn();
        foreach (var (key, value) in new[] { ("eth0", "1"), ("mac0", "\"00:11:22:33:44:55\""), ("mask", "\"255.255.255.0\""),
                     ("eth1", "1"), ("mac1", "\"00:11:22:33:44:66\""), ("ip2", "\"10.0.0.1\""), ("mask2", "\"255.255.255.0\""),
                     ("eth2", "1"), ("mac2", "\"00:11:22:33:44:77\""), ("ip3", "\"10.0.0.3\""), ("mask3", "\"255.255.255.0\"") })
            standIn.Server.Data.Set("server." + key, value);
        var server = (await RecordingModeTests.ConnectAsync(standIn))[0].Server;
        var page = new VideoServerNetworkSettingsViewModel(new VideoServerNetworkSettingsDescriptor(server), null,
            ServiceLocator.Default.ResolveType<IViewModelFactory>(), new Trace());
        await page.InitializeViewModelAsync();

        page.CamerasSecondAdapter.Ip = "10.0.0.1";
        Assert.True(page.CamerasFirstAdapter.HasErrors);
        Assert.True(page.HasErrors);
        page.CamerasSecondAdapter.Ip = "10.0.0.2";
        Assert.False(page.CamerasFirstAdapter.HasErrors);

        var apply = page.IsRestartRequired ? page.ApplySettingsAndRebootCommand : page.ApplySettingsCommand;
        Assert.True(apply.CanExecute());
        apply.Execute(null);
        await StandIn.WaitFor(() => standIn.Server.Data.Get("server.ip3") == "\"10.0.0.2\"");
    }

    [Fact]
    public async Task The_users_page_opened_again_follows_the_server_s_users()
    {
        using var standIn = new StandIn();
        var server = (await RecordingModeTests.ConnectAsync(standIn))[0].Server;
        ServiceLocator.Default.RegisterInstance<IDialogService>(new Dialogs());
        var factory = ServiceLocator.Default.ResolveType<IViewModelFactory>();
        var descriptor = new VideoServerUsersListDescriptor(server);
        var first = factory.CreateViewModel(typeof(VideoServerUsersListViewModel), descriptor);
        await first.InitializeViewModelAsync();
        await first.CloseViewModelAsync(null);

        var page = (VideoServerUsersListViewModel)factory.CreateViewModel(typeof(VideoServerUsersListViewModel), descriptor);
        await page.InitializeViewModelAsync();
        await page.RemoveUserCommand.ExecuteAsync(page.UsersManagement.Users.Single(user => user.Name == "guest"));

        await StandIn.WaitFor(() => page.UsersManagement.Users.All(user => user.Name != "guest"));
    }

    [Fact]
    public async Task On_the_users_page_a_user_added_can_be_edited_and_the_built_in_ones_cannot()
    {
        using var standIn = new StandIn();
        var server = (await RecordingModeTests.ConnectAsync(standIn))[0].Server;
        ServiceLocator.Default.RegisterInstance<IDialogService>(new Dialogs());
        var page = (VideoServerUsersListViewModel)ServiceLocator.Default.ResolveType<IViewModelFactory>()
            .CreateViewModel(typeof(VideoServerUsersListViewModel), new VideoServerUsersListDescriptor(server));

        page.UsersManagement.AddUser(new SDK.Models.NewUserSettings { Name = "operator", Password = "secret", AccessLevel = new(50) });

        await StandIn.WaitFor(() => page.UsersManagement.Users.Count == 3);
        Assert.Equal(new[] { "operator" }, page.UsersManagement.Users.Where(user => page.EditUserCommand.CanExecute(user)).Select(user => user.Name));
    }

    [Fact]
    public async Task A_server_renamed_on_its_common_settings_page_takes_the_new_name()
    {
        using var standIn = new StandIn();
        var server = (await RecordingModeTests.ConnectAsync(standIn))[0].Server;
        using var settings = new VideoServerCommonSettingsDescriptor(server).Create();

        settings.Name = "Entrance";
        await settings.SaveAsync(null, StandIn.Timeout);

        await StandIn.WaitFor(() => server.Name == "Entrance");
    }

    [Fact]
    public async Task A_macro_of_two_steps_is_saved_with_each_step_s_channel()
    {
        using var standIn = new StandIn();
        var server = (await RecordingModeTests.ConnectAsync(standIn))[0].Server;
        // The dialog service hands the dialog its close, which takes the macro as the server holds it.
        var dialog = new EditMacroDialogViewModel(new EditMacroDialogViewModel.ConstructorArgs(0, true, server), new Trace()) { Name = "Night", CloseDialog = _ => { } };
        dialog.AddStepCommand.Execute(EditMacroDialogViewModel.StepKind.RaiseAlarm);
        dialog.AddStepCommand.Execute(EditMacroDialogViewModel.StepKind.SetRecordSpeed);
        ((CameraMacroCommandBaseViewModel)dialog.Commands[1]).ChannelId = dialog.ChannelIds[1];

        await dialog.OkCommand.ExecuteAsync();

        var saved = await server.GetMacroSettingsAsync(0, StandIn.Timeout);
        Assert.Equal(dialog.ChannelIds.Take(2), saved.Commands.Cast<CameraMacroCommandBase>().Select(step => step.ChannelId));
    }

    internal sealed class Trace : ITraceSystem
    {
        public ReadOnlyObservableCollection<string> Messages { get; } = new([]);

        void ITraceSystem.Trace(string message)
        {
        }

        public void Clear()
        {
        }
    }

    /// <summary>
    /// Answers yes to the question whether to remove a user.
    /// </summary>
    private sealed class Dialogs : IDialogService
    {
        public Task<object> ShowDialogAsync(IDialogViewModel viewModel, string dialogHostId, CancellationToken cancellationToken)
            => Task.FromResult<object>(viewModel is YesNoDialogViewModel);
    }
}
