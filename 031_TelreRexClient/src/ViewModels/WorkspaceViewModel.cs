/*
 * Presents a workspace's widgets as a collection of widget view models. The collection is built
 * over the model's Widgets list, with callbacks that create a view model of the descriptor's type
 * and destroy it. At most one widget is expanded at a time, tracked by ExpandedIndex, where -1
 * means none. Every other widget is suspended while one is expanded, and all are suspended when
 * IsSuspended is set. Hot keys move focus cyclically among focusable widgets, but only while the
 * window is active and no widget is in edit mode. Entering or leaving a widget's edit mode also
 * toggles its expansion. Workspace edit mode resets all widgets and exposes a
 * WorkspaceEditorViewModel. CloseAsync undoes the event subscriptions made in the constructor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Catel.Data;
using Catel.MVVM;

using JetBrains.Annotations;

using TelreRex.Client.Models;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    public class WorkspaceViewModel : ViewModelBase
    {
        /// <summary>
        /// Name and Layout below are mapped from this model through ViewModelToModel, so the view
        /// model only reads them.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private Workspace WorkspaceModel
        {
            get => GetValue<Workspace>(WorkspaceModelProperty);
            set => SetValue(WorkspaceModelProperty, value);
        }

        public static readonly PropertyData WorkspaceModelProperty =
            RegisterProperty<WorkspaceViewModel, Workspace>(x => x.WorkspaceModel);

        [ViewModelToModel(nameof(WorkspaceModel), nameof(WorkspaceModel.Name))]
        public string Name => GetValue<string>(WorkspaceNameProperty);
        public static readonly PropertyData WorkspaceNameProperty =
            RegisterProperty<WorkspaceViewModel, string>(x => x.Name);

        [ViewModelToModel(nameof(WorkspaceModel), nameof(WorkspaceModel.Layout))]
        public WorkspaceLayout Layout => GetValue<WorkspaceLayout>(WorkspaceLayoutProperty);
        public static readonly PropertyData WorkspaceLayoutProperty =
            RegisterProperty<WorkspaceViewModel, WorkspaceLayout>(x => x.Layout);

        public WorkspaceEditorViewModel EditViewModel
        {
            get => GetValue<WorkspaceEditorViewModel>(EditViewModelProperty);
            private set => SetValue(EditViewModelProperty, value);
        }
        public static readonly PropertyData EditViewModelProperty =
            RegisterProperty<WorkspaceViewModel, WorkspaceEditorViewModel>(x => x.EditViewModel);

        public int ExpandedIndex
        {
            get => GetValue<int>(ExpandedIndexProperty);
            private set => SetValue(ExpandedIndexProperty, value);
        }
        public static readonly PropertyData ExpandedIndexProperty =
            RegisterProperty<WorkspaceViewModel, int>(x => x.ExpandedIndex, -1);

        public bool IsSuspended
        {
            get => GetValue<bool>(IsSuspendedProperty);
            set => SetValue(IsSuspendedProperty, value);
        }
        public static readonly PropertyData IsSuspendedProperty =
            RegisterProperty<WorkspaceViewModel, bool>(x => x.IsSuspended);

        public bool IsWindowActive
        {
            get => GetValue<bool>(IsWindowActiveProperty);
            set => SetValue(IsWindowActiveProperty, value);
        }
        public static readonly PropertyData IsWindowActiveProperty =
            RegisterProperty<WorkspaceViewModel, bool>(x => x.IsWindowActive);

        private IViewModelFactory ViewModelFactory { get; }

        private IHotKeysCommandsProvider HotKeysCommandsProvider { get; }

        private IWidgetFactory WidgetFactory { get; }

        public ObservableViewModelCollection<IWidgetViewModel, Client.SDK.Widget>
            WidgetViewModels { get; }

        public Command<IWidgetViewModel> ExpandWidgetCommand { get; }

        public Command<IWidgetViewModel> SwitchWidgetEditModeCommand { get; }

        public WorkspaceViewModel(
            Workspace workspace,
            IWidgetFactory widgetFactory,
            IViewModelFactory viewModelFactory,
            IHotKeysCommandsProvider hotKeysCommandsProvider)
        {
            WorkspaceModel = workspace ?? throw new ArgumentNullException(nameof(workspace));
            WidgetFactory = widgetFactory ?? throw new ArgumentNullException(nameof(widgetFactory));
            ViewModelFactory = viewModelFactory
                               ?? throw new ArgumentNullException(nameof(viewModelFactory));
            HotKeysCommandsProvider = hotKeysCommandsProvider
                                      ?? throw new ArgumentNullException(
                                             nameof(hotKeysCommandsProvider));

            // The model's widget list is paired with the callbacks that build and destroy a view
            // model per widget.
            WidgetViewModels = new ObservableViewModelCollection<IWidgetViewModel, Client.SDK.Widget>(
                                   workspace.Widgets,
                                   CreateWidgetViewModel,
                                   DeleteWidgetViewModel);

            ExpandWidgetCommand = new Command<IWidgetViewModel>(
                ExpandWidget,
                CanExpandWidget);
            // Availability comes from the shared security tag. The subscription below re-raises
            // CanExecuteChanged whenever that tag changes.
            SwitchWidgetEditModeCommand = new Command<IWidgetViewModel>(
                SwitchWidgetEditMode,
                tag: SecurityCommandsTags.EditWorkspaceCommandTag);
            SecurityCommandsTags.EditWorkspaceCommandTag.CanExecuteChanged += EditWorkspaceCommandTagOnCanExecuteChanged;

            HotKeysCommandsProvider.HotKeyPressed += OnHotKeyPressed;
            HotKeysCommandsProvider.HotKeyReleased += OnHotKeyReleased;
        }

        private void OnHotKeyPressed(object sender, HotKeyEventArgs e)
        {
            // Focus cycling is ignored in an inactive window or while any widget is being edited,
            // so the keys can reach the editor.
            if (!IsWindowActive)
                return;
            if (WidgetViewModels.Any(x => x.IsInEditMode))
                return;

            if (e.CommandName == HotKeys.NextWidget)
            {
                var focusable = WidgetViewModels.Where(x => x.Focusable).ToList();
                if (focusable.Count == 0)
                    return;

                // SkipWhile/First returns the first focused widget, or focusable[0] when none is
                // focused. Example with 3 focusable and none focused: index 0 is unfocused and
                // index 1 gets focus. Index 2 wraps to 0.
                var current =
                    focusable.SkipWhile(x => !x.IsFocused).DefaultIfEmpty(focusable[0]).First();
                current.IsFocused = false;

                var index = focusable.IndexOf(current);
                var nextIndex = index == focusable.Count - 1 ? 0 : index + 1;

                current = focusable[nextIndex];
                current.IsFocused = true;
            }
            else if (e.CommandName == HotKeys.PreviousWidget)
            {
                var focusable = WidgetViewModels.Where(x => x.Focusable).ToList();
                if (focusable.Count == 0)
                    return;

                // With nothing focused, the last widget is taken as current. For 3 focusable
                // widgets, index 2 moves to 1. With a single focusable widget the same one is
                // refocused.
                var current = focusable.SkipWhile(
                                           x => !x.IsFocused)
                                       .DefaultIfEmpty(focusable[focusable.Count - 1])
                                       .First();
                current.IsFocused = false;

                var index = focusable.IndexOf(current);
                var prevIndex = index == 0 ? focusable.Count - 1 : index - 1;

                current = focusable[prevIndex];
                current.IsFocused = true;
            }
        }

        private void OnHotKeyReleased(object sender, HotKeyEventArgs e)
        {
        }

        private void EditWorkspaceCommandTagOnCanExecuteChanged(object sender, EventArgs e)
        {
            SwitchWidgetEditModeCommand.RaiseCanExecuteChanged();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(IsSuspended))
                UpdateIsSuspended();
            else if (e.PropertyName == nameof(ExpandedIndex))
                UpdateIsSuspended();
            else if (e.PropertyName == nameof(IsWindowActive))
                foreach (var widget in WidgetViewModels)
                    widget.IsWindowActive = IsWindowActive;
        }

        private void UpdateIsSuspended()
        {
            for (var i = 0; i < WidgetViewModels.Count; i++)
            {
                // Example with 3 widgets and ExpandedIndex 1: widgets 0 and 2 are suspended and
                // widget 1 is not. With ExpandedIndex -1, none are suspended unless IsSuspended is
                // true.
                WidgetViewModels[i].IsSuspended = IsSuspended || (ExpandedIndex >= 0 && ExpandedIndex != i);
            }
        }
        
        protected override Task CloseAsync()
        {
            // Removing the constructor's subscriptions stops the hot-key provider and the static
            // security tag from keeping this view model alive.
            WidgetViewModels.Clear();
            WidgetViewModels.Dispose();
            SecurityCommandsTags.EditWorkspaceCommandTag.CanExecuteChanged -= EditWorkspaceCommandTagOnCanExecuteChanged;
            HotKeysCommandsProvider.HotKeyPressed -= OnHotKeyPressed;
            HotKeysCommandsProvider.HotKeyReleased -= OnHotKeyReleased;
            return base.CloseAsync();
        }

        private bool CanExpandWidget(IWidgetViewModel widget)
        {
            // Counts every model widget, including EmptyWidget entries.
            return WorkspaceModel.Widgets.Count > 1;
        }

        private IWidgetViewModel CreateWidgetViewModel(SDK.Widget widget)
        {
            var vmType = WidgetFactory.GetViewModelType(widget.Descriptor);

            // The concrete view model type is decided by the widget's descriptor, and the widget
            // is passed as the creation parameter.
            var viewModel = (IWidgetViewModel)ViewModelFactory.CreateViewModel(vmType, widget);
            viewModel.IsWindowActive = IsWindowActive;
            return viewModel;
        }

        private void DeleteWidgetViewModel(IViewModel viewModel)
        {
            viewModel.Destroy();
        }

        private void SwitchWidgetEditMode(IWidgetViewModel widgetVm)
        {
            if (widgetVm == null)
                return;

            if (widgetVm.IsInEditMode)
                widgetVm.ExitEditMode();
            else
                widgetVm.EnterEditMode();

            // The result of the toggle above is checked here, so this branch runs right after
            // entering edit mode.
            if (widgetVm.IsInEditMode)
            {
                // If nothing was expanded, the widget is expanded for editing, and _wasExpanded =
                // false records that it must be collapsed on exit. If something was already
                // expanded, it is left as it is.
                if (ExpandedIndex == -1)
                {
                    _wasExpanded = false;
                    ExpandWidget(widgetVm);
                }
                else
                    _wasExpanded = true;
            }
            else
            {
                // On exit, ExpandWidget toggles back: it collapses the widget when its index
                // equals ExpandedIndex.
                if (!_wasExpanded)
                    ExpandWidget(widgetVm);
                else
                    _wasExpanded = false;
            }
        }

        private void ExpandWidget(IWidgetViewModel widgetVm)
        {
            // IndexOf returns -1 for a view model not in the collection, which collapses the
            // panel.
            var idx = WidgetViewModels.IndexOf(widgetVm);

            // Acts as a toggle: selecting the expanded widget again sets -1 and collapses it.
            if (ExpandedIndex != idx)
                ExpandedIndex = idx;
            else
                ExpandedIndex = -1;
        }

        private void ResetWidgetPanel()
        {
            // Every widget leaves edit mode and is notified of the workspace edit mode change.
            // Expansion and the _wasExpanded memory are then cleared.
            foreach (var widget in WidgetViewModels)
            {
                widget.ExitEditMode();
                widget.OnEditWorkspaceMode();
            }

            ExpandedIndex = -1;
            _wasExpanded = false;
        }

        public void EnterWorkspaceEditMode()
        {
            ResetWidgetPanel();

            // The editor receives this workspace model as its creation parameter. Exiting only
            // clears the reference.
            EditViewModel = ViewModelFactory.CreateViewModel<WorkspaceEditorViewModel>(WorkspaceModel);
        }

        public void ExitWorkspaceEditMode()
        {
            ResetWidgetPanel();

            EditViewModel = null;
        }

        /// <summary>
        /// Records whether some widget was already expanded when the current widget entered edit
        /// mode. This tells SwitchWidgetEditMode whether to collapse on exit.
        /// </summary>
        private bool _wasExpanded;
    }
}
