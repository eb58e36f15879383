/*
 * Backs an object-map editing widget. It exposes the provider's map tree, the map that is
 * currently selected and a channel list, and it turns user commands into changes on the provider
 * and the widget. Selecting a tree item sets SelectedMap, and OnPropertyChanged then rebuilds
 * SelectedMapVM for that map and pushes ViewMode into it. A SelectionSyncManager keeps the
 * channel-list selection and the map-panel selection in step in both directions. The constructor
 * subscribes to tree change events so the export command can re-query whether it is available, and
 * CloseAsync removes those subscriptions. Export and import run as background tasks, and both the
 * export task and the import dialog toggle export/import mode once they finish.
 */
using Catel;
using Catel.Collections;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.MVVM.Views;
using Catel.Services;
using Catel.Threading;
using TelreRex.Client;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Controls.TreeView;
using TelreRex.Client.Models;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap.ViewModels
{
    /// <summary>
    /// Implements ISelectedTreeItemOwner through the SelectedItem property. The ViewModelToModel
    /// properties below are mapped by Catel onto properties of Widget or ObjectMapProvider.
    /// </summary>
    public class ObjectMapEditViewModel : ViewModelBase, ISelectedTreeItemOwner
    {
        /// <summary>
        /// Флаг нужен, чтобы не перезаписывать имя, пока мы перезаписываем выбранный item
        /// </summary>
        private bool _selfUpdating;
        /// <summary>
        /// Receives selection changes from SelectedMap_PropertyChanged and
        /// ChannelsViewModel_PropertyChanged. It is given SynchronizeTreeSelection and
        /// SynchronizeVideoPanelSelection as its two callbacks.
        /// </summary>
        private readonly SelectionSyncManager _selectionSyncManager;

        /// <summary>
        /// Declared ahead of the Widget property that uses it. Because Widget is marked as a model,
        /// ViewMode and DeviceListWidth can map onto it.
        /// </summary>
        public static readonly PropertyData WidgetProperty = RegisterProperty<ObjectMapEditViewModel, ObjectMapWidget>(x => x.Widget);

        /// <summary>
        /// Mirrors Widget.ViewMode. A change here is also forwarded to SelectedMapVM in
        /// OnPropertyChanged.
        /// </summary>
        [ViewModelToModel(nameof(Widget), nameof(ObjectMapWidget.ViewMode))]
        public ObjectMapViewMode ViewMode
        {
            get { return GetValue<ObjectMapViewMode>(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }
        public static readonly PropertyData ViewModeProperty = RegisterProperty<ObjectMapEditViewModel, ObjectMapViewMode>(x => x.ViewMode);

        /// <summary>
        /// Holds a label for each ObjectMapViewMode value, built once in the constructor by
        /// GetViewModes.
        /// </summary>
        public Dictionary<ObjectMapViewMode, string> ViewModes
        {
            get { return GetValue<Dictionary<ObjectMapViewMode, string>>(ViewModesProperty); }
            set { SetValue(ViewModesProperty, value); }
        }
        public static readonly PropertyData ViewModesProperty = RegisterProperty<ObjectMapEditViewModel, Dictionary<ObjectMapViewMode, string>>(x => x.ViewModes);

        /// <summary>
        /// Set from OnPropertyChanged when a TreeContent whose ContentID matches a map is selected.
        /// Each change replaces SelectedMapVM.
        /// </summary>
        public ObjectMap? SelectedMap
        {
            get { return GetValue<ObjectMap>(SelectedMapProperty); }
            set { SetValue(SelectedMapProperty, value); }
        }
        public static readonly PropertyData SelectedMapProperty = RegisterProperty<ObjectMapEditViewModel, ObjectMap>(x => x.SelectedMap);

        /// <summary>
        /// Created and destroyed only in the SelectedMap branch of OnPropertyChanged, and it is
        /// null while no map is selected.
        /// </summary>
        public SelectedMapViewModel? SelectedMapVM
        {
            get { return GetValue<SelectedMapViewModel>(SelectedMapViewModelProperty); }
            set { SetValue(SelectedMapViewModelProperty, value); }
        }
        public static readonly PropertyData SelectedMapViewModelProperty = RegisterProperty<ObjectMapEditViewModel, SelectedMapViewModel>(x => x.SelectedMapVM);

        /// <summary>
        /// Editable name of the selected tree item. Writes from the view are copied to the item and
        /// to the map in OnPropertyChanged, unless _selfUpdating is set.
        /// </summary>
        public string SelectedItemName
        {
            get { return GetValue<string>(SelectedItemNameProperty); }
            set { SetValue(SelectedItemNameProperty, value); }
        }
        public static readonly PropertyData SelectedItemNameProperty = RegisterProperty<ObjectMapEditViewModel, string>(x => x.SelectedItemName);

        /// <summary>
        /// Created in ShowChannels during InitializeAsync, then destroyed and set to null in
        /// CloseAsync.
        /// </summary>
        public ChannelsViewModel ChannelsVm
        {
            get { return GetValue<ChannelsViewModel>(ChannelsVmProperty); }
            private set { SetValue(ChannelsVmProperty, value); }
        }
        public static readonly PropertyData ChannelsVmProperty = RegisterProperty<ObjectMapEditViewModel, ChannelsViewModel>(x => x.ChannelsVm);

        /// <summary>
        /// Starts as true and is flipped by OpenObjectMapsCommand.
        /// </summary>
        public bool IsObjectMapsOpened
        {
            get { return GetValue<bool>(IsObjectMapsOpenedProperty); }
            private set { SetValue(IsObjectMapsOpenedProperty, value); }
        }
        public static readonly PropertyData IsObjectMapsOpenedProperty = RegisterProperty<ObjectMapEditViewModel, bool>(x => x.IsObjectMapsOpened, defaultValue: true);

        /// <summary>
        /// Ширина списка устройств
        /// </summary>
        [ViewModelToModel(nameof(Widget), nameof(ObjectMapWidget.DeviceListWidth))]
        public double DeviceListWidth
        {
            get { return GetValue<double>(DeviceListWidthProperty); }
            set { SetValue(DeviceListWidthProperty, value); }
        }
        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<ObjectMapEditViewModel, double>(x => x.DeviceListWidth);

        /// <summary>
        /// Marked as a model so that Catel reports Widget property changes to
        /// OnModelPropertyChanged and maps the ViewModelToModel properties onto it.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public ObjectMapWidget Widget
        {
            get { return GetValue<ObjectMapWidget>(WidgetProperty); }
            private set { SetValue(WidgetProperty, value); }
        }

        /// <summary>
        /// Also a model, so that Maps below follows the provider's Maps collection.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public IObjectMapProvider ObjectMapProvider
        {
            get { return GetValue<IObjectMapProvider>(ObjectMapProviderProperty); }
            private set { SetValue(ObjectMapProviderProperty, value); }
        }
        public static readonly PropertyData ObjectMapProviderProperty = RegisterProperty<ObjectMapEditViewModel, IObjectMapProvider>(x => x.ObjectMapProvider);

        [ViewModelToModel(nameof(ObjectMapProvider), nameof(ObjectMapProvider.Maps))]
        public ReadOnlyObservableCollection<ObjectMap> Maps
        {
            get { return GetValue<ReadOnlyObservableCollection<ObjectMap>>(MapsProperty); }
            set { SetValue(MapsProperty, value); }
        }
        public static readonly PropertyData MapsProperty = RegisterProperty<ObjectMapEditViewModel, ReadOnlyObservableCollection<ObjectMap>>(x => x.Maps);

        /// <summary>
        /// Copied from AppOptions.BetaFeaturesEnabled in the constructor and never reassigned.
        /// </summary>
        public bool IsFeaturesEnabled { get; }

        #region Tasks evaluate
        /// <summary>
        /// Selected node of the map tree. Assigning a TreeContent selects its map, and both
        /// delete-selected commands act on this node.
        /// </summary>
        public TreeItem? SelectedItem
        {
            get { return GetValue<TreeItem>(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        public static readonly PropertyData SelectedItemProperty =
            RegisterProperty<ObjectMapEditViewModel, TreeItem>(x => x.SelectedItem, defaultValue: null);

        /// <summary>
        /// Set in InitializeAsync to the widget's ExpandedFoldersID instance, so adding an ID here,
        /// as CreateNewFolder does, changes the widget's collection.
        /// </summary>
        public ObservableCollection<string> ExpandedFoldersID
        {
            get { return GetValue<ObservableCollection<string>>(ExpandedFoldersIDProperty); }
            set { SetValue(ExpandedFoldersIDProperty, value); }
        }
        public static readonly PropertyData ExpandedFoldersIDProperty =
            RegisterProperty<ObjectMapEditViewModel, ObservableCollection<string>>(x => x.ExpandedFoldersID, defaultValue: null);

        /// <summary>
        /// Flipped by ActivateExportImportMode. Turning it off clears IsChecked on each top-level
        /// tree item.
        /// </summary>
        public bool IsActiveExportImportMode
        {
            get { return GetValue<bool>(IsActiveExportImportModeProperty); }
            private set { SetValue(IsActiveExportImportModeProperty, value); }
        }
        public static readonly PropertyData IsActiveExportImportModeProperty = RegisterProperty<ObjectMapEditViewModel, bool>(x => x.IsActiveExportImportMode);

        /// <summary>
        /// Built in the constructor from the provider and the widget's expanded folder IDs.
        /// </summary>
        public TreeDropHandler DropHandler { get; }

        public Command CreateObjectMapCommand { get; }

        /// <summary>
        /// The parameter is a channel. ShowChannels hands this command to ChannelsVm as its connect
        /// command and the next one as its disconnect command.
        /// </summary>
        public Command<TelreRex.Client.SDK.IServerChannel> AddCameraCommand { get; }

        public Command<TelreRex.Client.SDK.IServerChannel> DeleteChannelCommand { get; }

        public Command OpenObjectMapsCommand { get; }

        public Command DeleteSelectedContentCommand { get; }

        public Command CreateNewFolderCommand { get; }

        public Command DeleteSelectedFolderCommand { get; }

        public Command<TreeFolder> DeleteTreeFolderCommand { get; }

        public Command<TreeContent> DeleteTreeContentCommand { get; }

        public Command ExpandAllFoldersCommand { get; }

        public Command CollapseAllFoldersCommand { get; }

        public Command<TreeFolder> ExpandFolderCommand { get; }

        public Command<TreeFolder> CollapseFolderCommand { get; }

        public Command<TreeContent> ChangeObjectMapImageCommand { get; }

        public Command ActivateExportImportModeCommand { get; }

        public Command ExportMapsCommand { get; }

        public Command ImportMapsCommand { get; }

        #endregion

        /// <summary>
        /// Services taken from the constructor. DialogService shows confirmations and messages, and
        /// BackgroundTaskService runs export and import.
        /// </summary>
        private IViewModelFactory ViewModelFactory { get; }
        private IDialogService DialogService { get; }
        private IBackgroundTaskService BackgroundTaskService { get; }
        private IAppOptions AppOptions { get; }

        public ObjectMapEditViewModel(
            ObjectMapWidget widget,
            IObjectMapProvider objectMapProvider,
            IViewModelFactory viewModelFactory,
            IDialogService dialogService,
            IBackgroundTaskService backgroundTaskService,
            IAppOptions appOptions)
        {
            // Each dependency is checked first, so a null argument fails construction with
            // ArgumentNullException before any command or subscription exists.
            Widget = widget ?? throw new ArgumentNullException(nameof(widget));
            ObjectMapProvider = objectMapProvider ?? throw new ArgumentNullException(nameof(objectMapProvider));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
            AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));

            // The first callback maps a selected panel element to a channel in ChannelsVm. The
            // second maps a selected channel-tree object to an element on the map panel.
            _selectionSyncManager = new SelectionSyncManager(SynchronizeTreeSelection, SynchronizeVideoPanelSelection);

            // Both commands are enabled per channel. Adding needs a non-null channel that
            // ServerChannelHelper accepts, and removing needs the channel to already be on
            // SelectedMap.
            AddCameraCommand = new Command<TelreRex.Client.SDK.IServerChannel>(AddCamera, CanAddChannel, Language.AddToObjectMap);
            DeleteChannelCommand = new Command<TelreRex.Client.SDK.IServerChannel>(DeleteChannel, CanRemoveChannel, Language.DeleteFromObjectMap);
            OpenObjectMapsCommand = new Command(OpenObjectMaps);
            // The async operations are passed to TaskWatcher.Watch together with a failure
            // message; the command itself does not await them.
            ChangeObjectMapImageCommand = new Command<TreeContent>(x => TaskWatcher.Watch(ChangeObjectMapImageAsync(x), "Change image failed!"));
            CreateObjectMapCommand = new Command(() => TaskWatcher.Watch(CreateObjectMapAsync(), "Create map failed!"));
            CreateNewFolderCommand = new Command(CreateNewFolder);
            // These two can-execute checks look only at the runtime type of SelectedItem.
            DeleteSelectedContentCommand = new Command(DeleteSelectedContent, CanDeleteContent);
            DeleteSelectedFolderCommand = new Command(DeleteSelectedFolder, CanDeleteFolder);
            DeleteTreeContentCommand = new Command<TreeContent>(DeleteTreeContent);
            DeleteTreeFolderCommand = new Command<TreeFolder>(DeleteTreeFolder);
            ExpandAllFoldersCommand = new Command(ExpandAllFolders);
            CollapseAllFoldersCommand = new Command(CollapseAllFolders);
            ExpandFolderCommand = new Command<TreeFolder>(ExpandFolder);
            CollapseFolderCommand = new Command<TreeFolder>(CollapseFolder);
            ActivateExportImportModeCommand = new Command(ActivateExportImportMode);
            // Export is queued as a background task. Its can-execute check requires at least one
            // checked TreeContent in the provider's tree.
            ExportMapsCommand = new Command(() =>
            {
                BackgroundTaskService.Add(new BackgroundTaskConfig(
                    name: Language.ExportMap,
                    description: string.Empty,
                    action: ExportMaps));
            },
            () =>
            {
                return TreeItemsManipulator.ExistCheckedTreeContent(ObjectMapProvider.TreeItems);
            });
            ImportMapsCommand = new Command(() => TaskWatcher.Watch(ShowDialogImportMapsAsync(), "Import map failed!"));

            // The handler is given the widget's expanded-folder collection along with the
            // provider.
            DropHandler = new TreeDropHandler(objectMapProvider, Widget.ExpandedFoldersID);

            // Enum.GetValues yields the defined ObjectMapViewMode values, and ViewModes gets one
            // entry for each of them.
            ViewModes = GetViewModes(Enum.GetValues(typeof(ObjectMapViewMode)).Cast<ObjectMapViewMode>());

            //Подписка на события при обновлении объектов
            TreeItemsManipulator.GetAllItem(ObjectMapProvider.TreeItems).ForEach(r => r.PropertyChanged += Item_PropertyChanged);
            // The root collection and the SubElements of each existing folder are watched, so
            // items added later also get Item_PropertyChanged through OnCollectionChanged.
            ObjectMapProvider.TreeItems.CollectionChanged += OnCollectionChanged;
            TreeItemsManipulator.GetAllFolder(ObjectMapProvider.TreeItems).ForEach(r => r.SubElements.CollectionChanged += OnCollectionChanged);

            // Read once, so a later change to the option does not affect this instance.
            IsFeaturesEnabled = AppOptions.BetaFeaturesEnabled;
        }

        /// <summary>
        /// Any mode not listed below gets the Default label. A repeated mode in the input would
        /// make Dictionary.Add throw.
        /// </summary>
        private Dictionary<ObjectMapViewMode, string> GetViewModes(IEnumerable<ObjectMapViewMode> modes)
        {
            var labels = new Dictionary<ObjectMapViewMode, string>();
            foreach (var item in modes)
            {
                switch (item)
                {
                    case ObjectMapViewMode.Old:
                        labels.Add(item, Language.Classical);
                        break;
                    case ObjectMapViewMode.Default:
                        labels.Add(item, Language.Default);
                        break;
                    case ObjectMapViewMode.Zones:
                        labels.Add(item, Language.Zones);
                        break;
                    default:
                        labels.Add(item, Language.Default);
                        break;
                }    
            }
            return labels;
        }



        /// <summary>
        /// При добавлении элемента в коллекцию, подписываемся на события об обновлении его свойств.
        /// При удалении - отписываемся
        /// </summary>
        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // On Add, every item that GetAllItem returns for the new items is subscribed. On
            // Remove, the first removed item is detached. Other actions leave the subscriptions
            // unchanged.
            if (e.Action == NotifyCollectionChangedAction.Add)
                TreeItemsManipulator.GetAllItem(e.NewItems.Cast<TreeItem>()).ForEach(r => r.PropertyChanged += Item_PropertyChanged);
            else if (e.Action == NotifyCollectionChangedAction.Remove)
                e.OldItems.Cast<TreeItem>().First().PropertyChanged -= Item_PropertyChanged;
        }

        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked is handled because it feeds the export command's can-execute check.
            // The cast gives null, and nothing is raised, if ExportMapsCommand is not a
            // Command<object, object>.
            if (e.PropertyName == nameof(TreeItem.IsChecked))
            {
                (ExportMapsCommand as Command<object, object>)?.RaiseCanExecuteChanged();
            }
        }

        private bool CanDeleteContent()
        {
            // Content deletion is enabled only while SelectedItem is a TreeContent.
            return SelectedItem is TreeContent ? true : false;
        }

        private bool CanDeleteFolder()
        {
            return SelectedItem is TreeFolder ? true : false;
        }

        /// <summary>
        /// A null channel cannot be added. Otherwise
        /// ServerChannelHelper.CanAddChannelInUserListNoAdam decides.
        /// </summary>
        private bool CanAddChannel(TelreRex.Client.SDK.IServerChannel? serverChannel)
        {
            if (serverChannel is null)
                return false;

            if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(serverChannel))
                return false;

            return true;
        }

        private void ExpandAllFolders()
        {
            // The expansion state of each folder is stored on the widget through
            // SaveExpandedFolder; the folders themselves are not changed.
            var folders = ObjectMapProvider.GetAllFolders();
            foreach (var folder in folders)
            {
                Widget.SaveExpandedFolder(folder.ID);
            }
        }

        private void CollapseAllFolders()
        {
            var folders = ObjectMapProvider.GetAllFolders();
            foreach (var folder in folders)
            {
                Widget.RemoveExpandedFolder(folder.ID);
            }
        }

        private void ExpandFolder(TreeFolder? expandedFolder)
        {
            // A null folder, or one already in ExpandedFoldersID, is ignored, so a second expand
            // request causes no second save.
            if (expandedFolder is null || Widget.ExpandedFoldersID.Contains(expandedFolder.ID))
                return;

            Widget.SaveExpandedFolder(expandedFolder.ID);
        }

        private void CollapseFolder(TreeFolder? collapsedFolder)
        {
            // Only folders currently recorded as expanded are removed.
            if (collapsedFolder is null || !Widget.ExpandedFoldersID.Contains(collapsedFolder.ID))
                return;
            Widget.RemoveExpandedFolder(collapsedFolder.ID);
        }

        private bool CanRemoveChannel(TelreRex.Client.SDK.IServerChannel? channel)
        {
            if (channel is null)
                return false;

            // Cameras are matched by marker. A null SelectedMap or a null Cameras collection gives
            // false, so the command stays disabled.
            return SelectedMap?.Cameras?.Any(i => i.Marker == channel.Marker) == true;
        }

        private void AddCamera(TelreRex.Client.SDK.IServerChannel? channel)
        {
            // The camera is passed to the map view model at the point (0.5, 0.5). Nothing happens
            // while no map view model exists.
            SelectedMapVM?.AddCamera(channel!, new Point(0.5, 0.5));
        }

        private void OpenObjectMaps()
        {
            // Each call inverts the flag, so two calls restore the original state.
            IsObjectMapsOpened = !IsObjectMapsOpened;
        }

        private async System.Threading.Tasks.Task ChangeObjectMapImageAsync(TreeContent changedContent)
        {
            // Content that is not an ObjectMap is ignored. The selected map's image is changed
            // through SelectedMapVM, while any other map changes its own image directly.
            if (changedContent.Content is ObjectMap changedMap)
            {
                if (changedMap != SelectedMap)
                {
                    await changedMap.ChangeImageAsync();
                }
                else
                {
                    await SelectedMapVM!.ChangeObjectMapImageAsync();
                }
            }
        }

        private void SynchronizeTreeSelection(TelreRex.Client.SDK.IMarked? element)
        {
            // Find correspoding tree item in case we select video panel item...
            Marker? marker = null;
            // A pin's marker is cropped with CropToCameraMarker before the lookup, and other
            // IMarked elements use their marker as it is. Any other element leaves marker null,
            // and that null is still passed to SelectChannel.
            if (element is ObjectMapPin pin)
                marker = pin.Marker.CropToCameraMarker();
            else if (element is IMarked marked)
                marker = marked.Marker;

            ChannelsVm?.SelectChannel(marker);
        }

        private void SynchronizeVideoPanelSelection(TreeObjectViewModel? treeObject)
        {
            // Without an open map view model there is no panel selection to change.
            if (SelectedMapVM is null)
                return;

            ObjectMapCamera? camera = null;
            ObjectMapPin? pin = null;

            // The tree object is matched by marker: a channel is looked up in SelectedMap.Cameras,
            // and a pin in SelectedMap.Pins.
            if (treeObject is TreeChannelViewModel cameraVm)
            {
                camera = SelectedMap?.Cameras.FirstOrDefault(c => c.Marker == cameraVm.Channel.Marker);
            }
            else if (treeObject is TreePinViewModel pinVm)
            {
                pin = SelectedMap?.Pins.FirstOrDefault(p => p.Marker == pinVm.Pin.Marker);
            }

            if (camera is not null)
            {
                // Force camera selection
                SelectedMapVM.SelectElement(camera);
            }
            else if (pin is not null)
            {
                // Force pin selection
                SelectedMapVM.SelectElement(pin);
            }
            else
            {
                // Deselect any video panel item
                SelectedMapVM.RemoveAllSelections();
            }
        }

        private void DeleteChannel(TelreRex.Client.SDK.IServerChannel? channel)
        {
            // Removal happens only while a camera is the selected panel element. The camera to
            // remove is then found by the channel's marker, not taken from the selection.
            if (SelectedMapVM!.SelectedElement is ObjectMapCamera)
            {
                var cameraForRemove = SelectedMap?.Cameras.FirstOrDefault(c => c.Marker == channel!.Marker);
                if (cameraForRemove != null)
                    SelectedMap?.Cameras.Remove(cameraForRemove);
            }
        }

        /// <summary>
        /// Every transition on any map that leads to the deleted map is marked invalid rather than
        /// removed.
        /// </summary>
        private void UpdateTransitionsInvalidity(ObjectMap deletedMap)
        {
            var transitions = Maps
                .SelectMany(x => x.Transitions)
                .Where(x => x.NextMapID == deletedMap.ID);

            foreach (var transition in transitions)
                transition.MakeInvalid();
        }

        private Task<bool> ShowConfirmDeleteObjectMapDialogAsync(ObjectMap map)
        {
            // The map name is put in quotes in the confirmation text. The task result is the
            // user's answer.
            return DialogService.ShowConfirmDialogAsync(this, Language.DeletePlanDilaogTitleText, Language.DeletePlanDilaogBodyText + " \"" + map.Name + "\"?");
        }

        private Task<bool> ShowConfirmDeleteFolderDialogAsync(TelreRex.Client.Controls.TreeView.TreeFolder folder)
        {
            // The quoted folder name fills the format placeholder of the localized body text.
            return DialogService.ShowConfirmDialogAsync(this, Language.DeleteFolderWithMapsDialogTitleText, string.Format(Language.DeleteFolderWithMapsDialogBodyText, "\"" + folder.Name + "\""));
        }

        private async Task CreateObjectMapAsync()
        {
            // IsMultiSelect lets several images become several maps in one pass.
            var openFileService = this.GetDependencyResolver().Resolve<IOpenFileService>();
            var context = new DetermineOpenFileContext()
            {
                IsMultiSelect = true,
                Filter = "Изображения (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg; *.png"
            };
            var result = await openFileService.DetermineFileAsync(context).ConfigureAwait(true);

            // A cancelled dialog ends the method without any changes.
            if (!result.Result)
                return;

            // Files over MaxImportFileSize are split off. For example, a 30 MB file of 31457280
            // bytes exceeds 26214400 and is skipped, while a file of exactly 26214400 bytes
            // passes, because the check is strictly greater.
            var filesWithSizeFlags = result.FileNames.Select(path => (File: path, Large: FileMoreThan(path, MaxImportFileSize))).ToArray();
            var largeFiles = filesWithSizeFlags.Where(x => x.Large).ToArray();
            var filteredFiles = result.FileNames.Except(largeFiles.Select(x => x.File)).ToArray();

            foreach (var path in filteredFiles)
            {
                try
                {
                    // The name does not come from the file path. It is built from Language.Plan
                    // with the format "{0} {1}" and the names currently in Maps.
                    var uniqueFileName = UniqueNameHelper.GetUniqueName(Maps.Select(v => v.Name).ToList(), Language.Plan, "{0} {1}");
                    var map = new ObjectMap(uniqueFileName, path);
                    ObjectMapProvider.AddObjectMap(map);
                }
                catch (Exception ex)
                {
                    // A failure on one file is traced, and the loop continues with the next file.
                    System.Diagnostics.Trace.WriteLine(ex);
                }
            }

            // AddMissingMaps runs whenever any map exists, even if no file was added. The last
            // top-level tree item is then selected.
            if (ObjectMapProvider.Maps.Count > 0)
            {
                ObjectMapProvider.AddMissingMaps();
                SelectedItem = ObjectMapProvider.TreeItems.LastOrDefault();
            }

            // Oversized files are reported in one message after the others have been processed,
            // and MaxImportFileSizeMb puts 25 into the text.
            if (largeFiles.Length != 0)
            {
                await DialogService.ShowMessageAsync(
                    this,
                    "Не удалось импортировать изображение",
                    $"Размер одного или нескольких изображений превышает {MaxImportFileSizeMb} МБ!");
            }
        }

        private void CreateNewFolder()
        {
            ObjectMapProvider.CreateNewFolder();
            // The last top-level item is taken as the new folder, and its ID is added to
            // ExpandedFoldersID, which InitializeAsync set to the widget's collection.
            ExpandedFoldersID.Add(ObjectMapProvider.TreeItems.Last().ID);
        }

        private void DeleteSelectedContent()
        {
            if (SelectedItem is TreeContent content)
                DeleteTreeContent(content);
        }

        private void DeleteSelectedFolder()
        {
            if (SelectedItem is TreeFolder folder)
                DeleteTreeFolder(folder);
        }

        private async void DeleteTreeContent(TreeContent deletedContent)
        {
            // Nothing happens while no map is selected, even when deletedContent refers to another
            // map.
            if (SelectedMap is null)
                return;

            var toDelete = deletedContent.Content as ObjectMap;
            // ConfigureAwait(true) resumes on the calling context, where the provider and
            // selection updates below then run.
            if (!await ShowConfirmDeleteObjectMapDialogAsync(toDelete!).ConfigureAwait(true))
                return;

            // The neighbor is found before the deletion, while the content is still part of the
            // content list.
            var neighbor = GetContentNeighbor(deletedContent);

            ObjectMapProvider.DeleteObjectMap(toDelete!);
            // After deletion and CheckMaps, transitions into the removed map are invalidated, and
            // selection moves to the neighbor found earlier.
            ObjectMapProvider.CheckMaps();

            UpdateTransitionsInvalidity(toDelete!);

            SetItemAfterAnotherOneIsDeleted(neighbor);
        }

        private TreeContent? GetContentNeighbor(TreeContent content)
        {
            var allContent = ObjectMapProvider.GetAllContent();

            // Content is cast to object so that GetNeighbor can also serve the folder list.
            return GetNeighbor(allContent.Select(x => (object)x).ToList(), content) as TreeContent;
        }

        /// <summary>
        /// Prefers the next element and falls back to the previous one. For example, in [A, B, C],
        /// B gives C and C gives B, while a one-element list gives null.
        /// </summary>
        private object? GetNeighbor(IList<object> list, object mainObject)
        {
            var indexOfObject = list.IndexOf(mainObject);
            if (list.Count > indexOfObject + 1 && list[indexOfObject + 1] != null)
                return list[indexOfObject + 1];
            else if (indexOfObject > 0 && list[indexOfObject] != null)
                return list[indexOfObject - 1];

            return null;
        }

        /// <summary>
        /// The first top-level item is the fallback when no neighbor exists, and the selection
        /// becomes null only when the tree is empty.
        /// </summary>
        private void SetItemAfterAnotherOneIsDeleted(TreeItem? neighbor)
        {
            if (neighbor != null)
                SelectedItem = neighbor;
            else if (ObjectMapProvider.TreeItems.Count > 0)
                SelectedItem = ObjectMapProvider.TreeItems[0];
            else
                SelectedItem = null;
        }

        private async void DeleteTreeFolder(TreeFolder deletedFolder)
        {
            // A declined confirmation leaves both the folder and the expansion state untouched.
            if (!await ShowConfirmDeleteFolderDialogAsync(deletedFolder).ConfigureAwait(true))
                return;

            var subFolders = ObjectMapProvider.GetAllSubFolders(deletedFolder);

            foreach (var subFolder in subFolders)
            {
                // Sub-folders are removed from the expanded set only if they are present, and the
                // folder itself is then removed unconditionally.
                if (Widget.ExpandedFoldersID.Contains(subFolder.ID))
                    Widget.RemoveExpandedFolder(subFolder.ID);
            }

            Widget.RemoveExpandedFolder(deletedFolder.ID);

            // The contents and the neighboring folder are gathered before DeleteFolder, while the
            // folder is still in the tree.
            var childrenContent = ObjectMapProvider.GetAllContentInFolder(deletedFolder);
            var neighbor = GetNeighbor(ObjectMapProvider.GetAllFolders().Select(x => (object)x).ToList(), deletedFolder) as TreeItem;

            ObjectMapProvider.DeleteFolder(deletedFolder);
            // Widget.CheckMaps runs with the provider after the deletion, followed by the
            // provider's own CheckMaps.
            Widget.CheckMaps(ObjectMapProvider);
            ObjectMapProvider.CheckMaps();

            foreach (var oneDeletedContent in childrenContent)
            {
                // Content that is not an ObjectMap throws ArgumentException, which ends the method
                // before a new item is selected.
                if (oneDeletedContent.Content is ObjectMap objectMap)
                    UpdateTransitionsInvalidity(objectMap);
                else
                    throw new ArgumentException(nameof(oneDeletedContent));
            }

            // The neighbor comes from the folder list, so selection moves to an adjacent folder,
            // or to the first top-level item when there is none.
            SetItemAfterAnotherOneIsDeleted(neighbor);
        }

        protected override Task InitializeAsync()
        {
            // Validation runs right away instead of waiting for a save, so HasErrors is current
            // when SelectedItemName changes.
            this.DeferValidationUntilFirstSaveCall = false;

            ExpandedFoldersID = Widget.ExpandedFoldersID;

            Widget.CheckMaps(ObjectMapProvider);
            // FindMap falls back to the first map, so this check passes whenever any map exists.
            // The lookup by the stored ID then decides SelectedItem.
            if (FindMap(Widget.SelectedMapID) != null)
                SelectedItem = ObjectMapProvider.FindContentByID(Widget.SelectedMapID!);

            UpdateSelectedItemName();

            // The channel list is created last, once the selection has been restored.
            ShowChannels();

            return base.InitializeAsync();
        }

        protected override Task CloseAsync()
        {
            // Reverses the constructor's subscriptions by walking the current tree, so items added
            // since construction are detached too.
            TreeItemsManipulator.GetAllItem(ObjectMapProvider.TreeItems).ForEach(r => r.PropertyChanged -= Item_PropertyChanged);
            ObjectMapProvider.TreeItems.CollectionChanged -= OnCollectionChanged;
            TreeItemsManipulator.GetAllFolder(ObjectMapProvider.TreeItems).ForEach(r => r.SubElements.CollectionChanged -= OnCollectionChanged);

            // The handler is removed before ChannelsVm is destroyed and cleared.
            ChannelsVm.PropertyChanged -= ChannelsViewModel_PropertyChanged;
            CatelViewModelHelper.Destroy(ChannelsVm);
            ChannelsVm = null;
            SelectedMap = null;

            SelectedItem = null;
            ExpandedFoldersID = null;

            return base.CloseAsync();
        }

        private ObjectMap? FindMap(string? mapID)
        {
            // Returns the map with this ID. When none matches, including for a null ID, it returns
            // the first map, and when Maps is empty it returns null.
            return Maps.FirstOrDefault(m => m.ID == mapID) ?? Maps.FirstOrDefault();
        }

        /// <summary>
        /// Only Widget changes are handled here. A Widget property named SelectedItem refreshes the
        /// editable name.
        /// </summary>
        protected override void OnModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if (sender == Widget)
            {
                if (e.PropertyName == nameof(SelectedItem))
                    UpdateSelectedItemName();
            }
        }

        private void UpdateSelectedItemName()
        {
            // While the flag is set, OnPropertyChanged does not copy the name back to the item. A
            // null SelectedItem leaves the previous name in place.
            _selfUpdating = true;

            if (SelectedItem != null)
                SelectedItemName = SelectedItem.Name;

            _selfUpdating = false;
        }

        private void ShowChannels()
        {
            // The channel list gets this view model's add and delete commands, so its connect and
            // disconnect actions work on the selected map.
            ChannelsVm = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
            ChannelsVm.ChannelConnectCommand = AddCameraCommand;
            ChannelsVm.ChannelDisconnectCommand = DeleteChannelCommand;

            // Subscribed so that a channel selection reaches the sync manager, and removed in
            // CloseAsync.
            ChannelsVm.PropertyChanged += ChannelsViewModel_PropertyChanged;
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(SelectedItemName))
            {
                // The name is written back only when the change did not come from
                // UpdateSelectedItemName, a map is selected, and validation has no errors. For
                // example, typing a new name renames SelectedItem, then the map, then its inbound
                // transitions.
                if (!_selfUpdating && SelectedMap is not null && !HasErrors)
                {
                    _selfUpdating = true;
                    SelectedItem!.Name = SelectedItemName;
                    SelectedContentNameChanged();
                    _selfUpdating = false;
                }
            }
            else if (e.PropertyName == nameof(SelectedMap))
            {
                // The previous view model is detached, released through DecrementUsing and
                // destroyed before a new one is created.
                if (SelectedMapVM is not null)
                {
                    SelectedMapVM.PropertyChanged -= SelectedMap_PropertyChanged;
                    SelectedMapVM.DecrementUsing();
                    CatelViewModelHelper.Destroy(SelectedMapVM);
                    SelectedMapVM = null!;
                }
                if (SelectedMap is not null)
                {
                    // The view model created here is a SelectedMapWithRealObjectsViewModel for the
                    // new map.
                    SelectedMapVM = ViewModelFactory.CreateViewModel<SelectedMapWithRealObjectsViewModel>(SelectedMap)!;
                    SelectedMapVM.PropertyChanged += SelectedMap_PropertyChanged;
                    // ViewMode should be sent to  SelectedMapViewModel also
                    string? selectedMapID = FindMap(SelectedMap.ID)?.ID;
                    // Because FindMap falls back, the widget stores the ID of an existing map
                    // whenever any map exists.
                    Widget.SelectedMapID = selectedMapID;
                    SelectedMapVM.ViewMode = ViewMode;
                }
            }
            else if (e.PropertyName == nameof(ViewMode))
            {
                if (SelectedMapVM is not null)
                {
                    SelectedMapVM.ViewMode = ViewMode;
                }
            }
            else if (e.PropertyName == nameof(SelectedItem))
            {
                // Folders do not change SelectedMap. For content, the loop assigns each map whose
                // ID equals ContentID, so the last match wins.
                if (e.NewValue is TreeContent content)
                {
                    foreach (var map in ObjectMapProvider.Maps)
                    {
                        if (map.ID == content.ContentID)
                        {
                            SelectedMap = map;
                            Widget.SelectedMapID = content.ContentID;
                        }
                    }
                }

                // The name is refreshed for folders as well as for content.
                UpdateSelectedItemName();
                CanDeleteContent();
                CanDeleteFolder();
            }
        }

        /// <summary>
        /// Only cameras and pins are passed to the sync manager. Any other selection, or none,
        /// leaves PanelSelectedItem unchanged.
        /// </summary>
        private void SelectedMap_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedMapViewModel.SelectedElement))
            {
                if (SelectedMapVM.SelectedElement is ObjectMapCamera camera)
                {
                    _selectionSyncManager.PanelSelectedItem = camera;
                }

                if (SelectedMapVM.SelectedElement is ObjectMapPin pin)
                {
                    _selectionSyncManager.PanelSelectedItem = pin;
                }
            }
        }

        /// <summary>
        /// Applies only while a TreeContent is selected. The map takes the tree item's name, and
        /// every transition leading to the map is renamed.
        /// </summary>
        private void SelectedContentNameChanged()
        {
            if (SelectedItem is TreeContent)
            {
                SelectedMap!.Name = SelectedItem!.Name;
                UpdateTransitionNames(SelectedMap);
            }
        }

        private void UpdateTransitionNames(ObjectMap changedMap)
        {
            var transitions = Maps
                .SelectMany(x => x.Transitions)
                .Where(x => x.NextMapID == changedMap.ID);

            foreach (var transition in transitions)
                transition.UpdateName(changedMap.Name);
        }

        private void ChannelsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChannelsViewModel.SelectedItem))
            {
                // Forwards the channel-list selection so the sync manager can update the map
                // panel.
                _selectionSyncManager.ChannelSelectedItem = ChannelsVm.SelectedItem;
            }
        }

        #region Tasks evaluate
        private void ActivateExportImportMode()
        {
            // Switching the mode off unchecks each top-level item so that the next export starts
            // with no selection.
            IsActiveExportImportMode = !IsActiveExportImportMode;
            if (!IsActiveExportImportMode)
            {
                ObjectMapProvider.TreeItems.ForEach(r => r.IsChecked = false);
            }
        }

        private Task<BackgroundTaskResult> ExportMaps(BackgroundTaskContext backgroundTaskContext)
        {
            BackgroundTaskResult result;

            // The checked items are collected first, their content is resolved to maps, and both
            // are passed to TryExportMaps together with the archive path.
            var checkedItems = TreeItemsManipulator.GetCheckedTreeItems(ObjectMapProvider.TreeItems).ToArray();
            var maps = TreeItemsManipulator.GetAllContent(checkedItems).Select(r => r.Content as ObjectMap).ToArray();
            // The archive is saved in the map folder under a name built from the current local
            // time, down to the second.
            var pathOfArchive = Path.Combine(AppOptions.Paths.MapPath, $"ExportMaps-{DateTime.Now.ToString("yyyy MMMM dd HH_mm_ss")}.7z");

            // The success result carries a template for the archive path. A false return from
            // TryExportMaps produces a failure result.
            if (ObjectMapProvider.TryExportMaps(pathOfArchive, maps!, checkedItems))
                result = new SuccessBackgroundTaskResult(Language.SuccessExportMap, BackgroundTaskResult.ConstructTemplate<SaveFrameSnapshotSuccessResultTemplateViewModel>(pathOfArchive));
            else
                result = new FailureBackgroundTaskResult(Language.ErrorExportMap);

            // Toggles the mode after the export, whatever its result.
            ActivateExportImportMode();
            return Task.FromResult(result);
        }

        private async Task ShowDialogImportMapsAsync()
        {
            var openFileService = this.GetDependencyResolver().Resolve<IOpenFileService>();
            // Only .7z archives are offered, matching the format that export writes.
            var context = new DetermineOpenFileContext() { Filter = "Zip архив (*.7z) | *.7z" };
            var result = await openFileService.DetermineFileAsync(context).ConfigureAwait(true);
            if (result.Result)
            {
                // The lambda captures the chosen file name, and the import itself runs later as a
                // background task.
                BackgroundTaskService.Add(new BackgroundTaskConfig(
                    name: Language.ImportMap,
                    description: string.Empty,
                    action: (ctx) => ImportMaps(ctx, result.FileName)));
            }
            // The mode is toggled even when the dialog is cancelled.
            ActivateExportImportMode();
        }

        private Task<BackgroundTaskResult> ImportMaps(BackgroundTaskContext backgroundTaskContext, string fileName)
        {
            BackgroundTaskResult result;

            // The result depends only on whether TryImportMaps returns true.
            if (ObjectMapProvider.TryImportMaps(fileName))
                result = new SuccessBackgroundTaskResult(Language.SuccessImportPlan);
            else
                result = new FailureBackgroundTaskResult(Language.ErrorImportPlan);

            return Task.FromResult(result);
        }
        #endregion

        /// <summary>
        /// 26214400 bytes is 25 × 1024 × 1024, so MaxImportFileSizeMb below is exactly 25.
        /// </summary>
        private const long MaxImportFileSize = 26214400; // 25MB
        private const long MaxImportFileSizeMb = MaxImportFileSize / 1024 / 1024;

        /// <summary>
        /// Returns false for a missing file and for any exception while reading the file info. Such
        /// paths stay in the import list and are then handled by the try block in
        /// CreateObjectMapAsync.
        /// </summary>
        private static bool FileMoreThan(string filePath, long maxSize)
        {
            try
            {
                var fileInfo = new FileInfo(filePath);
                return fileInfo.Exists && fileInfo.Length > maxSize;
            }
            catch { }
            return false;
        }
    }
}
