/*
 * Lets a user split cameras and drives between usual and long-term storage by editing a
 * LongTermStorageSettings model that the descriptor builds, then saving it. Most displayed values
 * are one-way copies of the model through Catel's ViewModelToModel mapping. Commands and
 * drag-and-drop call model methods, and their can-execute checks read those copied flags or ask
 * the model directly. Channel names are rebuilt whenever the server's video channel collection
 * changes. A descriptor Restarted event or the refresh command swaps in a fresh model, and closing
 * unhooks events and cancels a pending save.
 */
using System.Collections.Specialized;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.ConfiguratorCore.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TelreRex.Configurator.SDK;
using IChannel = TelreRex.Configurator.SDK.Models.Channels.IChannel;

namespace TelreRex.Configurator.ViewModels;

public class LongTermStorageConfigViewModel: ViewModelBase, ISettingsViewModel, IDropTarget
{
    public static readonly PropertyData ModelProperty = RegisterProperty<LongTermStorageConfigViewModel, LongTermStorageSettings>(x => x.Model, (Func<LongTermStorageSettings>?)null, null, true, true);
    public static readonly PropertyData UsualCamerasProperty = RegisterProperty<LongTermStorageConfigViewModel, ReadOnlyObservableCollection<int>>(x => x.UsualCameras, (Func<ReadOnlyObservableCollection<int>>?)null, null, true, true);
    public static readonly PropertyData LongTermCamerasProperty = RegisterProperty<LongTermStorageConfigViewModel, ReadOnlyObservableCollection<int>>(x => x.LongTermCameras, (Func<ReadOnlyObservableCollection<int>>?)null, null, true, true);
    public static readonly PropertyData UsualDrivesCountProperty = RegisterProperty<LongTermStorageConfigViewModel,int>(x => x.UsualDrivesCount, null, null, true, true);
    public static readonly PropertyData LongTermDrivesCountProperty = RegisterProperty<LongTermStorageConfigViewModel,int>(x => x.LongTermDrivesCount, null, null, true, true);
    public static readonly PropertyData CanIncreaseLongTermProperty = RegisterProperty<LongTermStorageConfigViewModel,bool>(x => x.CanIncreaseLongTerm, null, null, true, true);
    public static readonly PropertyData CanDecreaseLongTermProperty = RegisterProperty<LongTermStorageConfigViewModel,bool>(x => x.CanDecreaseLongTerm, null, null, true, true);
    public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<LongTermStorageConfigViewModel,bool>(x => x.HasUnsavedChanges, null, null, true, true);
    public static readonly PropertyData HasExternalChangesProperty = RegisterProperty<LongTermStorageConfigViewModel,bool>(x => x.HasExternalChanges, null, null, true, true);
    public static readonly PropertyData ServerChannelsNamesProperty = RegisterProperty<LongTermStorageConfigViewModel,IReadOnlyList<string>>(x => x.ServerChannelsNames, (Func<IReadOnlyList<string>>?)null, null, true, true);

    /// <summary>
    /// Kept as a field so CloseAsync can detach the handler and unsubscribe the wrapper from the
    /// server's channel collection.
    /// </summary>
    private readonly ChangeNotificationWrapper _serverChannelsNotifications;
    private readonly LongTermStorageConfigDescriptor _settingsDescriptor;
    private readonly ITraceSystem _traceSystem;
    /// <summary>
    /// Its token goes to every save, so cancelling it in CloseAsync signals cancellation to a save
    /// that is still running.
    /// </summary>
    private readonly CancellationTokenSource _lifetime;
    
    /// <summary>
    /// Replacing Model through the private setter makes each mapped property below read from the
    /// new instance.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public LongTermStorageSettings Model
    {
        get => GetValue<LongTermStorageSettings>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }
    
    [ViewModelToModel(nameof(Model), nameof(LongTermStorageSettings.UsualCameras), Mode = ViewModelToModelMode.OneWay)]
    public ReadOnlyObservableCollection<int> UsualCameras => GetValue<ReadOnlyObservableCollection<int>>(UsualCamerasProperty);
    
    [ViewModelToModel(nameof(Model), nameof(LongTermStorageSettings.LongTermCameras), Mode = ViewModelToModelMode.OneWay)]
    public ReadOnlyObservableCollection<int> LongTermCameras => GetValue<ReadOnlyObservableCollection<int>>(LongTermCamerasProperty);
    
