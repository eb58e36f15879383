/*
 * Presents one node of a workspace's split layout as an editable pane. Each instance wraps a
 * GridSplit, mirrors its state and children through Catel model mapping, and builds a child view
 * model for each non-null child, so the instances form a tree that matches the GridSplit tree. The
 * two star lengths bound to the view come from the split's Coeff and are written back to it when
 * the view resizes. Drag and drop moves, swaps or adds widgets through the shared Workspace.
 * Closing a pane unsubscribes its handlers and destroys its child view models in turn.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using JetBrains.Annotations;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.VirtualTree;
using TelreRex.UICommon;
using Global = TelreRex.Client.Localization.Global;

namespace TelreRex.Client.ViewModels
{
  public class EditableGridViewModel : ViewModelBase, IDragSource, IDropTarget
  {
    /// <summary>
    /// While true, changes to Item2Percent are not written back to Split.Coeff. The code sets it
    /// around its own assignments of the star lengths so that values derived from Coeff do not feed
    /// back into Coeff.
    /// </summary>
    private bool _isManuallyChanged;

    public static readonly PropertyData SplitProperty = RegisterProperty<EditableGridViewModel, GridSplit>(x => x.Split);

    public static readonly PropertyData Child1Property = RegisterProperty<EditableGridViewModel, GridSplit>(x => x.Child1);

    public static readonly PropertyData Child2Property = RegisterProperty<EditableGridViewModel, GridSplit>(x => x.Child2);

    /// <summary>
    /// Both halves default to 0.5 star, an even split, until the constructor replaces them with
    /// values derived from Coeff.
    /// </summary>
    public static readonly PropertyData Item1PercentProperty = RegisterProperty<EditableGridViewModel, GridLength>(x => x.Item1Percent, new GridLength(0.5, GridUnitType.Star));

    public static readonly PropertyData Item2PercentProperty = RegisterProperty<EditableGridViewModel, GridLength>(x => x.Item2Percent, new GridLength(0.5, GridUnitType.Star));

    public static readonly PropertyData SplitStateProperty = RegisterProperty<EditableGridViewModel, SplitState>(x => x.SplitState);

    public static readonly PropertyData Child1VmProperty = RegisterProperty<EditableGridViewModel, EditableGridViewModel>(x => x.Child1Vm);

    public static readonly PropertyData Child2VmProperty = RegisterProperty<EditableGridViewModel, EditableGridViewModel>(x => x.Child2Vm);

    public EditableGridViewModel Child1Vm
    {
      get => GetValue<EditableGridViewModel>(Child1VmProperty);
      private set => SetValue(Child1VmProperty, value);
    }

    public EditableGridViewModel Child2Vm
    {
      get => GetValue<EditableGridViewModel>(Child2VmProperty);
      private set => SetValue(Child2VmProperty, value);
    }

    [Model(SupportIEditableObject = false)]
    public GridSplit Split
    {
      get => GetValue<GridSplit>(SplitProperty);
      private set => SetValue(SplitProperty, value);
    }

    public GridLength Item1Percent
    {
      get => GetValue<GridLength>(Item1PercentProperty);
      set => SetValue(Item1PercentProperty, value);
    }

    public GridLength Item2Percent
    {
      get => GetValue<GridLength>(Item2PercentProperty);
      set => SetValue(Item2PercentProperty, value);
    }

    /// <summary>
    /// SplitState, Child1 and Child2 are mapped by Catel to the same-named properties of the Split
    /// model, so changes flow between the model and this view model.
    /// </summary>
    [ViewModelToModel]
    public SplitState SplitState
    {
      get => GetValue<SplitState>(SplitStateProperty);
      set => SetValue(SplitStateProperty, value);
    }

    [ViewModelToModel]
    public GridSplit Child1
    {
      get => GetValue<GridSplit>(Child1Property);
      private set => SetValue(Child1Property, value);
    }

    [ViewModelToModel]
    public GridSplit Child2
    {
      get => GetValue<GridSplit>(Child2Property);
      private set => SetValue(Child2Property, value);
    }

    /// <summary>
    /// Compares this pane's split with the workspace layout's top split to tell whether this pane
    /// is the outermost node.
    /// </summary>
    public bool IsRoot => Workspace.Layout.Split == Split;

    private Workspace Workspace { get; }

    /// <summary>
    /// The widget that this pane holds; null for a split pane.
    /// </summary>
    public Widget? Widget => Workspace.GetWidget(Split);

    public Command RemoveWidgetCommand { get; }

    private IWidgetService WidgetService { get; }

    private IDialogService DialogService { get; }

    private IViewModelFactory ViewModelFactory { get; }

    private IAppOptions AppOptions { get; }

    public EditableGridViewModel([NotNull] WorkspaceWithGridSplit workspaceWithGridSplit,
      [NotNull] IWidgetService widgetService,
      [NotNull] IDialogService dialogService,
      [NotNull] IViewModelFactory viewModelFactory,
      [NotNull] IAppOptions appOptions)
    {
      if (workspaceWithGridSplit == null) throw new ArgumentNullException(nameof(workspaceWithGridSplit));

      WidgetService = widgetService ?? throw new ArgumentNullException(nameof(widgetService));
      DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
      ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
      AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));

      // Workspace and the services are assigned before Split. Setting the model can fill the
      // mapped Child1 and Child2, and the OnPropertyChanged handler then reads them to build child
      // view models.
      Workspace = workspaceWithGridSplit.Workspace;
      Split = workspaceWithGridSplit.GridSplit;

      // The command only starts the async removal. TaskWatcher.Watch receives the task and the
      // failure message, so nothing awaits it here.
      RemoveWidgetCommand = new Command(() => TaskWatcher.Watch(RemoveWidgetAsync(), "Remove widget command failed!"));

      _isManuallyChanged = true;
      // For example, a Coeff of 0.3 gives 0.3 star and 0.7 star.
      Item1Percent = new GridLength(Split.Coeff, GridUnitType.Star);
      Item2Percent = new GridLength(1 - Split.Coeff, GridUnitType.Star);
      _isManuallyChanged = false;

      // Subscribed only after Split is set. Both handlers are removed again in CloseAsync.
      Split.Changed += Split_Changed;
      Workspace.Widgets.CollectionChanged += Widgets_CollectionChanged;
    }

    /// <summary>
    /// Widget is computed from the workspace on every read, so any change to the widget collection
    /// is reported as a change of Widget to make bindings read it again.
    /// </summary>
    private void Widgets_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => RaisePropertyChanged(nameof(Widget));

    private void Split_Changed(object? sender, GridSplitChangedArgs e)
    {
      if (Equals(e.Source, Split)) // 只关注属于自己的也就是Split主动发出的事件
      {
        _isManuallyChanged = true;
        // Sets the star lengths with the flag raised, so the new Coeff is shown without being
        // recomputed and written back.
        Item1Percent = new GridLength(Split.Coeff, GridUnitType.Star);
        Item2Percent = new GridLength(1 - Split.Coeff, GridUnitType.Star);
        _isManuallyChanged = false;
      }
    }

    private void SwapWidgets(GridSplit other, Workspace sourceWorkspace)
    {
      Workspace.SwapSplitsContents(other, sourceWorkspace, Split);
    }

    #region IDropTarget 实现

    void IDropTarget.DragOver(IDropInfo dropInfo)
    {
      // Dropping a pane onto itself is refused. All other data, including widget descriptors,
      // shows a move.
      dropInfo.Effects = ReferenceEquals(dropInfo.Data, this) ? DragDropEffects.None : DragDropEffects.Move;
    }

    /// <summary>
    /// The interface method returns void, so it is async void. ConfigureAwait(true) resumes on the
    /// captured context, which keeps the workspace changes after the dialog on the UI context.
    /// </summary>
    async void IDropTarget.Drop(IDropInfo dropInfo)
    {
      // The drop area is resolved from the visual element under the pointer. Data that is neither
      // a widget descriptor nor a pane falls through both branches and changes nothing.
      DropArea dropArea = DropAreaManager.GetTarget(dropInfo.VisualTarget);
      object data = dropInfo.Data;

      if (data is WidgetDescriptor widgetDescriptor)
      {
        switch (dropArea)
        {
          case DropArea.Center:
            // Dropping a widget onto the centre replaces this pane's widget, but only after the
            // user confirms. Declining leaves the layout unchanged.
            if (!await ShowReplaceWidgetDialogAsync().ConfigureAwait(true)) return;
            Workspace.Replace(widgetDescriptor, Split);
            break;
          case DropArea.Top:
            Workspace.AddToTop(widgetDescriptor, Split);
            break;
          case DropArea.Bottom:
            Workspace.AddToBottom(widgetDescriptor, Split);
            break;
          case DropArea.Left:
            Workspace.AddToLeft(widgetDescriptor, Split);
            break;
          case DropArea.Right:
            Workspace.AddToRight(widgetDescriptor, Split);
            break;
          // The Root areas ignore this pane's split and add at the edge of the whole layout.
          case DropArea.RootTop:
            Workspace.AddToRootTop(widgetDescriptor);
            break;
          case DropArea.RootBottom:
            Workspace.AddToRootBottom(widgetDescriptor);
            break;
          case DropArea.RootLeft:
            Workspace.AddToRootLeft(widgetDescriptor);
            break;
          case DropArea.RootRight:
            Workspace.AddToRootRight(widgetDescriptor);
            break;
          default:
            throw new ArgumentOutOfRangeException(nameof(dropArea));
        }
      }

      // Data that is another pane comes from StartDrag, which puts the dragged view model itself
      // into the drag data.
      if (dropInfo.Data is EditableGridViewModel source)
      {
        GridSplit sourceSplit = source.Split;
        Workspace sourceWorkspace = source.Workspace;
        GridSplit targetSplit = Split;

        switch (dropArea)
        {
          case DropArea.Center:
            // Dropping a pane onto the centre swaps the two panes' contents with no confirmation,
            // unlike replacing with a new widget.
            SwapWidgets(sourceSplit, source.Workspace);
            break;
          case DropArea.Top:
            Workspace.MoveToTop(sourceSplit, targetSplit, sourceWorkspace);
            break;
          case DropArea.Bottom:
            Workspace.MoveToBottom(sourceSplit, targetSplit, sourceWorkspace);
            break;
          case DropArea.Left:
            Workspace.MoveToLeft(sourceSplit, targetSplit, sourceWorkspace);
            break;
          case DropArea.Right:
            Workspace.MoveToRight(sourceSplit, targetSplit, sourceWorkspace);
            break;
          case DropArea.RootTop:
            Workspace.MoveToRootTop(sourceSplit, sourceWorkspace);
            break;
          case DropArea.RootBottom:
            Workspace.MoveToRootBottom(sourceSplit, sourceWorkspace);
            break;
          case DropArea.RootLeft:
            Workspace.MoveToRootLeft(sourceSplit, sourceWorkspace);
            break;
          case DropArea.RootRight:
            Workspace.MoveToRootRight(sourceSplit, sourceWorkspace);
            break;
          default:
            throw new ArgumentOutOfRangeException(nameof(dropArea));
        }
      }
    }

    #endregion

    #region IDragSource 实现

    void IDragSource.StartDrag(IDragInfo dragInfo)
    {
      // Only a pane whose split state is Empty can be dragged. CanStartDrag applies the same test.
      if (SplitState == SplitState.Empty)
      {
        dragInfo.Effects = DragDropEffects.Move | DragDropEffects.Copy;
        dragInfo.Data = this;
      }
    }

    void IDragSource.Dropped(IDropInfo dropInfo)
    {
    }

    bool IDragSource.CanStartDrag(IDragInfo dragInfo)
    {
      return SplitState == SplitState.Empty;
    }

    void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
    {
    }

    void IDragSource.DragCancelled()
    {
    }

    bool IDragSource.TryCatchOccurredException(Exception exception)
    {
      // Returning true tells the drag-drop library that the exception was handled.
      return true;
    }

    #endregion

    private async Task RemoveWidgetAsync()
    {
      // Removal happens only if the confirm dialog returns true.
      if (!await ShowRemoveServerDialogAsync().ConfigureAwait(true)) return;
      Workspace.RemoveWidget(Split);
    }

    private Task<bool> ShowRemoveServerDialogAsync()
    {
      return DialogService.ShowConfirmDialogAsync(this, Global.Language.DeleteServerDilaogTitleText, Global.Language.DeleteWidgetDilaogBodyText);
    }

    private Task<bool> ShowReplaceWidgetDialogAsync()
    {
      return DialogService.ShowConfirmDialogAsync(this, Global.Language.ReplaceWidgetDialogTitleText,
        Global.Language.ReplaceWidgetDialogBodyText);
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      switch (e.PropertyName)
      {
        case nameof(Item2Percent):
          // Only a change of Item2Percent writes back, using both lengths. For example, 0.6 star
          // and 1.4 star give a Coeff of 0.6 / 2.0 = 0.3.
          if (!_isManuallyChanged) Split.Coeff = Item1Percent.Value / (Item1Percent.Value + Item2Percent.Value);
          break;
        // Each new non-null child split gets a new view model, and any previous one is destroyed
        // first. Because of this, nested panes are built recursively as their constructors map
        // their own children.
        case nameof(Child1):
          if (Child1 != null)
          {
            WorkspaceWithGridSplit workspaceWithGridSplit = new(Workspace, Child1);
            // A new child view model shares this pane's workspace and services. Setting Child1 to
            // null destroys the existing child view model instead; a replaced one is destroyed too.
            CloseChild1();
            Child1Vm = new EditableGridViewModel(workspaceWithGridSplit, WidgetService, DialogService, ViewModelFactory, AppOptions);
          }
          else
          {
            CloseChild1();
          }
          break;
        case nameof(Child2):
          if (Child2 != null)
          {
            WorkspaceWithGridSplit workspaceWithGridSplit = new(Workspace, Child2);
            CloseChild2();
            Child2Vm = new EditableGridViewModel(workspaceWithGridSplit, WidgetService, DialogService, ViewModelFactory, AppOptions);
          }
          else
          {
            CloseChild2();
          }
          break;
        // These assignments run without the flag, so Coeff is recomputed from them. Since the two
        // parts sum to 1, the result equals the existing Coeff.
        case nameof(SplitState):
          Item1Percent = new GridLength(Split.Coeff, GridUnitType.Star);
          Item2Percent = new GridLength(1 - Split.Coeff, GridUnitType.Star);
          break;
      }
    }

    /// <summary>
    /// Unsubscribes first, so the Split and the workspace's widget collection no longer call into
    /// this instance. It then tears down both child subtrees before the base class closes.
    /// </summary>
    protected override Task CloseAsync()
    {
      Split.Changed -= Split_Changed;
      Workspace.Widgets.CollectionChanged -= Widgets_CollectionChanged;
      CloseChild1();
      CloseChild2();
      return base.CloseAsync();
    }

    private void CloseChild1()
    {
      // The property is reset to null after destroying, so a later replacement is a real change
      // and the old view model is not destroyed twice.
      if (Child1Vm != null) CatelViewModelHelper.Destroy(Child1Vm);
      Child1Vm = null;
    }

    private void CloseChild2()
    {
      if (Child2Vm != null) CatelViewModelHelper.Destroy(Child2Vm);
      Child2Vm = null;
    }
  }
}
