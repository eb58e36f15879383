/*
 * Base WPF control for lists of number events that filters a bound CollectionView by the text in
 * FilterMessageNumber. A change to that message's Text or IsActive, or to NumberFilter, goes
 * through CallRefresh into a 400 ms DelayedAction, which then refreshes the view on the control's
 * dispatcher. The filter predicate is attached when CollectionView is first set, and each refresh
 * then reruns FilterAll over the view's items. The other dependency properties (selection, count,
 * commands, context menu) are bindable slots that this class does not read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Catel.Windows.Threading;
using TelreRex.Client.Models;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.NumbersBase;

public class NumberListViewBaseControl : UserControl
{
    #region Dependency properties

    public static readonly DependencyProperty SelectedEventProperty = DependencyProperty.Register("SelectedEvent", typeof(TextEventViewModel), typeof(NumberListViewBaseControl), new PropertyMetadata(null));

    public TextEventViewModel SelectedEvent
    {
        get { return (TextEventViewModel)GetValue(SelectedEventProperty); }
        set { SetValue(SelectedEventProperty, value); }
    }

    public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(int), typeof(NumberListViewBaseControl), new PropertyMetadata(0));

    public int Count
    {
        get { return (int)GetValue(CountProperty); }
        set { SetValue(CountProperty, value); }
    }

    public static readonly DependencyProperty NumberFilterProperty = DependencyProperty.Register("NumberFilter", typeof(string), typeof(NumberListViewBaseControl), new PropertyMetadata(string.Empty));

    public string NumberFilter
    {
        get { return (string)GetValue(NumberFilterProperty); }
        set { SetValue(NumberFilterProperty, value); }
    }

    public static readonly DependencyProperty GetNextEventsCommandProperty = DependencyProperty.Register("GetNextEventsCommand", typeof(ICommand), typeof(NumberListViewBaseControl), new PropertyMetadata(null));

    public ICommand GetNextEventsCommand
    {
        get { return (ICommand)GetValue(GetNextEventsCommandProperty); }
        set { SetValue(GetNextEventsCommandProperty, value); }
    }

    public static readonly DependencyProperty CollectionViewProperty = DependencyProperty.Register("CollectionView", typeof(CollectionView), typeof(NumberListViewBaseControl), new PropertyMetadata(null));

    public CollectionView CollectionView
    {
        get { return (CollectionView)GetValue(CollectionViewProperty); }
        set { SetValue(CollectionViewProperty, value); }
    }

    public static readonly DependencyProperty SelectLastEventCommandProperty = DependencyProperty.Register("SelectLastEventCommand", typeof(ICommand), typeof(NumberListViewBaseControl), new PropertyMetadata(null));

    public ICommand SelectLastEventCommand
    {
        get { return (ICommand)GetValue(SelectLastEventCommandProperty); }
        set { SetValue(SelectLastEventCommandProperty, value); }
    }

    public static readonly DependencyProperty ExpandEventCommandProperty = DependencyProperty.Register("ExpandEventCommand", typeof(ICommand), typeof(NumberListViewBaseControl), new PropertyMetadata(null));

    public ICommand ExpandEventCommand
    {
        get { return (ICommand)GetValue(ExpandEventCommandProperty); }
        set { SetValue(ExpandEventCommandProperty, value); }
    }

    public static readonly DependencyProperty EventMenuProperty = DependencyProperty.Register("EventMenu", typeof(ContextMenu), typeof(NumberListViewBaseControl), new PropertyMetadata(null));

    public ContextMenu EventMenu
    {
        get { return (ContextMenu)GetValue(EventMenuProperty); }
        set { SetValue(EventMenuProperty, value); }
    }

    #endregion

    /// <summary>
    /// Created in the constructor and shared by every refresh request from this control.
    /// </summary>
    private readonly DelayedAction _delayedAction;

    /// <summary>
    /// Filter state owned by this control; the constructor subscribes to its PropertyChanged.
    /// </summary>
    public FilteredMessage FilterMessageNumber {get;}

    public NumberListViewBaseControl()
        : base()
    {
        FilterMessageNumber = new FilteredMessage();
        SubscribeOnFilter(FilterMessageNumber);

        // Every CallRefresh goes through this action, so RefreshListView runs 400 ms after the
        // request rather than immediately.
        _delayedAction = new DelayedAction(RefreshListView, TimeSpan.FromMilliseconds(400));
    }

    protected void CallRefresh()
    {
        _delayedAction.Invoke();
    }

    /// <summary>
    /// Protected so subclasses can route further FilteredMessage instances into the same delayed
    /// refresh.
    /// </summary>
    protected void SubscribeOnFilter(FilteredMessage filteredMessage)
    {
        filteredMessage.PropertyChanged += FilterMessage_PropertyChanged;
    }

    private void FilterMessage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only Text and IsActive affect FilteringNumber, so changes to any other property are
        // ignored.
        if (e.PropertyName == nameof(TelreRex.Client.ViewModels.FilteredMessage.Text) || e.PropertyName == nameof(TelreRex.Client.ViewModels.FilteredMessage.IsActive))
        {
            CallRefresh();
        }
    }

    private void RefreshListView()
    {
        // CollectionView.Refresh must run on the thread that owns the view, so the call is
        // marshalled to this control's dispatcher when the caller is on another thread.
        Dispatcher.BeginInvokeIfRequired(() =>
        {
            // The view may still be unset when a filter change arrives, and in that case nothing
            // happens.
            if (CollectionView != null)
            {
                CollectionView.Refresh();
            }
        }
        );
    }

    /// <summary>
    /// True only for the first null-to-value assignment; replacing one view with another, or
    /// clearing it, gives false.
    /// </summary>
    private static bool IsPropertyInitialized(DependencyPropertyChangedEventArgs e)
    {
        return e.OldValue == null && e.NewValue != null;
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.Property == CollectionViewProperty)
        {
            // For example, null → viewA installs FilterAll on viewA, while a later viewA → viewB
            // leaves viewB's Filter as it was.
            if (IsPropertyInitialized(e))
                CollectionView.Filter = FilterAll;
        }
        else if (e.Property == NumberFilterProperty)
        {
            CallRefresh();
        }
    }

    /// <summary>
    /// Virtual so derived lists can add criteria; items that are not TextEventViewModel are always
    /// hidden.
    /// </summary>
    protected virtual bool FilterAll(object o)
    {
        if (o is TextEventViewModel vmEvent)
        {
            if (FilteringNumber(vmEvent))
                return true;
        }

        return false;
    }

    private bool FilteringNumber(object o)
    {
        string? searchText = FilterMessageNumber.Text;

        // An empty search text or an inactive message shows every event.
        if (string.IsNullOrEmpty(searchText) || !FilterMessageNumber.IsActive)
            return true;

        // Otherwise the event's Number must contain the text. With Text "123" and IsActive true,
        // "A123BC" is kept and "X456" is hidden.
        if (o is TextEventViewModel vmEvent && vmEvent.Number.ContainsIgnoreCase(searchText))
        {
            return true;
        }

        return false;
    }
}
