using System.Reflection;
using Catel.IoC;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.Services;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Enterprise.SDK.API;
using TelreRex.EventFeed.Tests;
using Xunit;
using Server = EnterpriseServer.EnterpriseServer;

namespace TelreRex.Client.Tests;

/// <summary>
/// The client's start up to AppLogic, the steps that need no desktop framework, in the order App
/// takes them.
/// </summary>
public class StartTests
{
    [Fact]
    public void The_program_folder_is_loaded_once_and_each_widget_plugin_found_once()
    {
        // As App.OnStartup's PreloadAssemblies, over the folder that holds the client and its plug-ins.
        AssemblyHelper.LoadAllAssembliesInFolder(AppContext.BaseDirectory);

        // The client's and its plug-ins' assemblies (the test host loads its own adapter twice).
        var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name!).Where(n => n.StartsWith("TelreRex")).ToList();
        Assert.Contains("TelreRex.FileServer", loaded);
        Assert.Equal(loaded.Distinct().Count(), loaded.Count);
        Assert.Single(new WidgetFactory().WidgetPlugins, p => p is TestWidgetPlugin);
    }

    [Fact]
    public void The_servers_manager_is_built_from_the_registrations_of_App()
    {
        var locator = new ServiceLocator();
        locator.RegisterInstance<ILoggerFactory>(NullLoggerFactory.Instance);
        locator.RegisterInstance<ICurrentUser>(new User());
        locator.RegisterInstance<IAlternativeUsersService>(new AlternativeUsers());
        locator.RegisterInstance<IServerFactoryProvider>(new ServersFactoryProvider([]));
        // App's lines
        locator.RegisterType<IAppEventsLog, AppEventsLog>(RegistrationType.Singleton);
        locator.RegisterType<IServersManager, ServersManager>(RegistrationType.Singleton);
        locator.RegisterType<IServerProvider, ServerProvider>(RegistrationType.Singleton);
        locator.RegisterType<IServerConnectorReporter, ServerConnectorReporter>();
        locator.RegisterType<IServerReporter, ServerReporter>(RegistrationType.Singleton);
        locator.RegisterType<IServerConnectorFactory, DefaultServerConnectorFactory>(RegistrationType.Singleton);

        var manager = locator.ResolveType<IServersManager>();

        manager.Start();
        manager.Dispose();
    }

    [Fact]
    public async Task An_enterprise_user_named_on_the_command_line_signs_in_with_the_servers_it_may_reach()
    {
        await using var server = await Server.StartAsync(TimeSpan.FromMinutes(5));
        var store = server.Store;
        var user = store.AddUser("operator", "secret");
        Assert.True(VideoServerId.TryCreate("vs-1", out var gate));
        Assert.True(VideoServerId.TryCreate("vs-2", out var yard));
        store.RequestVideoServer(gate, new ServerAddress(new Uri("http://10.0.0.5:7000")), "Gate", ["Entrance"]);
        store.RequestVideoServer(yard, new ServerAddress(new Uri("http://10.0.0.6:7000")), "Yard", ["Yard"]);
        store.FindVideoServer("vs-1")!.Password = store.FindVideoServer("vs-2")!.Password = "key";
        var none = new Permissions(false, false, false, false);
        store.SetPermissions(user, gate, new ServerPermissions(new Permissions(true, false, false, false), none, [], AccessLevel.ZeroLevel, 0));
        var analytics = new AnalyticsServerId(Guid.NewGuid());
        var toDo = new EventsHandlingConfigApi.ToDoList(new ToDoListId(Guid.NewGuid()), "Fire", ["Call 01"]);
        store.Locked(() =>
        {
            store.AnalyticsServers.Add(new AnalyticsServerDescription(analytics, new ServerAddress(new Uri("http://10.0.0.7:5000")), "Faces"));
            store.AnalyticsServers.Add(new AnalyticsServerDescription(new AnalyticsServerId(Guid.NewGuid()), new ServerAddress(new Uri("http://10.0.0.8:5000")), "Plates"));
            store.AnalyticsPermissions[(user.Role, analytics)] = AnalyticsServerPermissions.Operator;
            return store.ToDoLists[toDo.Id] = toDo;
        });
        var events = new AppEventsLog(NullLoggerFactory.Instance);
        var arguments = CommandLineArguments.Parse($"client user:operator pwd:secret enterprise:{server.Address}");

        var result = await AuthenticationServiceFactory.CreateAuthenticationServiceForClient(
            new CommonSettingsStorage(new AppInformation(), new SettingsStorageReporter(events)), new AuthenticationServiceReporter(events), NullLoggerFactory.Instance, arguments);

        Assert.True(result.AuthenticationService.IsLoggedIn);
        Assert.Equal(user.Id, result.AuthenticationService.UserId);
        var enterprise = Assert.IsType<EnterpriseClientService>(result.EnterpriseClientService);
        using (enterprise)
        {
            Assert.Equal("Gate", (await enterprise.TryGetVideoServerDescriptionAsync(Marker.ForServer("telrerex", "10.0.0.5", 7000), default))?.Name);
            Assert.Null(await enterprise.TryGetVideoServerDescriptionAsync(Marker.ForServer("telrerex", "10.0.0.6", 7000), default));
            Assert.Equal("Faces", Assert.Single(await enterprise.GetAnalyticsServersListAsync(default)).Name);
            Assert.Equal(AnalyticsServerPermissions.Operator, (await enterprise.TryAcquireApproveAsync(analytics, _ => { }, default))?.Permissions);
            Assert.Equal(["Call 01"], await enterprise.TryGetToDoList(toDo.Id, _ => { }, default));
        }
    }

    /// <summary>
    /// The security service that App registers for an enterprise sign-in follows the model's user:
    /// a permission the server changes announces the commands' tags again, also when the service is
    /// made before the user has signed in.
    /// </summary>
    [Fact]
    public async Task The_enterprise_security_service_follows_the_permissions_of_the_models_user()
    {
        var user = SecurityUser.CreateAllPermissions("operator");
        var model = new SecurityModel { SecurityUsers = { user } };
        var enterprise = Fake<IEnterpriseClientService>.Of(new Dictionary<string, Func<object?[], object?>> { ["get_SecurityModel"] = _ => model });
        var authentication = Fake<IAuthenticationService>.Of(new Dictionary<string, Func<object?[], object?>>
        {
            ["get_IsLoggedIn"] = _ => false, ["add_LoggedIn"] = _ => null, ["remove_LoggedIn"] = _ => null
        });
        var announced = new SemaphoreSlim(0);
        EventHandler onAnnounced = (_, _) => announced.Release();
        SecurityCommandsTags.ExportVideoCommandTag.CanExecuteChanged += onAnnounced;
        try
        {
            using var security = new EnterpriseSecurityService(authentication, enterprise);
            // the first load of the settings
            Assert.True(await announced.WaitAsync(TimeSpan.FromSeconds(5)));

            user.ExportVideo = false;

            Assert.True(await announced.WaitAsync(TimeSpan.FromSeconds(5)));
        }
        finally
        {
            SecurityCommandsTags.ExportVideoCommandTag.CanExecuteChanged -= onAnnounced;
        }
    }

    private sealed class User : ICurrentUser
    {
        public string LoginName => "operator";

        public string Password => "secret";

        public UserId? UserId => null;
    }

    private sealed class AlternativeUsers : IAlternativeUsersService
    {
        public ICurrentUser GetUser(Marker marker) => new User();

        public void AddUser(Marker marker, string login, string password) { }
    }
}

public sealed class TestWidgetPlugin : IWidgetPlugin
{
    public WidgetDescriptor Descriptor { get; } = new TestWidgetDescriptor();

    public Type PluginViewModelType => typeof(TestWidgetViewModel);

    public int Priority => 0;

    public void RegisterDependencies(IServiceLocator serviceLocator) { }

    internal sealed class TestWidgetDescriptor() : WidgetDescriptor("test", "test", "test")
    {
        public override Type WidgetType => typeof(TestWidget);

        public override string IconName => "test";

        public override Widget CreateWidget() => new TestWidget();
    }
}

public sealed class TestWidget : Widget
{
    public override WidgetDescriptor Descriptor { get; } = new TestWidgetPlugin.TestWidgetDescriptor();
}

public sealed class TestWidgetViewModel(TestWidget widget) : TelreRex.Client.ViewModels.WidgetViewModelBase<TestWidget>(widget)
{
    public override bool Focusable => true;
}
