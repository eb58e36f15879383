using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Catel.Windows.Threading;
using TelreRex.Client.ViewModels;

namespace TelreRex.CompoundEvents.CompoundBase;

/// <summary>
/// Base of the compound-events list: the bound list view, the selected event and the count of
/// events, whose change the list answers with a refresh of the view after a short delay.
/// </summary>
public class CompoundListViewBaseControl : UserControl
{
    public static readonly DependencyProperty SelectedEventProperty = DependencyProperty.Register(nameof(SelectedEvent), typeof(AnalyticsEventViewModel), typeof(CompoundListViewBaseControl), new PropertyMetadata(null));

    public AnalyticsEventViewModel SelectedEvent
    {
        get => (AnalyticsEventViewModel)GetValue(SelectedEventProperty);
        set => SetValue(SelectedEventProperty, value);
    }

    public static readonly DependencyProperty CountProperty = DependencyProperty.Register(nameof(Count), typeof(int), typeof(CompoundListViewBaseControl), new PropertyMetadata(0));

    public int Count
    {
        get => (int)GetValue(CountProperty);
        set => SetValue(CountProperty, value);
    }

    public static readonly DependencyProperty CollectionViewProperty = DependencyProperty.Register(nameof(CollectionView), typeof(CollectionView), typeof(CompoundListViewBaseControl), new PropertyMetadata(null));

    public CollectionView CollectionView
    {
        get => (CollectionView)GetValue(CollectionViewProperty);
        set => SetValue(CollectionViewProperty, value);
    }

    private readonly DelayedAction _delayedAction;

    public CompoundListViewBaseControl()
    {
        _delayedAction = new DelayedAction(RefreshListView, TimeSpan.FromMilliseconds(400));
    }

    protected void CallRefresh()
    {
        _delayedAction.Invoke();
    }

    private void RefreshListView()
    {
        Dispatcher.BeginInvokeIfRequired(() => CollectionView?.Refresh());
    }
}
