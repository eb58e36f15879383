using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Configurator.Services;
using TelreRex.Configurator.ViewModels.Configurators;
using TelreRex.Configurator.ViewModels.TreeElements;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Discovery;
using TelreRex.UICommon;
using TelreRex.UICommon.Controls.TreeListView;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The main window: the tree of video servers with their channels, the configurator of the nodes
/// selected in it (none, one, or several of a kind), and the commands that add, find, remove and sort
/// servers and connect the enterprise server. The first step of a shortcut selects its channel's server here.
/// </summary>
public class MainWindowViewModel : ViewModelBase, IShortcutNode
{
    public static readonly PropertyData ConfiguratorProperty = RegisterProperty<MainWindowViewModel, ViewModelBase>(x => x.Configurator);
    public static readonly PropertyData EnterpriseConnectionStateProperty = RegisterProperty<MainWindowViewModel, EnterpriseConnectionState>(x => x.EnterpriseConnectionState);
    public static readonly PropertyData EnterpriseErrorMessageProperty = RegisterProperty<MainWindowViewModel, string>(x => x.EnterpriseErrorMessage);

    private readonly IServersProvider<IVideoServer> _videoServersProvider;
    private readonly IViewModelFactory _viewModelFactory;
    private readonly IDialogService _dialogService;
    private readonly IShortcutService _shortcutService;
    private readonly IEnterpriseControlService _enterpriseControlService;
    private readonly IDataModel<ISession> _sessionModel;
    private readonly CancellationTokenSource _lifetime = new();
    private readonly HashSet<ITreeNodeViewModel> _tracked = new();

    /// <summary>
    /// One node per video server, in the provider's order.
    /// </summary>
    public ObservableCollection<ITreeNodeViewModel> Servers { get; }

    /// <summary>
    /// The nodes of the tree whose IsSelected is set, in the order they were selected.
    /// </summary>
    public ObservableCollection<ITreeNodeViewModel> SelectedItemsViewModels { get; } = new();

    public ViewModelBase Configurator
    {
        get => GetValue<ViewModelBase>(ConfiguratorProperty);
        private set => SetValue(ConfiguratorProperty, value);
    }

    public EnterpriseConnectionState EnterpriseConnectionState
    {
        get => GetValue<EnterpriseConnectionState>(EnterpriseConnectionStateProperty);
        private set => SetValue(EnterpriseConnectionStateProperty, value);
    }

    public string EnterpriseErrorMessage
    {
        get => GetValue<string>(EnterpriseErrorMessageProperty);
        private set => SetValue(EnterpriseErrorMessageProperty, value);
    }

    public bool ShowTrace => _sessionModel.Data.ShowTrace;

    public TaskCommand AddServerCommand { get; }

    public TaskCommand SearchServersCommand { get; }

    public TaskCommand RemoveServersCommand { get; }

    public Command<bool> OrderByNameCommand { get; }

    public Command<bool> OrderByHostCommand { get; }

    public TaskCommand ConnectEnterpriseCommand { get; }

    public Command DisconnectEnterpriseCommand { get; }

