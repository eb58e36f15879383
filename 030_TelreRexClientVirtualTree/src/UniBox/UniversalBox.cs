/*
 * A ListBox that chooses its item containers from ContainerType, hands edit templates and the item
 * context menu to UniversalBoxItem containers, and routes its navigation, selection and expand
 * commands to services it pulls from ItemsSource through IServiceProvider. The class-level command
 * bindings are registered once in the static constructor and apply to every instance, and each
 * CanExecute handler gates its command on a needed service or parameter. When ItemsSource changes,
 * handlers on the old view are removed before the new view is hooked, and the new view's selected
 * count drives SelectionState. OnApplyTemplate caches the search text box and the items host
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TelreRex.Client.VirtualTree.MultiBox;
using TelreRex.Client.VirtualTree.ViewCollections;
using UniversalBoxContainer = TelreRex.Client.VirtualTree.UniBox.UniversalBoxContainer;

namespace TelreRex.Client.VirtualTree.UniBox
{
    [TemplatePart (Name="PART_SearchTextBox", Type=typeof(TextBox))]
    public partial class UniversalBox : ListBox
    {
        /// <summary>
        /// Search box taken from the template part PART_SearchTextBox; it is null when the template
        /// has no such part or the part is not a TextBox.
        /// </summary>
        private TextBox _partTextBox;

        #region Dependency Properties

        /// <summary>
        /// Setting this replaces ItemTemplateSelector with a new UniversalTemplateSelector built
        /// from the path and the ItemStringFormat current at that moment, overwriting any selector
        /// set before.
        /// </summary>
        public string DisplayNamePath
        {
            get { return (string) GetValue(DisplayNamePathProperty); }
            set { SetValue(DisplayNamePathProperty, value); }
        }

        public ContextMenu ItemContextMenu
        {
            get { return (ContextMenu) GetValue(ItemContextMenuProperty); }
            set { SetValue(ItemContextMenuProperty, value); }
        }

        public UniversalBoxContainer ContainerType
        {
            get { return (UniversalBoxContainer)GetValue(ContainerTypeProperty); }
            set { SetValue(ContainerTypeProperty, value); }
        }

        public Type CustomType
        {
            get { return (Type)GetValue(CustomTypeProperty); }
            set { SetValue(CustomTypeProperty, value); }
        }

        /// <summary>
        /// Typed as object, so any value can be assigned; the registered default is a boxed false.
        /// </summary>
        public Object IsReadOnly
        {
            get { return GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        [Bindable(true), Category("Content")]
        public DataTemplate EditTemplate
        {
            get { return (DataTemplate)GetValue(EditTemplateProperty); }
            set { SetValue(EditTemplateProperty, value); }
        }

        [Bindable(true), Category("Content")]
        public DataTemplateSelector EditTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(EditTemplateSelectorProperty); }
            set { SetValue(EditTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Written by UpdateState from the selected count of the attached ISelectorView: None,
        /// Single or Multi.
        /// </summary>
        public SelectionState SelectionState
        {
            get { return (SelectionState) GetValue(SelectionStateProperty); }
            set { SetValue(SelectionStateProperty, value); }
        }

        public bool CanFind
        {
            get { return (bool)GetValue(CanFindProperty); }
            set { SetValue(CanFindProperty, value); }
        }

        public bool AnimatedScroll
        {
            get { return (bool)GetValue(AnimatedScrollProperty); }
            set { SetValue(AnimatedScrollProperty, value); }
        }

        public static readonly DependencyProperty DisplayNamePathProperty =
            DependencyProperty.Register("DisplayNamePath", typeof(string), typeof(UniversalBox),
                new FrameworkPropertyMetadata(null, OnDisplayMemberPathChanged));

        public static readonly DependencyProperty ItemContextMenuProperty =
            DependencyProperty.Register("ItemContextMenu", typeof(ContextMenu), typeof(UniversalBox),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Default is UniversalItem, so containers are UniversalBoxItem unless another kind is
        /// chosen.
        /// </summary>
        public static readonly DependencyProperty ContainerTypeProperty =
            DependencyProperty.Register("ContainerType", typeof(UniversalBoxContainer),
                typeof(UniversalBox), new PropertyMetadata(UniversalBoxContainer.UniversalItem));

        public static readonly DependencyProperty CustomTypeProperty =
            DependencyProperty.Register("CustomType", typeof(Type),
            typeof(UniversalBox), new PropertyMetadata(null));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(Object), typeof(UniversalBox),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty EditTemplateProperty =
            DependencyProperty.Register("EditTemplate",
            typeof(DataTemplate), typeof(UniversalBox),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty EditTemplateSelectorProperty =
            DependencyProperty.Register("EditTemplateSelector",
            typeof(DataTemplateSelector), typeof(UniversalBox),
            new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty SelectionStateProperty =
            DependencyProperty.Register(nameof(SelectionState),
            typeof(SelectionState), typeof(UniversalBox),
            new FrameworkPropertyMetadata(SelectionState.None));

        public static readonly DependencyProperty CanFindProperty =
            DependencyProperty.Register(nameof(CanFind),
            typeof(bool), typeof(UniversalBox), 
            new FrameworkPropertyMetadata(true));
        
        public static readonly DependencyProperty AnimatedScrollProperty =
            DependencyProperty.Register(nameof(AnimatedScroll), 
            typeof(bool), typeof(UniversalBox), new PropertyMetadata(false));
        #endregion

        /// <summary>
        /// Overriding the style key makes the control look up a default style keyed by UniversalBox
        /// rather than the ListBox one; commands are registered here so it happens once per type,
        /// not once per instance.
        /// </summary>
        static UniversalBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UniversalBox),
                new FrameworkPropertyMetadata(typeof(UniversalBox)));

            RegisterCommands();
        }

        /// <summary>
        /// Each binding pairs an executor with a CanExecute check: Left, Right, ExpandBranch and
        /// CollapseBranch require an IExpandable parameter, while the others require a service
        /// resolved from ItemsSource.
        /// </summary>
        private static void RegisterCommands()
        {
            // --- Navigation ---
            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox), 
                new CommandBinding(UniversalBoxCommands.Left, OnLeft, CanExpanded));
            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox), 
                new CommandBinding(UniversalBoxCommands.Right, OnRight, CanExpanded));
            
            // --- Selection ---
            CommandManager.RegisterClassCommandBinding(typeof (UniversalBox),
                new CommandBinding(UniversalBoxCommands.SelectAll, OnSelectAll, 
                    CanSelectionManager));

            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox),
                new CommandBinding(UniversalBoxCommands.DeselectAll, OnDeselectAll, 
                    CanSelectionManager));

            // --- Expandable ---
            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox),
                new CommandBinding(UniversalBoxCommands.ExpandAll, OnExpandAll,
                    CanExpandableManager));

            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox),
                new CommandBinding(UniversalBoxCommands.CollapseAll, OnCollapseAll, 
                    CanExpandableManager));

            // --- Hierarchy ---
            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox),
                new CommandBinding(UniversalBoxCommands.SelectBranch, OnSelectBranch, 
                    CanHierarchySelectionManager));

            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox),
                new CommandBinding(UniversalBoxCommands.DeselectBranch, OnDeselectBranch,
                    CanHierarchySelectionManager));

            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox),
                new CommandBinding(UniversalBoxCommands.ExpandBranch, OnExpandBranch, 
                    CanExpanded));

            CommandManager.RegisterClassCommandBinding(typeof(UniversalBox),
                new CommandBinding(UniversalBoxCommands.CollapseBranch, OnCollapseBranch, 
                    CanExpanded));
        }

        /// <summary>
        /// The parameter is the item being acted on. An expanded item is only collapsed; a
        /// collapsed one makes its parent the view's current item and focuses the parent's
        /// container. Example: Left pressed twice on an expanded child first collapses it, then
        /// moves to its parent.
        /// </summary>
        private static void OnLeft(object sender, ExecutedRoutedEventArgs e)
        {
            var owner = (UniversalBox)sender;
            var expandble = e.Parameter as IExpandable;
            if (expandble == null) return;

            if (expandble.IsExpanded)
            {
                expandble.IsExpanded = false;
                return;
            }

            var parent = expandble.Parent;
            if (parent == null) return;
            if (parent.Parent == null) return; // is root
            // Moving needs ItemsSource to be an ICollectionView itself; for a plain collection the
            // command ends here.
            var view = (owner.ItemsSource as ICollectionView);
            if (view == null) return;

            // ContainerFromItem yields null when no container has been generated for the parent,
            // so focus is then skipped while the current item has still moved.
            view.MoveCurrentTo(parent);
            (owner.ItemContainerGenerator.ContainerFromItem(parent) as IInputElement)?.Focus();
        }

        /// <summary>
        /// A collapsed item is expanded. An expanded item with children advances the view's current
        /// item one step with MoveCurrentToNext and focuses that item's container; the step starts
        /// from the view's current position, not from the parameter.
        /// </summary>
        private static void OnRight(object sender, ExecutedRoutedEventArgs e)
        {
            var owner = (UniversalBox)sender;
            var expandble = e.Parameter as IExpandable;
            if (expandble.IsExpanded)
            {
                var view = (owner.ItemsSource as ICollectionView);
                if (view == null) return;
                // An expanded item without children leaves the current item where it is.
                if (expandble.Count == 0) return;
                view.MoveCurrentToNext();
                var f = view.CurrentItem;
                (owner.ItemContainerGenerator.ContainerFromItem(f) as IInputElement)?.Focus();
            }
            else
                expandble.IsExpanded = true;
        }

        /// <summary>
        /// Resolves IExpandableManager from ItemsSource and asks it to collapse the parameter's
        /// branch; nothing happens when ItemsSource is not an IServiceProvider or no manager is
        /// returned.
        /// </summary>
        private static void OnCollapseBranch(object sender, ExecutedRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<IExpandableManager>(ds);
            var branch = e.Parameter as IExpandable;
            m?.CollapseBranch(branch);
        }

        /// <summary>
        /// Shared by Left, Right, ExpandBranch and CollapseBranch: enabled only when the command
        /// parameter is an IExpandable.
        /// </summary>
        private static void CanExpanded(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (e?.Parameter is IExpandable);
        }

        /// <summary>
        /// Same lookup as OnCollapseBranch, but a parameter that is not an IExpandable is dropped
        /// before the manager is called.
        /// </summary>
        private static void OnExpandBranch(object sender, ExecutedRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<IExpandableManager>(ds);
            var branch = e.Parameter as IExpandable;
            if (branch == null) return;
            m?.ExpandBranch(branch);
        }

        /// <summary>
        /// Gated by CanExpandableManager, which enables it only when an IExpandableManager is found
        /// in ItemsSource.
        /// </summary>
        private static void OnCollapseAll(object sender, ExecutedRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<IExpandableManager>(ds);
            m.CollapseAll();
        }

        private static void OnExpandAll(object sender, ExecutedRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<IExpandableManager>(ds);
            m.ExpandAll();
        }

        /// <summary>
        /// When ItemsSource is not an IServiceProvider the handler returns without setting
        /// CanExecute, which starts out false, so the commands stay disabled.
        /// </summary>
        private static void CanExpandableManager(object sender, CanExecuteRoutedEventArgs e)
        {
            var ds = (((UniversalBox) sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<IExpandableManager>(ds);
            e.CanExecute = (m != null);
        }

        /// <summary>
        /// Enabled only while ItemsSource is an ISelectorView with at least one selected item; the
        /// query is marked handled either way once that cast succeeds.
        /// </summary>
        private static void CanDeselectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as ISelectorView);
            if (ds == null) return;
            e.CanExecute = (ds != null && ds.SelectedCount > 0);
            e.Handled = true;
        }

        /// <summary>
        /// Hierarchy selection goes through IHierarchySelectionManager&lt;object&gt; from
        /// ItemsSource; the branch is skipped unless both the manager and an ISelectable parameter
        /// are present.
        /// </summary>
        private static void OnDeselectBranch(object sender, ExecutedRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<IHierarchySelectionManager<object>>(ds);
            var branch = e.Parameter as ISelectable;
            if (m != null && branch != null)
                m.DeselectBranch(branch);
        }

        /// <summary>
        /// Same checks as OnDeselectBranch, selecting the parameter's branch instead.
        /// </summary>
        private static void OnSelectBranch(object sender, ExecutedRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<IHierarchySelectionManager<object>>(ds);
            var branch = e.Parameter as ISelectable;
            if (m != null && branch != null)
                m.SelectBranch(branch);
        }

        /// <summary>
        /// ISelectorView is fetched from the service provider rather than by casting ItemsSource;
        /// CanSelectionManager enables this only when that lookup returns a view.
        /// </summary>
        private static void OnDeselectAll(object sender, ExecutedRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<ISelectorView>(ds);
            m.DeselectAll();
        }

        private static void OnSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<ISelectorView>(ds);
            m.SelectAll();
        }

        /// <summary>
        /// Enables SelectBranch and DeselectBranch when ItemsSource provides
        /// IHierarchySelectionManager&lt;object&gt;.
        /// </summary>
        private static void CanHierarchySelectionManager(object sender, CanExecuteRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<IHierarchySelectionManager<object>>(ds);
            e.CanExecute = (m != null);
        }

        /// <summary>
        /// Enables SelectAll and DeselectAll when ItemsSource provides ISelectorView.
        /// </summary>
        private static void CanSelectionManager(object sender, CanExecuteRoutedEventArgs e)
        {
            var ds = (((UniversalBox)sender).ItemsSource as IServiceProvider);
            if (ds == null) return;
            var m = ServiceHelper.GetService<ISelectorView>(ds);
            e.CanExecute = (m != null);
        }

        /// <summary>
        /// Creates a new container for an item according to ContainerType;
        /// PrepareContainerForItemOverride then configures it.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            switch (ContainerType)
            {
                case UniversalBoxContainer.Auto:
                    // Auto tests ItemsSource itself for IHierarchySelectionManager<object> instead
                    // of asking its service provider: such a source gets HierarchyBoxItem, any
                    // other gets UniversalBoxItem.
                    return (ItemsSource is IHierarchySelectionManager<object>) ? (DependencyObject)(new HierarchyBoxItem()) : (DependencyObject)(new UniversalBoxItem());
                case UniversalBoxContainer.UniversalItem:
                    return new UniversalBoxItem();
                case UniversalBoxContainer.HierarchyItem:
                    return new HierarchyBoxItem();
                case UniversalBoxContainer.ContentPresenter:
                    return new ContentPresenter();
                case UniversalBoxContainer.ListBoxItem:
                    return new ListBoxItem();
                case UniversalBoxContainer.Button:
                    return new Button();
                case UniversalBoxContainer.CheckBox:
                    return new CheckBox();
                case UniversalBoxContainer.RadioButton:
                    return new RadioButton();
                // CustomType must name a DependencyObject type with a public parameterless
                // constructor; otherwise Activator.CreateInstance or the cast throws.
                case UniversalBoxContainer.CustomType:
                    if (CustomType == null)
                        throw new Exception("ContainerType is CustomType, but property CustomType not declared");
                    return (DependencyObject)Activator.CreateInstance(CustomType);
                // Reached only for a value outside the enum's named cases.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Base preparation runs first, then a UniversalBoxItem container receives the control's
        /// edit template, edit template selector and item context menu; containers that are not
        /// UniversalBoxItem receive none of them.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var wrapper = (element as UniversalBoxItem);
            if (wrapper != null)
            {
                wrapper.EditTemplate = EditTemplate;
                wrapper.EditTemplateSelector = EditTemplateSelector;
                wrapper.ContextMenu = ItemContextMenu;
            }
        }

        /// <summary>
        /// Builds the selector from the new path together with the owner and its ItemStringFormat,
        /// then installs it as the item template selector.
        /// </summary>
        private static void OnDisplayMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (UniversalBox)d;
            var path = (string)e.NewValue;
            var itemStringFormat = (string)d.GetValue(ItemStringFormatProperty);
            var selector = new UniversalTemplateSelector(path, itemStringFormat, owner);
            d.SetValue(ItemTemplateSelectorProperty, selector);
        }

        /// <summary>
        /// ApplyTemplate is forced on the presenter so its items panel exists before the search;
        /// the panel with IsItemsHost set is the one holding the item containers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _partTextBox = GetTemplateChild("PART_SearchTextBox") as TextBox;

            var presenter = GetTemplateChild("PART_ItemsPresenter") as ItemsPresenter;
            if (presenter != null)
            {
                presenter.ApplyTemplate();
                _panel = VisualHelper.FindChild<Panel>(presenter, p => p.IsItemsHost);
            }
        }

        /// <summary>
        /// View resolved from ItemsSource and shared by DeattachView and AttachView; the detach
        /// step fills it with the old view and the attach step then replaces it with the new one.
        /// </summary>
        private ICollectionView _currentView;

        /// <summary>
        /// Detaching first removes the handlers from the old view so it stops updating this control
        /// before the new view is hooked.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            DeattachView(oldValue);
            AttachView(newValue);
        }

        /// <summary>
        /// For a collection that is not a view, CollectionViewSource.GetDefaultView returns the
        /// same default view as when it was attached, so the handlers removed here are the ones
        /// added then.
        /// </summary>
        private void DeattachView(IEnumerable value)
        {
            if (value == null)
                return;

            if (value is ICollectionView)
                _currentView = value as ICollectionView;
            else
                _currentView = System.Windows.Data.CollectionViewSource.GetDefaultView(value);

            if (_currentView != null)
            {
                _currentView.CurrentChanged -= View_CurrentChanged;

                var iView = _currentView as ISelectorView;
                if (iView != null)
                    iView.SelectedChanged -= OnSelectedChanged;
            }
        }

        /// <summary>
        /// UpdateState runs at once so SelectionState matches a selection that already exists
        /// before any SelectedChanged event arrives.
        /// </summary>
        private void AttachView(IEnumerable value)
        {
            if (value == null)
                return;

            if (value is ICollectionView)
                _currentView = value as ICollectionView;
            else
                _currentView = System.Windows.Data.CollectionViewSource.GetDefaultView(value);

            if (_currentView != null)
            {
                var iView = _currentView as ISelectorView;
                if (iView != null)
                {
                    iView.SelectedChanged += OnSelectedChanged;
                    UpdateState(iView.SelectedCount);
                }

                _currentView.CurrentChanged += View_CurrentChanged;
            }
        }

        /// <summary>
        /// Items host panel found in OnApplyTemplate; null before the template is applied or when
        /// no host panel is found.
        /// </summary>
        private Panel _panel;

        /// <summary>
        /// Returns the cached host panel; derived classes can supply a different one.
        /// </summary>
        protected virtual Panel GetItemOwner()
        {
            return _panel;
        }

        /// <summary>
        /// Passes both points unchanged to the AnimateScrollIntoView extension.
        /// </summary>
        private void ScrollIntoPosition(Point start, Point end)
        {
            this.AnimateScrollIntoView(start, end);
        }

        /// <summary>
        /// Only the count matters for SelectionState; the list of selected items is ignored.
        /// </summary>
        private void OnSelectedChanged(ISelectorView collection, IEnumerable<ISelectable> selected)
        {
            UpdateState(collection.SelectedCount);
        }

        /// <summary>
        /// Maps a count to a state: 0 gives None, 1 gives Single, and any other value, for example
        /// 5, gives Multi.
        /// </summary>
        private void UpdateState(int selectCount)
        {
            switch (selectCount)
            {
                case 0:
                    SelectionState = SelectionState.None;
                    break;
                case 1:
                    SelectionState = SelectionState.Single;
                    break;
                default:
                    SelectionState = SelectionState.Multi;
                    break;
            }
        }

        public static readonly DependencyProperty CanCheckedProperty =
            DependencyProperty.Register("CanChecked", typeof(bool), 
            typeof(UniversalBox), new PropertyMetadata(false));

        public bool CanChecked
        {
            get { return (bool)GetValue(CanCheckedProperty); }
            set { SetValue(CanCheckedProperty, value); }
        }
    }
}
