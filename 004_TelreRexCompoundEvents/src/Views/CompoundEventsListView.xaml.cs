/*
 * List view of event previews that refreshes itself whenever its inherited Count property changes.
 */
using System.Windows;
using TelreRex.CompoundEvents.CompoundBase;

namespace TelreRex.CompoundEvents.Views;

/// <summary>
/// Представление превью событий
/// </summary>
public partial class CompoundEventsListView : CompoundListViewBaseControl
{
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // A change to Count calls CallRefresh from the base control, so the list is rebuilt after
        // any count change.
        if (e.Property == CountProperty)
        {
            CallRefresh();
        }
    }

    public CompoundEventsListView()
    {
        InitializeComponent();
    }
}
