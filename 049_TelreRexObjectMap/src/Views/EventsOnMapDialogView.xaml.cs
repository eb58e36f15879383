using System.Windows.Controls;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// Логика взаимодействия для EventsOnMapDialogView.xaml
/// </summary>
public partial class EventsOnMapDialogView : UserControl
{
    /// <summary>
    /// Builds the visual tree from the paired XAML; named elements and handlers declared there are
    /// unusable until this runs.
    /// </summary>
    public EventsOnMapDialogView()
    {
        InitializeComponent();
    }
}
