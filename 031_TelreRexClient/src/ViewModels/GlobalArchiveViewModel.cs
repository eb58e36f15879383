/*
 * Runs an archive workspace. The model holds a list of video panels, and one of them is selected
 * at a time. Selecting a panel wraps it in a presentation view model, hands its cells to an
 * archive grid controller, and wires cell, selection and add/remove events; the previous view is
 * unwired and destroyed. Edit mode creates a channel tree whose commands add or remove channels
 * and folders in the selected view, and a SelectionSyncManager keeps the tree and cell selections
 * in step. The player controls share the grid controller's main player, and opening their export
 * panel turns on multi-select. InitializeAsync must run before the commands are used, and
 * CloseAsync unwires everything and disposes the controller and the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.Models.GlobalArchive;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Nearly all reactions run through OnPropertyChanged. Setting SelectedArchiveVideoPanel,
    /// IsInEditMode, SelectedArchiveViewName or IsMultiSelectMode triggers the matching wiring, so
    /// code here changes state by assigning these properties rather than calling the handlers
    /// directly.
    /// </summary>
    public sealed class GlobalArchiveViewModel : ViewModelBase
    {
        #region Poperties
        /// <summary>
        /// Register the Model property so it is known in the class.
        /// </summary>
        public static readonly PropertyData ModelProperty = RegisterProperty<GlobalArchiveViewModel, GlobalArchiveModel>(x => x.Model);

        /// <summary>
        /// SupportIEditableObject = false tells Catel not to call BeginEdit, EndEdit or CancelEdit
        /// on the model during the view model's lifecycle. The ViewModelToModel mappings below read
        /// from and write to this instance.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public GlobalArchiveModel Model { get { return GetValue<GlobalArchiveModel>(ModelProperty); } private set { SetValue(ModelProperty, value); } }

        /// <summary>
        /// Catel property registrations that back the properties below. A change to any of them
        /// reaches OnPropertyChanged with the property's name.
        /// </summary>
        public static readonly PropertyData SelectedArchiveViewModelProperty = RegisterProperty<GlobalArchiveViewModel, VideoPanelBaseViewModel>(x => x.SelectedArchiveView);
        public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty<GlobalArchiveViewModel, ChannelsViewModel>(x => x.ChannelsViewModel);
        public static readonly PropertyData IsInEditModeProperty = RegisterProperty<GlobalArchiveViewModel, bool>(x => x.IsInEditMode);
        public static readonly PropertyData ArchiveVideoPanelsProperty = RegisterProperty<GlobalArchiveViewModel, ObservableCollection<VideoPanel>>(x => x.ArchiveVideoPanels);
        public static readonly PropertyData SelectedArchiveIndexProperty = RegisterProperty<GlobalArchiveViewModel, int>(x => x.SelectedArchiveIndex);
        public static readonly PropertyData SelectedArchiveVideoPanelProperty = RegisterProperty<GlobalArchiveViewModel, VideoPanel>(x => x.SelectedArchiveVideoPanel);
        public static readonly PropertyData SelectedArchiveViewNameProperty = RegisterProperty<GlobalArchiveViewModel, string>(x => x.SelectedArchiveViewName);
        public static readonly PropertyData IsCommandsInitializedProperty = RegisterProperty<GlobalArchiveViewModel, bool>(x => x.IsCommandsInitialized);
        public static readonly PropertyData CanClearSelectedViewProperty = RegisterProperty<GlobalArchiveViewModel, bool>(x => x.CanClearSelectedView);
        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<GlobalArchiveViewModel, double>(x => x.DeviceListWidth);
        public static readonly PropertyData IsMultiSelectModeProperty = RegisterProperty<GlobalArchiveViewModel, bool>(x => x.IsMultiSelectMode);

        /// <summary>
        /// Mapped onto the model by Catel, so the width is kept in GlobalArchiveModel rather than
        /// only in this view model.
        /// </summary>
        [ViewModelToModel]
        public double DeviceListWidth { get => GetValue<double>(DeviceListWidthProperty); set => SetValue(DeviceListWidthProperty, value); }
        public string SelectedArchiveViewName { get => GetValue<string>(SelectedArchiveViewNameProperty); set => SetValue(SelectedArchiveViewNameProperty, value); }
        public bool IsInEditMode { get => GetValue<bool>(IsInEditModeProperty); private set => SetValue(IsInEditModeProperty, value); }
        public bool CanClearSelectedView { get => GetValue<bool>(CanClearSelectedViewProperty); private set => SetValue(CanClearSelectedViewProperty, value); }
        public bool IsCommandsInitialized { get => GetValue<bool>(IsCommandsInitializedProperty); private set => SetValue(IsCommandsInitializedProperty, value); }
        public ArchiveViewPresentationViewModel SelectedArchiveView { get => GetValue<ArchiveViewPresentationViewModel>(SelectedArchiveViewModelProperty); private set => SetValue(SelectedArchiveViewModelProperty, value); }
        public ChannelsViewModel ChannelsViewModel { get => GetValue<ChannelsViewModel>(ChannelsViewModelProperty); private set => SetValue(ChannelsViewModelProperty, value); }
        public VideoPanel SelectedArchiveVideoPanel { get => GetValue<VideoPanel>(SelectedArchiveVideoPanelProperty); set => SetValue(SelectedArchiveVideoPanelProperty, value); }
        /// <summary>
        /// Two-way mapping to GlobalArchiveModel.SelectedViewIndex. InitializeAsync reads it to
        /// restore the selected panel, and OnPropertyChanged writes it back whenever a panel is
        /// selected.
        /// </summary>
        [ViewModelToModel(nameof(Model), nameof(GlobalArchiveModel.SelectedViewIndex), Mode = ViewModelToModelMode.TwoWay)]
        public int SelectedArchiveIndex { get => GetValue<int>(SelectedArchiveIndexProperty); private set => SetValue(SelectedArchiveIndexProperty, value); }
        public bool IsMultiSelectMode { get => GetValue<bool>(IsMultiSelectModeProperty); set => SetValue(IsMultiSelectModeProperty, value); }
        /// <summary>
        /// Reflects Model.Views, so adding to or removing from Model.Views in CreateArchiveView and
        /// DeleteArchiveView is what this list shows.
        /// </summary>
        [ViewModelToModel(nameof(Model), nameof(GlobalArchiveModel.Views))]
        public ObservableCollection<VideoPanel> ArchiveVideoPanels => GetValue<ObservableCollection<VideoPanel>>(ArchiveVideoPanelsProperty);
        #endregion

        #region Commands
        /// <summary>
        /// Public commands bound by the view. Create and Delete have CanExecute checks, and these
        /// are re-evaluated through ViewModelCommandManager.InvalidateCommands after the views list
        /// changes.
        /// </summary>
        public Command SwitchEditModeCommand { get; }
        public Command CreateArchiveViewCommand { get; }
        public Command DeleteArchiveViewCommand { get; }
        public Command ClearArchiveViewCommand { get; }
        public Command SelectAllCellCommand { get; }
        public Command DeselectAllCellsCommand { get; }
        /// <summary>
        /// Private commands that are only handed to the ChannelsViewModel while edit mode is on
        /// (see OnIsInEditModeChanged).
        /// </summary>
        private Command<IServerChannel> AddChannelCellCommand { get; }
        private Command<IServerChannel> RemoveChannelCellsCommand { get; }
        private Command<FolderStateInfo> AddFolderToViewCommand { get; }
        #endregion

        /// <summary>
        /// Created once in the constructor and disposed asynchronously in Close. It owns the main
        /// player and receives the selected view's cells.
        /// </summary>
        private readonly ArchiveGridController _archiveGridController;
        /// <summary>
        /// Receives selections from the channel tree and from the panel, and calls back
        /// SynchronizeTreeSelection or SynchronizeVideoPanelSelection to mirror each one on the
        /// other side.
        /// </summary>
        private readonly SelectionSyncManager _selectionSyncManager;
        /// <summary>
        /// Breaks the name loop. UpdateSelectedMapName copies the panel's name into
        /// SelectedArchiveViewName, and without this flag OnPropertyChanged would immediately write
        /// that same value back into the panel.
        /// </summary>
        private bool _selfUpdating;
        public PlayerControlsViewModel PlayerControlsViewModel { get; }

        /// <summary>
        /// Upper bound used by CanCreateArchiveView. With 10 views, the create command is disabled.
        /// </summary>
        private static int MaxArchiveViewCount => 10;
        private IViewModelFactory ViewModelFactory { get; }
        private IDialogService DialogService { get; }

        /// <summary>
        /// Argument checks come first so nothing is wired on bad input. The player controls are
        /// created around the grid controller's main player and bound to its common timeline
        /// controls. CheckCanClearPanel runs while no panel is selected, so CanClearSelectedView
        /// starts as false.
        /// </summary>
        public GlobalArchiveViewModel(GlobalArchiveModel model, IGridControllerFactory gridControllerFactory, IViewModelFactory viewModelFactory, IDialogService dialogService)
        {
            if (gridControllerFactory == null)
                throw new ArgumentNullException(nameof(gridControllerFactory));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            Model = model ?? throw new ArgumentNullException(nameof(model));
            // Availability follows the security tag, and the next line re-raises CanExecuteChanged
            // whenever the tag's own availability changes. That subscription is removed in
            // CloseAsync.
            SwitchEditModeCommand = new Command(ChangeEditMode, tag: SecurityCommandsTags.EditWorkspaceCommandTag);
            SecurityCommandsTags.EditWorkspaceCommandTag.CanExecuteChanged += EditWorkspaceCommandTagOnCanExecuteChanged;
            CreateArchiveViewCommand = new Command(CreateArchiveView, CanCreateArchiveView);
            DeleteArchiveViewCommand = new Command(DeleteArchiveView, CanDeleteArchiveView);
            ClearArchiveViewCommand = new Command(ClearArchiveView);
            // These lambdas read SelectedArchiveView each time they run, not at construction, so
            // they always act on the view that is selected at that moment.
            AddChannelCellCommand = new Command<IServerChannel>(
                ch => SelectedArchiveView.TryAddChannelToVideoPanel(ch),
                ch => SelectedArchiveView.CanAddChannelToVideoPanel(ch),
                Language.AddToView);
            RemoveChannelCellsCommand = new Command<IServerChannel>(
                ch => SelectedArchiveView.RemoveChannelFromVideoPanel(ch),
                ch => SelectedArchiveView.CanRemoveChannelFromVideoPanel(ch),
                Language.DeleteFromView);
            AddFolderToViewCommand = new Command<FolderStateInfo>(AddFolderToView, CanAddFolder, Language.AddToView);
            SelectAllCellCommand = new Command(SelectAllCells);
            DeselectAllCellsCommand = new Command(DeselectAllCells);
            _archiveGridController = gridControllerFactory.CreateArchiveController();
            // The first callback updates the tree from a panel selection, and the second updates
            // the panel from a tree selection.
            _selectionSyncManager = new SelectionSyncManager(SynchronizeTreeSelection, SynchronizeVideoPanelSelection);
            PlayerControlsViewModel = viewModelFactory.CreateViewModel<PlayerControlsViewModel>(_archiveGridController.MainPlayer);
            // Watched so that opening or closing the export panel switches multi-select mode. It
            // is unsubscribed in CloseAsync.
            PlayerControlsViewModel.PropertyChanged += PlayerControlsViewModel_PropertyChanged;
            _archiveGridController.CommonArchiveTimelineControls.Bind(PlayerControlsViewModel);
            CheckCanClearPanel();
        }

        /// <summary>
        /// Called on every IsSelected change of a cell in the current view. It pushes a fresh
        /// snapshot of the selected readable channels to the export panel.
        /// </summary>
        private void PanelCellsSelectionChanged()
        {
            PlayerControlsViewModel.UpdateExportPanel(SelectedChannels);
        }

        /// <summary>
        /// Only ExportPanelIsOpen matters. It is mirrored into IsMultiSelectMode, and setting that
        /// to true selects all readable cells through OnPropertyChanged. The export panel is then
        /// initialized and given the full selection, so it holds the complete list after
        /// initialization.
        /// </summary>
        private void PlayerControlsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is not PlayerControlsViewModel playerControlsViewModel)
                return;
            if (e.PropertyName == nameof(PlayerControlsViewModel.ExportPanelIsOpen))
            {
                IsMultiSelectMode = playerControlsViewModel.ExportPanelIsOpen;
                if (playerControlsViewModel.ExportPanelIsOpen)
                {
                    playerControlsViewModel.InitializeExportPanel();
                    playerControlsViewModel.UpdateExportPanel(SelectedChannels);
                }
            }
        }

        /// <summary>
        /// Builds a new list on each read. Example: four cells, three of them selected, where one
        /// selected cell is empty and one has a channel without archive read rights, yields a
        /// single channel.
        /// </summary>
        private IReadOnlyList<IServerChannel> SelectedChannels => [.. SelectedArchiveView.Cells
            .Where(c => c.IsSelected)
            .Where(x => x.Channel != null)
            .Where(x => x.Channel.CanReadArchive)
            .Select(x => x.Channel)];

        /// <summary>
        /// Clears every cell, including empty ones. No-op when no view is selected.
        /// </summary>
        private void DeselectAllCells()
        {
            if (SelectedArchiveView == null)
                return;
            foreach (var cell in SelectedArchiveView.Cells)
            {
                cell.IsSelected = false;
            }
        }

        /// <summary>
        /// Only cells with a channel that can read the archive are selected, so empty cells and
        /// channels without archive rights never join a multi-selection.
        /// </summary>
        private void SelectAllCells()
        {
            if (SelectedArchiveView == null)
                return;
            foreach (var cell in SelectedArchiveView.Cells.Where(x => x.Channel != null && x.Channel.CanReadArchive))
            {
                 cell.IsSelected = true;
            }
        }

        /// <summary>
        /// Asks first and clears nothing if the dialog returns false. ConfigureAwait(true) resumes
        /// on the captured context, so Clear runs back on the calling (UI) context.
        /// </summary>
        private async void ClearArchiveView()
        {
            if (!await ShowConfirmClearCellsDialogAsync().ConfigureAwait(true))
                return;
            SelectedArchiveVideoPanel.Clear();
        }

        private Task<bool> ShowConfirmClearCellsDialogAsync()
        {
            // The body text is followed by the panel name in quotes and a question mark.
            return DialogService.ShowConfirmDialogAsync(this, Language.ClearVideoPanelDialogTitleText, Language.ClearVideoPanelDialogBodyText +  $" \"{SelectedArchiveVideoPanel.Name}\"?");
        }

        /// <summary>
        /// Any add, remove or replace in the selected panel's cells can change whether there is
        /// anything left to clear.
        /// </summary>
        private void OnSelectedPanelCellsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CheckCanClearPanel();
        }

        /// <summary>
        /// True only when some cell has a marker or glyphs. Example: a 2x2 panel of four empty
        /// cells gives false, and placing one channel in it gives true. No panel gives false, and a
        /// panel with no cells also gives false because All is true on an empty sequence.
        /// </summary>
        private void CheckCanClearPanel()
        {
            CanClearSelectedView = SelectedArchiveVideoPanel != null && !SelectedArchiveVideoPanel.Cells.All(cell => cell.Marker == null && cell.Glyphs.Count == 0);
        }

        /// <summary>
        /// Keeps only the channels among the folder's enumerated items that can be added as active,
        /// then passes them as one batch to TryAddAbsentChannelsToVideoPanel.
        /// </summary>
        private void AddFolderToView(FolderStateInfo folder)
        {
            var channelsToAdd = folder.EnumerateAll().OfType<IServerChannel>().Where(SelectedArchiveView.CanAddActiveChannelToVideoPanel).ToArray();
            SelectedArchiveView.TryAddAbsentChannelsToVideoPanel(channelsToAdd);
        }

        /// <summary>
        /// A null folder reports true, so the command stays enabled when no parameter is bound.
        /// Otherwise it is enabled only if at least one channel in the folder can be added.
        /// </summary>
        private bool CanAddFolder(FolderStateInfo folder)
        {
            return folder == null || folder.EnumerateAll().OfType<IServerChannel>().Any(SelectedArchiveView.CanAddActiveChannelToVideoPanel);
        }

        private void EditWorkspaceCommandTagOnCanExecuteChanged(object? sender, EventArgs e)
        {
            SwitchEditModeCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only flips the flag. Creating or destroying the channel tree happens in
        /// OnIsInEditModeChanged through OnPropertyChanged.
        /// </summary>
        private void ChangeEditMode()
        {
            IsInEditMode = !IsInEditMode;
        }

        /// <summary>
        /// Restores the selection from the model's saved index. ElementAtOrDefault returns null for
        /// an out-of-range index, for example index 5 with three panels, which leaves nothing
        /// selected. Assigning the property runs the panel-selection path in OnPropertyChanged.
        /// </summary>
        protected override Task InitializeAsync()
        {
            SelectedArchiveVideoPanel = ArchiveVideoPanels.ElementAtOrDefault(SelectedArchiveIndex);
            if (SelectedArchiveVideoPanel != null)
            {
                SelectedArchiveVideoPanel.Cells.CollectionChanged += OnSelectedPanelCellsChanged;
            }
            // Set after the selection is restored so bound commands appear only once a view
            // exists.
            IsCommandsInitialized = true;
            return base.InitializeAsync();
        }

        private ArchiveViewPresentationViewModel CreateArchiveViewPresentationViewModel(VideoPanel videoPanel)
        {
            return ViewModelFactory.CreateViewModel<ArchiveViewPresentationViewModel>(videoPanel);
        }

        /// <summary>
        /// The player controls are destroyed first. Close then clears the selection, which closes
        /// the current presentation view, and disposes the controller and the model. Event
        /// subscriptions on static or shared sources are removed last.
        /// </summary>
        protected override Task CloseAsync()
        {
            CatelViewModelHelper.Destroy(PlayerControlsViewModel);
            if (SelectedArchiveVideoPanel != null)
            {
                SelectedArchiveVideoPanel.Cells.CollectionChanged -= OnSelectedPanelCellsChanged;
            }
            Close();
            SecurityCommandsTags.EditWorkspaceCommandTag.CanExecuteChanged -= EditWorkspaceCommandTagOnCanExecuteChanged;
            PlayerControlsViewModel.PropertyChanged -= PlayerControlsViewModel_PropertyChanged;
            return base.CloseAsync();
        }

        /// <summary>
        /// Setting IsInEditMode to false tears down the channel tree through OnPropertyChanged when
        /// edit mode was on. Setting the panel to null closes the current presentation view before
        /// the grid controller is disposed.
        /// </summary>
        private void Close()
        {
            IsInEditMode = false;
            SelectedArchiveVideoPanel = null;
            _archiveGridController.CommonArchiveTimelineControls.Unbind(PlayerControlsViewModel);
            // ReSharper disable once MethodSupportsCancellation
            TaskWatcher.Watch(_archiveGridController.DisposeAsync(), "archive grid controller dispose failure");
            Model.Dispose();
        }

        /// <summary>
        /// The base call runs first so Catel's own handling, including the model mappings, is done
        /// before the reactions below.
        /// </summary>
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(SelectedArchiveVideoPanel))
            {
                // Builds the new presentation view and swaps the grid's cells.
                // UpdateSelectedMapName must follow so it reads the name from the new view.
                OnArchiveVideoPanelSelected();
                UpdateSelectedMapName();
                if (SelectedArchiveVideoPanel != null)
                {
                    // Writes the index back to the model through the two-way mapping. Clearing the
                    // selection skips this, so the model keeps the last index.
                    SelectedArchiveIndex = ArchiveVideoPanels.IndexOf(SelectedArchiveVideoPanel);
                }
                // Catel supplies the previous panel in OldValue, which lets the CollectionChanged
                // subscription move from the old panel to the new one.
                var oldSelectedArchiveViewCell = (VideoPanel)e.OldValue;
                if (oldSelectedArchiveViewCell != null)
                {
                    oldSelectedArchiveViewCell.Cells.CollectionChanged -= OnSelectedPanelCellsChanged;
                }
                if (SelectedArchiveVideoPanel != null)
                {
                    SelectedArchiveVideoPanel.Cells.CollectionChanged += OnSelectedPanelCellsChanged;
                }
                CheckCanClearPanel();
                // In multi-select mode a newly selected view starts with all its readable cells
                // selected, which also refreshes the export panel.
                if (IsMultiSelectMode)
                {
                    SelectAllCells();
                }
            }
            else if (e.PropertyName == nameof(IsInEditMode))
            {
                OnIsInEditModeChanged();
            }
            else if (e.PropertyName == nameof(SelectedArchiveViewName))
            {
                // Skips the write-back when the name came from UpdateSelectedMapName, when no view
                // is selected, or when validation reports errors, so a name with errors never
                // reaches the panel.
                if (!_selfUpdating && SelectedArchiveView != null && !HasErrors)
                {
                    _selfUpdating = true;
                    SelectedArchiveView.VideoPanel.Name = SelectedArchiveViewName;
                    _selfUpdating = false;
                }
            }
            else if (e.PropertyName == nameof(IsMultiSelectMode))
            {
                if (IsMultiSelectMode)
                    SelectAllCells();
            }
        }

        /// <summary>
        /// Only changes raised by the model itself are handled, and only a change named like
        /// SelectedArchiveView refreshes the displayed name.
        /// </summary>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            if (ReferenceEquals(sender, Model))
            {
                if(e.PropertyName == nameof(SelectedArchiveView))
                {
                    UpdateSelectedMapName();
                }
            }
        }

        /// <summary>
        /// Gives null when no view is selected. The flag stops OnPropertyChanged from copying the
        /// value back into the panel.
        /// </summary>
        private void UpdateSelectedMapName()
        {
            _selfUpdating = true;
            SelectedArchiveViewName = SelectedArchiveView?.VideoPanel.Name;
            _selfUpdating = false;
        }

        /// <summary>
        /// Entering edit mode creates a channel tree, gives it the three private commands and
        /// closes the export panel. Leaving unwires and destroys the tree, then reopens the export
        /// panel only if the player controls still report it open. In both cases the mode is passed
        /// on to the view and playback is paused.
        /// </summary>
        private void OnIsInEditModeChanged()
        {
            if (IsInEditMode)
            {
                // A fresh tree is created each time edit mode turns on. It is released in the else
                // branch, so ChannelsViewModel is null outside edit mode.
                ChannelsViewModel = ViewModelFactory.CreateViewModel<ChannelsViewModel>(null);
                ChannelsViewModel.ChannelConnectCommand = AddChannelCellCommand;
                ChannelsViewModel.AddFolderToViewCommand = AddFolderToViewCommand;
                ChannelsViewModel.ChannelDisconnectCommand = RemoveChannelCellsCommand;
                ChannelsViewModel.PropertyChanged += ChannelsViewModelOnPropertyChanged;
                ChannelsViewModel.VideoCellVmDropped += ChannelsVmOnVideoCellVmDropped;
                CloseExportPanel();
            }
            else
            {
                ChannelsViewModel.PropertyChanged -= ChannelsViewModelOnPropertyChanged;
                ChannelsViewModel.VideoCellVmDropped -= ChannelsVmOnVideoCellVmDropped;
                CatelViewModelHelper.Destroy(ChannelsViewModel);
                ChannelsViewModel = null;
                if (PlayerControlsViewModel.ExportPanelIsOpen)
                {
                    OpenExportPanel();
                }
            }
            SelectedArchiveView?.SwitchEditMode(IsInEditMode);
            _archiveGridController.MainPlayer.Pause();
        }

        /// <summary>
        /// The new view is built before the old one is closed. The archive position is read before
        /// the cells change and reapplied afterwards, so the new view continues at the same time.
        /// DateTime.MinValue means no position and leaves the new cells unpositioned.
        /// </summary>
        private void OnArchiveVideoPanelSelected()
        {
            var oldSelectedArchiveView = SelectedArchiveView;
            SelectedArchiveView = SelectedArchiveVideoPanel != null ? CreateArchiveViewPresentationViewModel(SelectedArchiveVideoPanel) : null;
            try
            {
                _archiveGridController.MainPlayer.Pause();
                if (oldSelectedArchiveView != null)
                {
                    CloseArchiveView(oldSelectedArchiveView);
                }
                var position = _archiveGridController.ArchivePosition;
                if (SelectedArchiveView != null)
                {
                    SelectedArchiveView.IsInEditMode = IsInEditMode;
                    // The task is not awaited. The subscriptions that follow forward later cell
                    // additions, removals and selection changes to the grid controller and to the
                    // export panel.
                    _archiveGridController.SetCellsAsync(SelectedArchiveView.Cells);
                    SelectedArchiveView.PropertyChanged += SelectedArchiveViewOnPropertyChanged;
                    SelectedArchiveView.CellViewModelsCreated += SelectedArchiveViewOnCellViewModelsCreated;
                    SelectedArchiveView.CellViewModelsRemoved += SelectedArchiveViewOnCellViewModelsRemoved;
                    if (SelectedArchiveView.Cells != null)
                    {
                        SelectedArchiveView.Cells.CollectionChanged += SelectedCellsOnCollectionChanged;
                        foreach (var cell in SelectedArchiveView.Cells)
                        {
                            cell.PropertyChanged += CellOnPropertyChanged;
                        }
                    }
                }
                if(position != DateTime.MinValue)
                    _archiveGridController.SetArchivePosition(position);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only IsSelected changes on cell view models matter. They refresh the export panel's
        /// channel list.
        /// </summary>
        private void CellOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (!(sender is VideoCellBaseViewModel))
                return;
            if (e.PropertyName == nameof(VideoCellBaseViewModel.IsSelected))
            {
                PanelCellsSelectionChanged();
            }
        }

        /// <summary>
        /// Keeps one CellOnPropertyChanged subscription per cell as cells come and go. Replace,
        /// Move and Reset change no subscriptions, and any other action throws.
        /// </summary>
        private void SelectedCellsOnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (var cellViewModel in e.NewItems!.OfType<VideoCellBaseViewModel>())
                    {
                        cellViewModel.PropertyChanged += CellOnPropertyChanged;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (var cellViewModel in e.OldItems!.OfType<VideoCellBaseViewModel>())
                    {
                        cellViewModel.PropertyChanged -= CellOnPropertyChanged;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Forwards removed cell view models to the grid controller.
        /// </summary>
        private void SelectedArchiveViewOnCellViewModelsRemoved(object? sender, IReadOnlyList<VideoCellBaseViewModel> videoCellBaseViewModels)
        {
            try
            {
                _archiveGridController.RemoveCells(videoCellBaseViewModels);
            }
            catch (Exception)
            {
                //скорее всего закрывается streaming controller при закрытии программы
            }
        }

        /// <summary>
        /// Forwards newly created cell view models to the grid controller.
        /// </summary>
        private void SelectedArchiveViewOnCellViewModelsCreated(object? sender, IReadOnlyList<VideoCellBaseViewModel> videoCellBaseViewModels)
        {
            try
            {
                _archiveGridController.AddCells(videoCellBaseViewModels);
            }
            catch (Exception)
            {
                //скорее всего закрывается streaming controller при закрытии программы
            }
        }

        /// <summary>
        /// Undoes each subscription made in OnArchiveVideoPanelSelected before destroying the view,
        /// so the destroyed view's events no longer reach this view model.
        /// </summary>
        private void CloseArchiveView(ArchiveViewPresentationViewModel oldSelectedArchiveView)
        {
            oldSelectedArchiveView.PropertyChanged -= SelectedArchiveViewOnPropertyChanged;
            oldSelectedArchiveView.CellViewModelsCreated -= SelectedArchiveViewOnCellViewModelsCreated;
            oldSelectedArchiveView.CellViewModelsRemoved -= SelectedArchiveViewOnCellViewModelsRemoved;
            if (oldSelectedArchiveView.Cells != null)
            {
                foreach (var cell in oldSelectedArchiveView.Cells)
                {
                    cell.PropertyChanged -= CellOnPropertyChanged;
                }
                oldSelectedArchiveView.Cells.CollectionChanged -= SelectedCellsOnCollectionChanged;
            }
            CatelViewModelHelper.Destroy(oldSelectedArchiveView);
        }

        /// <summary>
        /// Example: with 9 views a new one can be created, and with 10 it cannot.
        /// </summary>
        private bool CanCreateArchiveView()
        {
            return ArchiveVideoPanels.Count < MaxArchiveViewCount;
        }

        /// <summary>
        /// At least one view always remains, so with a single view delete is disabled.
        /// </summary>
        private bool CanDeleteArchiveView()
        {
            return ArchiveVideoPanels.Count > 1;
        }

        /// <summary>
        /// The view to delete is looked up in Model.Views by equality with the selected view's
        /// panel, and nothing happens if there is none. After confirmation it is removed, commands
        /// are re-evaluated, and the first panel is selected. That selection builds a new
        /// SelectedArchiveView, which is the one put into edit mode.
        /// </summary>
        private async void DeleteArchiveView()
        {
            if (SelectedArchiveView == null)
                return;
            var toDelete = Model.Views.FirstOrDefault(v => Equals(v, SelectedArchiveView.VideoPanel));
            if (toDelete == null)
                return;
            if (!await ShowConfirmDeleteView().ConfigureAwait(true))
                return;
            Model.Views.Remove(toDelete);
            ViewModelCommandManager.InvalidateCommands();
            SelectedArchiveVideoPanel = ArchiveVideoPanels.FirstOrDefault();
            if (SelectedArchiveView != null)
                SelectedArchiveView.IsInEditMode = true;
        }

        private Task<bool> ShowConfirmDeleteView()
        {
            return DialogService.ShowConfirmDialogAsync(this, Language.DeleteArchiveViewTitle, Language.DeleteArchiveViewBody);
        }

        /// <summary>
        /// Adds an empty 2x2 panel with a unique name and selects it as the last item. Selecting it
        /// rebuilds SelectedArchiveView, and the new view is put into edit mode.
        /// </summary>
        private void CreateArchiveView()
        {
            var viewName = GetUniqueViewName();
            var panel = VideoPanelFactory.CreateEmptyPanel(viewName, 2, 2);
            panel.Name = viewName;
            Model.Views.Add(panel);
            ViewModelCommandManager.InvalidateCommands();
            SelectedArchiveVideoPanel = ArchiveVideoPanels.Last();
            
            if (SelectedArchiveView != null)
                SelectedArchiveView.IsInEditMode = true;
        }

        /// <summary>
        /// The localized base name falls back to an empty string when null. It is passed with the
        /// current panel names and a two-placeholder format to UniqueNameHelper.
        /// </summary>
        private string GetUniqueViewName()
        {
            var viewNameLocal = Language.View ?? "";
            return UniqueNameHelper.GetUniqueName(ArchiveVideoPanels.Select(v => v.Name).ToList(), viewNameLocal, "{0} ({1})");
        }

        /// <summary>
        /// A cell dropped onto the channel tree is emptied in the panel.
        /// </summary>
        private void ChannelsVmOnVideoCellVmDropped(object? sender, VideoCellBaseViewModel cellVm)
        {
            ClearCell(cellVm);
        }

        /// <summary>
        /// Relies on the presentation view's cells having the same order as VideoPanel.Cells, so
        /// the index found in one addresses the other. Index -1 (not found) changes nothing.
        /// </summary>
        private void ClearCell(VideoCellBaseViewModel cellVm)
        {
            var idx = SelectedArchiveView.Cells.IndexOf(cellVm);
            if (idx > -1)
                SelectedArchiveView.VideoPanel.Cells[idx] = VideoCell.Empty();
        }

        /// <summary>
        /// The tree's selection goes to the sync manager, which calls
        /// SynchronizeVideoPanelSelection.
        /// </summary>
        private void ChannelsViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChannelsViewModel.SelectedItem))
            {
                _selectionSyncManager.ChannelSelectedItem = ChannelsViewModel.SelectedItem;
            }
        }

        /// <summary>
        /// A cell selection goes to the sync manager, which calls SynchronizeTreeSelection. A
        /// change to BackupArchiveViewModel pauses playback.
        /// </summary>
        private void SelectedArchiveViewOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ArchiveViewPresentationViewModel.SelectedVideoCell))
            {
                _selectionSyncManager.PanelSelectedItem = SelectedArchiveView.SelectedVideoCell?.VideoCell;
            }
            else if(e.PropertyName == nameof(ArchiveViewPresentationViewModel.BackupArchiveViewModel))
                _archiveGridController.MainPlayer.Pause();
        }

        /// <summary>
        /// A channel item selects the cell with the same marker, or none if no cell matches. Any
        /// other tree item clears the cell selection.
        /// </summary>
        private void SynchronizeVideoPanelSelection(TreeObjectViewModel treeObjectViewModel)
        {
            VideoCellBaseViewModel? cellVm = null;
            if (treeObjectViewModel is TreeChannelViewModel channelVm)
                cellVm = SelectedArchiveView.Cells.FirstOrDefault(c => c.Marker == channelVm.Channel.Marker);
            SelectedArchiveView.SelectedVideoCell = cellVm;
        }

        /// <summary>
        /// Outside edit mode there is no channel tree, so this does nothing.
        /// </summary>
        private void SynchronizeTreeSelection(IMarked videoCell)
        {
            ChannelsViewModel?.SelectChannel(videoCell?.Marker);
        }

        /// <summary>
        /// The change returns through PlayerControlsViewModel_PropertyChanged and turns
        /// multi-select mode off.
        /// </summary>
        private void CloseExportPanel()
        {
            PlayerControlsViewModel.ExportPanelIsOpen = false;
        }

        /// <summary>
        /// When the property actually changes, the handler turns multi-select mode back on and
        /// initializes and refills the export panel.
        /// </summary>
        private void OpenExportPanel()
        {
            PlayerControlsViewModel.ExportPanelIsOpen = true;
        }
    }
}