    [ViewModelToModel(nameof(Model), nameof(LongTermStorageSettings.UsualDrivesCount), Mode = ViewModelToModelMode.OneWay)]
    public int UsualDrivesCount => GetValue<int>(UsualDrivesCountProperty);
    
    [ViewModelToModel(nameof(Model), nameof(LongTermStorageSettings.LongTermDrivesCount), Mode = ViewModelToModelMode.OneWay)]
    public int LongTermDrivesCount => GetValue<int>(LongTermDrivesCountProperty);
    
    [ViewModelToModel(nameof(Model), nameof(LongTermStorageSettings.CanIncreaseLongTerm), Mode = ViewModelToModelMode.OneWay)]
    public bool CanIncreaseLongTerm => GetValue<bool>(CanIncreaseLongTermProperty);
    
    [ViewModelToModel(nameof(Model), nameof(LongTermStorageSettings.CanDecreaseLongTerm), Mode = ViewModelToModelMode.OneWay)]
    public bool CanDecreaseLongTerm => GetValue<bool>(CanDecreaseLongTermProperty);
    
    [ViewModelToModel(nameof(Model), nameof(LongTermStorageSettings.HasUnsavedChanges), Mode = ViewModelToModelMode.OneWay)]
    public bool HasUnsavedChanges => GetValue<bool>(HasUnsavedChangesProperty);
    
    [ViewModelToModel(nameof(Model), nameof(LongTermStorageSettings.HasExternalChanges), Mode = ViewModelToModelMode.OneWay)]
    public bool HasExternalChanges => GetValue<bool>(HasExternalChangesProperty);

    public IReadOnlyList<string> ServerChannelsNames
    {
        get => GetValue<IReadOnlyList<string>>(ServerChannelsNamesProperty);
        private set => SetValue(ServerChannelsNamesProperty, value);
    }

    public SnackbarMessageQueue MessageQueue { get; }
    
    public Command MoveDiskToLongTermStorageCommand { get; }
    
    public Command MoveDiskToUsualStorageCommand { get; }
    
    public Command<int> MoveCamToLongTermStorageCommand { get; }
    
    public Command<int> MoveCamToUsualStorageCommand { get; }
    
    public Command ApplySettingsCommand { get; }
    
    public Command RefreshSettingsCommand { get; }
    
    
    public LongTermStorageConfigViewModel(LongTermStorageConfigDescriptor descriptor, ITraceSystem traceSystem)
    {
        _settingsDescriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        _traceSystem = traceSystem;
        _lifetime = new CancellationTokenSource();
        
        MessageQueue = new SnackbarMessageQueue();
        
        // The model must exist before the commands are built, because their can-execute lambdas
        // read it and its mapped flags.
        Model = _settingsDescriptor.CreateLongTermStorageConfig();
        FillChannelsNames();
        
        // Subscribing after the first FillChannelsNames keeps the names current for the rest of
        // the view model's life.
        _serverChannelsNotifications = new (_settingsDescriptor.Server.VideoChannels);
        _serverChannelsNotifications.CollectionChanged += ServerChannelsNotificationsOnCollectionChanged;
        
        // These checks read the mapped flags, so they reflect the model only as far as the mapping
        // has pushed its latest values.
        MoveDiskToLongTermStorageCommand = new(MoveDiskToLongTermStorage, () => CanIncreaseLongTerm);
        MoveDiskToUsualStorageCommand = new(MoveDiskToUsualStorage, () => CanDecreaseLongTerm);
        
        // The command parameter is ignored, and the check asks only whether one camera can move.
        // It is re-evaluated when MoveCamToUsual or MoveCamToLongTerm raises CanExecuteChanged.
        MoveCamToLongTermStorageCommand = new(MoveCamToLongTerm, (_) => Model.CanMoveToLongTerm(1));
        MoveCamToUsualStorageCommand = new(MoveCamToUsual, (_) => Model.CanMoveToUsual(1));
        
        // ExecuteApplySettingAsync catches every exception, so a failed save appears as a snackbar
        // message rather than a faulted command.
        ApplySettingsCommand = new (async () => await ExecuteApplySettingAsync(_lifetime.Token), () => HasUnsavedChanges);
        RefreshSettingsCommand = new (ExecuteRefresh, () => HasExternalChanges);
        
        _settingsDescriptor.Restarted += OnRestarted;
    }

