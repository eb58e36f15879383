using System.Windows.Controls;

namespace TelreRex.PersonCheckpoint.Views;

/// <summary>
/// The weekdays and the time range of a checkpoint's time zone form; a view of its own, so that
/// each checkpoint row's weekday check boxes get their own converters.
/// </summary>
public partial class TimeZoneAdditionFormView : UserControl
{
    public TimeZoneAdditionFormView()
    {
        InitializeComponent();
    }
}
