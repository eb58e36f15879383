/*
 * Shared base for a WPF screen where the user picks what to process and a subclass-supplied job
 * then runs in the background while result messages are collected. The start command runs
 * StartAsync through Task.Run. It is enabled only while nothing is processing and no messages have
 * been collected, and every property change and every change to Messages re-queries that
 * condition. Channel items added to ChannelsSelections are subscribed so that a tri-state "all
 * selected" flag and an "any selected" flag follow them. Background messages reach the collection
 * through the dispatcher captured in the constructor, and Dispose unhooks all of this.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using ConfigGUI.ViewModel.Base;
using Config.GUI.Helpers.Wpf;
using JetBrains.Annotations;
using TelreRex.Analytics.Core;


namespace ConfigGUI.ViewModel;

public abstract class ImportExportConfigurationViewModelBase<TView>
    : HttpServiceViewModel<TView, ImportExportConfigurationConstructorArgs>
    , IDataErrorInfo
    where TView : System.Windows.FrameworkElement
{
    /// <summary>
    /// Set by subclasses while their job runs; a true value disables StartCommand through CanStart.
    /// </summary>
    private bool _isProcessing;
    private bool _isUsersSelected;
    private bool _isStorageSettingsSelected;
    private bool _isServerNameSelected;
    private bool _isIntegrationSettingsSelected;
    /// <summary>
    /// Tri-state: true when every channel item is selected, false when none are or the list is
    /// empty, null for a mix.
    /// </summary>
    private bool? _isAllSelected;
    private bool _isAnySelected;
    private readonly CommandHandler _startCommand;

    public bool IsProcessing
    {
        get => _isProcessing;
        protected set => RaisePropertyChanged(ref _isProcessing, value);
    }

    public bool IsUsersSelected
    {
        get => _isUsersSelected;
        set => RaisePropertyChanged(ref _isUsersSelected, value);
    }

    public bool IsStorageSettingsSelected
    {
        get => _isStorageSettingsSelected;
        set => RaisePropertyChanged(ref _isStorageSettingsSelected, value);
    }

    public bool IsServerNameSelected
    {
        get => _isServerNameSelected;
        set => RaisePropertyChanged(ref _isServerNameSelected, value);
    }

    public bool IsIntegrationSettingsSelected
    {
        get => _isIntegrationSettingsSelected;
        set => RaisePropertyChanged(ref _isIntegrationSettingsSelected, value);
    }

    public bool? IsAllSelected
    {
        get => _isAllSelected;
        set => RaisePropertyChanged(ref _isAllSelected, value);
    }

    public bool IsAnySelected
    {
        get => _isAnySelected;
        private set => RaisePropertyChanged(ref _isAnySelected, value);
    }
        
    public ICommand StartCommand { get; }

    public ObservableCollection<string> Messages { get; } = [];

    public ICommand CheckAllCommand { get; }

    public ObservableCollection<SelectableObjectWrapper> ChannelsSelections { get; } = [];

    protected Dispatcher Dispatcher { get; }

    /// <summary>
    /// One token per subscribed channel item; disposing a token removes that item's PropertyChanged
    /// handler.
    /// </summary>
    private readonly List<DisposableToken<SelectableObjectWrapper>> _selectionsNotifications = [];
    /// <summary>
    /// Cancelled at the start of Dispose, so subclasses can watch it to stop background work.
    /// </summary>
    protected readonly CancellationTokenSource LifeTime = new();

    protected ImportExportConfigurationViewModelBase(TelreRex.Analytics.SDK.Http.AnalyticServiceHttp httpService) 
        : base(httpService)
    {
        // Captures the dispatcher of the constructing thread; AddMessage and AddMessages post to
        // it because StartAsync runs on a thread-pool thread.
        Dispatcher = Dispatcher.CurrentDispatcher;
            
        Messages.CollectionChanged += MessagesOnCollectionChanged;
            
        StartCommand = _startCommand = new CommandHandler(
            () => Task.Run(StartAsync),
            CanStart);

        CheckAllCommand = new CommandHandler(CheckAll);

        IsAllSelected = false;
            
        ChannelsSelections.CollectionChanged += ChannelsSelections_CollectionChanged;
    }

    public override void Dispose()
    {
        // A cancelled LifeTime marks a Dispose that has already run, so a second call returns here
        // instead of disposing the source twice.
        if(LifeTime.IsCancellationRequested)
            return;

        LifeTime.Cancel();

        Messages.CollectionChanged -= MessagesOnCollectionChanged;
            
        ChannelsSelections.CollectionChanged -= ChannelsSelections_CollectionChanged;
        foreach (var token in _selectionsNotifications)
            token.Dispose();
            
        LifeTime.Dispose();
            
        base.Dispose();
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
            
        // Any property change, such as IsProcessing flipping, makes WPF ask CanStart again.
        _startCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Under this base rule, once any message has been added the job cannot be started again,
    /// because nothing in this class clears Messages.
    /// </summary>
    protected virtual bool CanStart()
        => IsProcessing == false
           && Messages.Count == 0;

    private void MessagesOnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        => _startCommand.RaiseCanExecuteChanged();

    protected abstract Task StartAsync();

    protected override void Back()
    {
        NavigationManager.NavigateTo<View.ServerManage, ServerManageViewModel, Model.Data.DataModel>(
            Model.Data,
            ViewContainer,
            _httpService);
    }

    /// <summary>
    /// Posts without waiting, so the message appears only after the dispatcher runs the callback,
    /// not when this method returns.
    /// </summary>
    protected void AddMessage(string message)
        => Dispatcher.BeginInvoke(() =>
        {
            Messages.Add(message);
            OnPropertyChanged(nameof(Messages));
        });

    protected void AddMessages(IReadOnlyList<string> messages)
        => Dispatcher.BeginInvoke(() =>
        {
            foreach (var message in messages)
            {
                Messages.Add(message);
            }
            OnPropertyChanged(nameof(Messages));
        });

    /// <summary>
    /// No column reports an error by default; subclasses can override this to give field errors to
    /// WPF bindings.
    /// </summary>
    public virtual string this[string columnName]
    {
        get => string.Empty;
    }

    public string Error
    {
        get => string.Empty;
    }

    private void CheckAll()
    {
        // A null (mixed) state counts as false, so every item is cleared.
        var newState = IsAllSelected ?? false;
        using (CreateIgnorePropertyChangedMonitor())
        {
            foreach (var item in ChannelsSelections)
            {
                item.IsSelected = newState;
            }
        }
        UpdateIsAllSelected();
    }
        
    private int _ignorePropertyChangedCounter = 0;
    /// <summary>
    /// Wraps an increment and a matching decrement of _ignorePropertyChangedCounter;
    /// ItemOnPropertyChanged returns early while the counter is above zero.
    /// </summary>
    private IDisposable CreateIgnorePropertyChangedMonitor()
        => new DisposableToken(
            () => Interlocked.Increment(ref _ignorePropertyChangedCounter),
            () => Interlocked.Decrement(ref _ignorePropertyChangedCounter)
        );

    private void ItemOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if(_ignorePropertyChangedCounter > 0)
            return;
            
        UpdateIsAllSelected();
    }

    private void UpdateIsAllSelected()
    {
        // Example: 3 items with 2 selected match neither flag, so IsAllSelected becomes null while
        // IsAnySelected is true. Any() keeps an empty list from counting as all selected, so an
        // empty list ends up false.
        bool areAllSelected = ChannelsSelections.Any() && ChannelsSelections.All(item => item.IsSelected);
        bool areAllNotSelected = ChannelsSelections.All(item => !item.IsSelected);

        if (areAllSelected)
            IsAllSelected = true;
        else if (areAllNotSelected)
            IsAllSelected = false;
        else
            IsAllSelected = null;
            
        IsAnySelected = ChannelsSelections.Any(item => item.IsSelected);
    }

    private void ChannelsSelections_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            // Only additions are handled; each new item is subscribed, and its unsubscribe is kept
            // as a token for Dispose.
            case  System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                if (e.NewItems == null)
                    return;
                    
                foreach (var newChannelSelectionViewModel in e.NewItems.OfType<SelectableObjectWrapper>())
                {
                    newChannelSelectionViewModel.PropertyChanged += Item_PropertyChanged;
                    _selectionsNotifications.Add(new DisposableToken<SelectableObjectWrapper>(
                        newChannelSelectionViewModel,
                        i => i.PropertyChanged -= Item_PropertyChanged));
                }
                UpdateIsAllSelected();
                break;
                 
            default:
                break;
        }
    }

    private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        UpdateIsAllSelected();
    }
}