    public MainWindowViewModel(IServersProvider<IVideoServer> videoServersProvider, IViewModelFactory viewModelFactory, IDispatcherService dispatcherService,
        IDialogService dialogService, IShortcutService shortcutService, IEnterpriseControlService enterpriseControlService, IDataModel<ISession> sessionModel)
    {
        _videoServersProvider = videoServersProvider ?? throw new ArgumentNullException(nameof(videoServersProvider));
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        _shortcutService = shortcutService ?? throw new ArgumentNullException(nameof(shortcutService));
        _enterpriseControlService = enterpriseControlService ?? throw new ArgumentNullException(nameof(enterpriseControlService));
        _sessionModel = sessionModel ?? throw new ArgumentNullException(nameof(sessionModel));

        Servers = new SynchronizedObservableCollection<ITreeNodeViewModel, IVideoServer>(_videoServersProvider.Servers,
            server => _viewModelFactory.CreateViewModel<VideoServerInTreeViewModel>(server), null, dispatcherService);
        Configurator = new EmptyConfiguratorViewModel();

        AddServerCommand = new TaskCommand(ExecuteAddServerAsync);
        SearchServersCommand = new TaskCommand(ExecuteSearchServersAsync);
        RemoveServersCommand = new TaskCommand(ExecuteRemoveServersAsync, () => SelectedItemsViewModels.Any(node => node.Model is IVideoServer));
        OrderByNameCommand = new Command<bool>(ascending => _videoServersProvider.OrderByName(ascending));
        OrderByHostCommand = new Command<bool>(ascending => _videoServersProvider.OrderByHost(ascending));
        ConnectEnterpriseCommand = new TaskCommand(ExecuteConnectEnterpriseAsync);
        DisconnectEnterpriseCommand = new Command(() => _enterpriseControlService.Disconnect());
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        Servers.CollectionChanged += OnNodesChanged;
        foreach (var node in Servers)
            Track(node);

        _enterpriseControlService.ConnectionStateChanged += OnEnterpriseConnectionStateChanged;
        EnterpriseConnectionState = _enterpriseControlService.ConnectionState;
        var session = _sessionModel.Data;
        if (session.EnterpriseConnectOnInit)
            _enterpriseControlService.Connect(session.EnterpriseHost, session.EnterprisePort, session.EnterpriseLogin, session.EnterprisePassword);

        _shortcutService.Register(this);
    }

    protected override Task CloseAsync()
    {
        _shortcutService.Unregister(this);
        _enterpriseControlService.ConnectionStateChanged -= OnEnterpriseConnectionStateChanged;
        Servers.CollectionChanged -= OnNodesChanged;
        foreach (var node in Servers)
            Untrack(node);
        _lifetime.Cancel();
        return base.CloseAsync();
    }

    /// <summary>
    /// Shortcut data is a channel: only its server's node is selected then, and expanded, so that the
    /// server's configurator opens for the shortcut's next steps (its security page for the channel).
    /// </summary>
    public bool SelectShortcut(object? shortcutData = null)
    {
        if (shortcutData is not IChannel channel)
            return false;

        foreach (var serverNode in Servers)
        {
            var channelNode = serverNode.Children.FirstOrDefault(node => ReferenceEquals(node.Model, channel));
            if (channelNode is null)
                continue;

            foreach (var node in SelectedItemsViewModels.ToArray())
                node.IsSelected = false;
            serverNode.IsExpanded = true;
            serverNode.IsSelected = true;
            return true;
        }

        return false;
    }

    private void Track(ITreeNodeViewModel node)
    {
        if (!_tracked.Add(node))
            return;
        node.PropertyChanged += OnNodePropertyChanged;
        ((INotifyCollectionChanged)node.Children).CollectionChanged += OnNodesChanged;
        foreach (var child in node.Children)
            Track(child);
        if (node.IsSelected)
            Select(node, true);
    }

    private void Untrack(ITreeNodeViewModel node)
    {
        if (!_tracked.Remove(node))
            return;
        node.PropertyChanged -= OnNodePropertyChanged;
        ((INotifyCollectionChanged)node.Children).CollectionChanged -= OnNodesChanged;
        foreach (var child in node.Children)
            Untrack(child);
        Select(node, false);
    }

