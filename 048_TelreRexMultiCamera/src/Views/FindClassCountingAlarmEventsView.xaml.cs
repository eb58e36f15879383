using Catel.Windows.Controls;

namespace TelreRex.MultiCamera.Views;

/// <summary>
/// The search of class-counting alarms that the feed's search opens among its dialogs.
/// </summary>
public partial class FindClassCountingAlarmEventsView : UserControl
{
    public FindClassCountingAlarmEventsView()
    {
        InitializeComponent();
    }
}
