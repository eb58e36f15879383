/*
 * Runs a timed network discovery of analytics servers, lists the ones not already configured, and
 * lets the user add a chosen subset with a shared login and password. OnModelInitalized starts
 * FindAsync. Each discovery callback goes to AddDiscoveredServer, which builds a ServerData and
 * queues the duplicate check and the add onto the UI dispatcher. Apply copies the credentials onto
 * the selected entries, appends them to Model.Data.Servers, saves and calls Back, which disposes
 * this view model and navigates to the server management page. The _disposed flag makes callbacks
 * that arrive after disposal drop their results.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;

namespace ConfigGUI.ViewModel;

public sealed class AutoSearchServersViewModel : NavigationViewModel<AutoSearchServers, DataModel>
{
    public AutoSearchServersViewModel()
    {
        ApplyCommand = new RelayCommand<object>(Apply);
        // GetDefaultView returns the shared default view of FoundServers, so sorting or filtering
        // done through ServersView affects every binding to that collection.
        ServersView = (ListCollectionView)CollectionViewSource.GetDefaultView(FoundServers);

        SelectAllCommand = new RelayCommand<object>(SelectAll);
        DeselectAllCommand = new RelayCommand<object>(DeselectAll);
    }

    public AutoSearchServersViewModel(AnalyticServiceHttp a) : this()
    {
    }

    public ObservableCollection<ServerData> FoundServers { get; } = new();

    /// <summary>
    /// The parameter must be an IList, or the cast throws InvalidCastException; the list is emptied
    /// in place rather than replaced.
    /// </summary>
    private void DeselectAll([NotNull] object selectedItems)
    {   
        if(selectedItems is null)
            throw new ArgumentNullException(nameof(selectedItems));

        var selected = (System.Collections.IList)selectedItems;
        selected.Clear();
    }

    private void SelectAll([NotNull] object selectedItems)
    {
        if (selectedItems is null)
            throw new ArgumentNullException(nameof(selectedItems));

        var selected = (System.Collections.IList)selectedItems;

        // Each found server is added to the caller's list in place, so the passed selection object
        // itself is changed.
        foreach (var server in FoundServers)
        {
            selected.Add(server);
        }
    }

    /// <summary>
    /// Credentials typed by the user overwrite the "admin" defaults set at discovery. Model.Save
    /// runs once after the loop, and with an empty selection it still saves and navigates back.
    /// </summary>
    private void Apply([NotNull] object selectedItems)
    {
        if (selectedItems is null)
            throw new ArgumentNullException(nameof(selectedItems));

        var selected = (System.Collections.IList)selectedItems;
        foreach (var item in selected)
        {
            var server = (ServerData)item;
            server.Login = Login;
            server.Password = Password;
            var analyticsServer = new AnalyticsServer
            {
                Data = server
            };

            Model.Data.Servers.Add(analyticsServer);
        }

        Model.Save();
        Back();
    }

    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();

        // FindAsync is not awaited, so initialization returns at once while discovery runs for up
        // to 10 seconds.
        var timeout = TimeSpan.FromSeconds(10.0);
        FindAsync(timeout).GetAwaiter();
    }

    private async Task FindAsync(TimeSpan timeout)
    {
        IsSearching = true;

        try
        {
            var discovery = new ServerDiscovery();
            // The token source cancels discovery when the timeout elapses. The cancellation and
            // any other exception are swallowed by the empty catch, so the finally block is where
            // the search state is settled.
            using var cts = new CancellationTokenSource(timeout);
            await discovery.FindAnalyticsServersAsync(AddDiscoveredServer, cts.Token).ConfigureAwait(false);
        }
        catch (Exception)
        {
        }
        finally
        {
            IsSearching = false;
            // When at least one server was found, Login and Password are cleared and set to
            // "admin" 100 ms later, so bound fields see two separate changes.
            if (FoundServers.Count > 0)
            {
                SearchSuccess = true;
                Password = null;
                Login = null;
                await Task.Delay(100);
                Password = "admin";
                Login = "admin";
            }
        }
    }

    private void AddDiscoveredServer(DiscoveredServerInfo server)
    {
        // Callbacks that arrive after Dispose are ignored, so no work is queued for a view that
        // has been left.
        if (_disposed)
            return;

        var serverData = new ServerData
        {
            Name = server.Name,
            ServerID = server.ServerID,
            IsArm = server.IsArm,
            Host = server.ServerUri.Host,
            Port = (uint)server.ServerUri.Port,
            Login = "admin",
            Password = "admin"
        };

        // The check and the add run on the dispatcher, so FoundServers is only changed there, and
        // the check sees Model.Data.Servers as it is when the queued action runs.
        Application.Current.Dispatcher.BeginInvoke(
            new Action(() =>
            {
                // A server counts as already configured if any stored server has the same
                // ServerID; a null Servers list counts as no match.
                bool UiExists(ServerData candidate) =>
                    Model.Data.Servers?.Any(s => s.Data.ServerID == candidate.ServerID) == true;

                if (UiExists(serverData))
                    return;

                FoundServers.Add(serverData);
            }));
    }

    public override void Dispose()
    {
        base.Dispose();
        _disposed = true;
    }

    /// <summary>
    /// Also reached from Apply, so saving always ends with this view model disposed and the
    /// management page shown.
    /// </summary>
    protected override void Back()
    {
        base.Back();

        Dispose();
        NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model, ViewContainer);
    }

    private bool _isSearching;
    public bool IsSearching
    {
        get => _isSearching;
        // Only FindAsync changes it: true while discovery runs, false once it ends for any reason.
        private set => RaisePropertyChanged(ref _isSearching, value);
    }

    private string _login;
    public string Login
    {
        get => _login;
        set => RaisePropertyChanged(ref _login, value);
    }

    private string _password;
    public string Password
    {
        get => _password;
        set => RaisePropertyChanged(ref _password, value);
    }

    private bool _searchSuccess;
    public bool SearchSuccess
    {
        get => _searchSuccess;
        set => RaisePropertyChanged(ref _searchSuccess, value);
    }

    public ICommand ApplyCommand { get; }
    public ListCollectionView ServersView { get; }
    public ICommand SelectAllCommand { get; }
    public ICommand DeselectAllCommand { get; }

    private bool _disposed;
}