    private void OnNodesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            // A reset gives no items: the nodes no longer in the tree are dropped, and those of the
            // collection that are new to it are tracked.
            foreach (var node in _tracked.Where(node => !IsInTree(node)).ToArray())
                Untrack(node);
            foreach (var node in (IEnumerable<ITreeNodeViewModel>)sender!)
                Track(node);
        }

        foreach (var node in e.OldItems?.OfType<ITreeNodeViewModel>() ?? [])
            Untrack(node);
        foreach (var node in e.NewItems?.OfType<ITreeNodeViewModel>() ?? [])
            Track(node);
    }

    private bool IsInTree(ITreeNodeViewModel node)
    {
        bool Contains(IEnumerable<ITreeNodeViewModel> nodes) => nodes.Any(item => ReferenceEquals(item, node) || Contains(item.Children));
        return Contains(Servers);
    }

    private void OnNodePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ITreeNodeViewModel.IsSelected) && sender is ITreeNodeViewModel node)
            Select(node, node.IsSelected);
    }

    private void Select(ITreeNodeViewModel node, bool isSelected)
    {
        var changed = isSelected
            ? !SelectedItemsViewModels.Contains(node)
            : SelectedItemsViewModels.Remove(node);
        if (!changed)
            return;
        if (isSelected)
            SelectedItemsViewModels.Add(node);

        Configurator = SelectedItemsViewModels.Count switch
        {
            0 => new EmptyConfiguratorViewModel(),
            1 => new SingleConfiguratorViewModel(SelectedItemsViewModels[0].Model),
            _ => new MultipleConfiguratorViewModel(new ModelsList(SelectedItemsViewModels.Select(item => item.Model).ToArray())),
        };
        RemoveServersCommand.RaiseCanExecuteChanged();
    }

    private async Task ExecuteAddServerAsync()
    {
        var dialog = _viewModelFactory.CreateViewModel<AddServerDialogViewModel>();
        if (await _dialogService.ShowDialogAsync(dialog, null, _lifetime.Token) is true)
            _videoServersProvider.AddServer(dialog.Host.Trim(), dialog.Port, dialog.Password ?? DefaultConstants.DefaultPassword);
    }

    /// <summary>
    /// Servers found on the network and checked in the search dialog are added, unless the list
    /// holds one with that address and port already.
    /// </summary>
    private async Task ExecuteSearchServersAsync()
    {
        var dialog = _viewModelFactory.CreateViewModel<ServersSearchViewModel>();
        if (await _dialogService.ShowDialogAsync(dialog, null, _lifetime.Token) is not DiscoveredServer[] found)
            return;

        foreach (var server in found)
        {
            if (!_videoServersProvider.Servers.Any(item => item.Host == server.Host && item.Port == server.Port))
                _videoServersProvider.AddServer(server.Host, server.Port, DefaultConstants.DefaultPassword);
        }
    }

    private async Task ExecuteRemoveServersAsync()
    {
        var servers = SelectedItemsViewModels.Select(node => node.Model).OfType<IVideoServer>().ToArray();
        var question = $"{Localization.RemoveServer}: {string.Join(", ", servers.Select(server => $"{server.Host}:{server.Port}"))}?";
        var dialog = _viewModelFactory.CreateViewModel<YesNoDialogViewModel>(question);
        if (await _dialogService.ShowDialogAsync(dialog, null, _lifetime.Token) is not true)
            return;

        foreach (var server in servers)
            _videoServersProvider.Remove(server);
    }

    /// <summary>
    /// The values entered are kept in the session, so that the next start connects with them when
    /// asked to.
    /// </summary>
    private async Task ExecuteConnectEnterpriseAsync()
    {
        var session = _sessionModel.Data;
        var dialog = _viewModelFactory.CreateViewModel<ConnectEnterpriseDialogViewModel>();
        dialog.Host = session.EnterpriseHost;
        dialog.Port = session.EnterprisePort;
        dialog.Login = session.EnterpriseLogin;
        dialog.Password = session.EnterprisePassword;
        dialog.ConnectOnStart = session.EnterpriseConnectOnInit;
        if (await _dialogService.ShowDialogAsync(dialog, null, _lifetime.Token) is not true)
            return;

        session.EnterpriseHost = dialog.Host;
        session.EnterprisePort = dialog.Port;
        session.EnterpriseLogin = dialog.Login;
        session.EnterprisePassword = dialog.Password;
        session.EnterpriseConnectOnInit = dialog.ConnectOnStart;
        _sessionModel.Save();
        _enterpriseControlService.Connect(dialog.Host, dialog.Port, dialog.Login, dialog.Password);
    }

    private void OnEnterpriseConnectionStateChanged(object? sender, EnterpriseConnectionStateChangedEventArgs e)
    {
        EnterpriseConnectionState = e.ConnectionEnterpriseConnectionState;
        EnterpriseErrorMessage = e.ErrorMessage;
    }
}