    protected override Task CloseAsync()
    {
        _settingsDescriptor.Restarted -= OnRestarted;
        
        _serverChannelsNotifications.CollectionChanged -= ServerChannelsNotificationsOnCollectionChanged;
        _serverChannelsNotifications.UnsubscribeFromAllEvents();
        
        MessageQueue.Dispose();
        // Cancel comes before Dispose so the token is signalled while it is still valid.
        _lifetime.Cancel();
        _lifetime.Dispose();
        return base.CloseAsync();
    }

    private void OnRestarted(object? sender, EventArgs e) => ExecuteRefresh();

    private void MoveCamToUsual(int channelIndex)
    {
        Model.MoveCamToUsual(channelIndex);
        // Both commands are re-queried because moving one camera changes the room left on both
        // sides.
        MoveCamToUsualStorageCommand.RaiseCanExecuteChanged();
        MoveCamToLongTermStorageCommand.RaiseCanExecuteChanged();
    }
    
    private void MoveCamToLongTerm(int channelIndex)
    {
        Model.MoveCamToLongTerm(channelIndex);
        MoveCamToUsualStorageCommand.RaiseCanExecuteChanged();
        MoveCamToLongTermStorageCommand.RaiseCanExecuteChanged();
    }

    private void MoveDiskToUsualStorage()
    {
        Model.DecreaseLongTerm();
    }

    private void MoveDiskToLongTermStorage()
    {
        Model.IncreaseLongTerm();
    }

    private void ExecuteRefresh()
    {
        // The old model is disposed before the swap, so nothing may keep using the previous
        // instance after a refresh.
        Model.Dispose();
        Model = _settingsDescriptor.CreateLongTermStorageConfig();
    }

    private async Task ExecuteApplySettingAsync(CancellationToken cancellationToken)
    {
        try
        {
            await Model.SaveAsync(_traceSystem.Trace, cancellationToken);
        }
        catch (Exception e)
        {
            // The catch also covers the OperationCanceledException raised when the lifetime token
            // is cancelled.
            MessageQueue.Enqueue($"{Localization.SetSettingError}: {e.Message}");
        }
    }

    private void FillChannelsNames()
    {
        // ToArray takes a new snapshot on each call, so the property gets a new value rather than
        // a live query over the server collection.
        ServerChannelsNames = _settingsDescriptor.Server.VideoChannels
            .Select(cam => cam.Name)
            .ToArray();
    }

    private void ServerChannelsNotificationsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        FillChannelsNames();
    }

    public void DragOver(IDropInfo dropInfo)
    {
        // Counts the dragged cameras. A single boxed int counts as 1, a sequence as its element
        // count (three selected rows give 3), and anything else as 0.
        int GetNumCams(object? data)
        {
            if (data is int)
                return 1;
            return data is IEnumerable<object> enumerable ? enumerable.Count() : 0;
        }
        
        int numCams = GetNumCams(dropInfo.Data);
        // A payload that is not recognised returns early and leaves the drop effect as it was.
        if (numCams == 0)
            return;

        // A target that is neither list falls through to Move, so only the two camera lists are
        // limited by capacity.
        if (Equals(dropInfo.TargetCollection, LongTermCameras))
        {
            if (!Model.CanMoveToLongTerm(numCams))
            {
                dropInfo.Effects = DragDropEffects.None;
                return;
            }
        }
        else if (Equals(dropInfo.TargetCollection, UsualCameras) && !Model.CanMoveToUsual(numCams))
        {
            dropInfo.Effects = DragDropEffects.None;
            return;
        }

        dropInfo.Effects = DragDropEffects.Move;
    }

    public void Drop(IDropInfo dropInfo)
    {
        // Dropping back onto the list the drag started from does nothing.
        if (ReferenceEquals(dropInfo.DragInfo.SourceCollection, dropInfo.TargetCollection))
            return;
        
        IEnumerable<int> camToMove;
        if (dropInfo.Data is int cam)
            camToMove = Enumerable.Repeat(cam, 1);
        else if (dropInfo.Data is IEnumerable<object> enumerable)
            camToMove = enumerable.Cast<int>();
        else
            return;
        
        // There is no capacity check here, since DragOver decides whether a drop is allowed. Each
        // camera goes through MoveCam*, which refreshes both commands after every move.
        foreach (int chIndex in camToMove)
        {
            if (Equals(dropInfo.TargetCollection, LongTermCameras))
                MoveCamToLongTerm(chIndex);
            else if (Equals(dropInfo.TargetCollection, UsualCameras))
                MoveCamToUsual(chIndex);
        }
    }
}
