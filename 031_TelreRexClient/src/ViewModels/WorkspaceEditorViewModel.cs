/*
 * Lets the user pick a layout template for a workspace and hosts a child grid editor over it.
 * SwitchLayoutCommand stores the chosen template. OnPropertyChanged then resizes the workspace's
 * widget list to the new split's cell count, changes the layout and recreates the grid editor. The
 * command's CanExecute allows a template only if it has enough empty cells for the workspace's
 * non-empty widgets. It is re-evaluated whenever the widget collection changes. The list of
 * addable widgets is filtered once, at construction. WorkspaceWithGridSplit pairs a workspace with
 * a split as the creation parameter for the grid editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

using Catel.Data;
using Catel.MVVM;

using JetBrains.Annotations;

using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    public class WorkspaceEditorViewModel : ViewModelBase
    {
        public WorkspaceLayoutTemplate SelectedWorkspaceLayoutTemplate
        {
            get => GetValue<WorkspaceLayoutTemplate>(SelectedWorkspaceLayoutProperty);
            private set => SetValue(SelectedWorkspaceLayoutProperty, value);
        }
        public static readonly PropertyData SelectedWorkspaceLayoutProperty = RegisterProperty<WorkspaceEditorViewModel, WorkspaceLayoutTemplate>(x => x.SelectedWorkspaceLayoutTemplate);

        [NotNull]
        public Workspace Workspace
        {
            get => GetValue<Workspace>(WorkspaceProperty);
            private set => SetValue(WorkspaceProperty, value);
        }
        public static readonly PropertyData WorkspaceProperty = RegisterProperty<WorkspaceEditorViewModel, Workspace>(x => x.Workspace);

        public EditableGridViewModel EditableGridVm
        {
            get => GetValue<EditableGridViewModel>(EditableGridVmProperty);
            private set => SetValue(EditableGridVmProperty, value);
        }

        public static readonly PropertyData EditableGridVmProperty =
            RegisterProperty<WorkspaceEditorViewModel, EditableGridViewModel>(x => x.EditableGridVm);

        public IReadOnlyList<WidgetSelectionCommand> AvailableWidgets { get; }

        private IViewModelFactory ViewModelFactory { get; }

        public Command<WorkspaceLayoutTemplate> SwitchLayoutCommand { get; }

        public WorkspaceEditorViewModel(
            [NotNull] Workspace workspace,
            IWidgetService widgetService,
            [NotNull] IViewModelFactory viewModelFactory,
            IEnterpriseConnectionWatcher enterpriseConnectionWatcher,
            IAppOptions appOptions)
        {
            Workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
            ViewModelFactory = viewModelFactory
                               ?? throw new ArgumentNullException(nameof(viewModelFactory));

            SwitchLayoutCommand = new Command<WorkspaceLayoutTemplate>(ApplyTemplate, CanApplyTemplate);
            // Evaluated once: a later change of the enterprise connection or beta option does not
            // refresh this list. Empty-widget descriptors are never offered.
            AvailableWidgets = widgetService.AvailableWidgets
                                            .Where(wd => !(wd is EmptyWidgetDescriptor))
                                            .Where(wd => (wd.IsPubliclyVisible || appOptions.BetaFeaturesEnabled))
                                            .Where(wd => CanAdd(
                                                       appOptions,
                                                       wd,
                                                       enterpriseConnectionWatcher.IsConnected))
                                            .Select(w => new WidgetSelectionCommand(_ => { }, w))
                                            .ToList();
        }

        /// <summary>
        /// Example: a publicly visible, enterprise-only widget with no enterprise connection gives
        /// can = true but returns false. The same widget when not enterprise-only returns true.
        /// </summary>
        private static bool CanAdd(IAppOptions appOptions, WidgetDescriptor wd, bool enterpriseConnected)
        {
            var can = wd.IsPubliclyVisible || appOptions.BetaFeaturesEnabled;

            if (!wd.OnlyEnterprise)
                return can;

            return enterpriseConnected && can;
        }

        private void ApplyTemplate(WorkspaceLayoutTemplate template)
        {
            SelectedWorkspaceLayoutTemplate = template;
            // Forces the command to re-query CanApplyTemplate after the selection changes.
            SwitchLayoutCommand.RaiseCanExecuteChanged();
        }

        private bool CanApplyTemplate(WorkspaceLayoutTemplate template)
        {
            if (template is null) return false;

            // Example: 3 real widgets plus any number of EmptyWidget cells need a template whose
            // EmptyCellsCount is at least 3. A null template is always rejected.
            var widgetsCount = Workspace.Widgets.Count(w => !(w is EmptyWidget));
            return template.EmptyCellsCount >= widgetsCount;
        }

        private void Widgets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateWidgetCount();
        }

        private void UpdateWidgetCount()
        {
            SwitchLayoutCommand.RaiseCanExecuteChanged();
        }

        protected override Task InitializeAsync()
        {
            // The editor is built first, then the command state is refreshed. Only then is the
            // collection subscribed, so later adds and removals keep the command current.
            CreateEditor();

            UpdateWidgetCount();

            Workspace.Widgets.CollectionChanged += Widgets_CollectionChanged;
            return base.InitializeAsync();
        }

        protected override Task CloseAsync()
        {
            // Unsubscribes before destroying the editor so no collection event reaches a view
            // model that is closing.
            Workspace.Widgets.CollectionChanged -= Widgets_CollectionChanged;
            CloseEditor();
            return base.CloseAsync();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(SelectedWorkspaceLayoutTemplate))
            {
                // ApplySplit runs before CreateEditor so the new editor reads the updated
                // Workspace.Layout.Split.
                var newLayout = SelectedWorkspaceLayoutTemplate.GetSplitForWorkspace();
                ApplySplit(newLayout);
                CreateEditor();
                UpdateWidgetCount();
            }
        }

        private void CloseEditor()
        {
            // The type pattern also covers a null EditableGridVm, so closing with no editor does
            // nothing.
            if (EditableGridVm is IViewModel existingVm)
            {
                existingVm.Destroy();
                EditableGridVm = null;
            }
        }

        private void CreateEditor()
        {
            // Destroys any previous grid editor first, so at most one exists at a time.
            CloseEditor();

            var workspaceWithGridSplit = new WorkspaceWithGridSplit(Workspace, Workspace.Layout.Split);
            EditableGridVm = ViewModelFactory.CreateViewModel<EditableGridViewModel>(workspaceWithGridSplit);
        }

        /// <summary>
        /// Resizes the widget list to the new cell count before switching the layout. Shrinking
        /// first drops EmptyWidget entries and then trailing widgets, and the list is padded with
        /// EmptyWidget up to the new count. Example: 4 to 2 cells with [A, Empty, B, C] gives [A,
        /// B, C] and then [A, B].
        /// </summary>
        private void ApplySplit(GridSplit newLayout)
        {
            var currentCount = Workspace.Layout.Split.CellCount;
            var newCount = newLayout.CellCount;

            if (currentCount != newCount)
            {
                if (currentCount > newCount)
                {
                    for (int i = 0; i < Workspace.Widgets.Count; i++)
                    {
                        if (Workspace.Widgets[i] is EmptyWidget)
                        {
                            Workspace.Widgets.RemoveAt(i);
                            // RemoveAt shifts the remaining items left, so the same index must be
                            // checked again.
                            i--;
                        }
                    }

                    while (Workspace.Widgets.Count > newCount)
                        Workspace.Widgets.RemoveAt(Workspace.Widgets.Count - 1);
                }

                // Also runs after shrinking. Example: 4 to 2 cells with [A, Empty, Empty, Empty]
                // leaves [A] after removal, which is then padded to [A, Empty].
                while (Workspace.Widgets.Count < newCount)
                    Workspace.Widgets.Add(new EmptyWidget());
            }

            // The layout is replaced even when the cell count is unchanged.
            Workspace.ChangeLayout(new WorkspaceLayout(newLayout));
        }
    }

    /// <summary>
    /// A creation parameter for EditableGridViewModel. Both members are guaranteed non-null by the
    /// constructor.
    /// </summary>
    public class WorkspaceWithGridSplit
    {
        [NotNull]
        public Workspace Workspace { get; }

        [NotNull]
        public GridSplit GridSplit { get; }

        public WorkspaceWithGridSplit([NotNull] Workspace workspace, [NotNull] GridSplit gridSplit)
        {
            Workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
            GridSplit = gridSplit ?? throw new ArgumentNullException(nameof(gridSplit));
        }
    }
}
