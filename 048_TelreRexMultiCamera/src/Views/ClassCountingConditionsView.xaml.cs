using System.Windows.Controls;

namespace TelreRex.MultiCamera.Views;

/// <summary>
/// The class-counting conditions (031's ClassCountingConditionsViewModel) that the settings add to the feed;
/// the view locator finds it by name.
/// </summary>
public partial class ClassCountingConditionsView : UserControl
{
    public ClassCountingConditionsView()
    {
        InitializeComponent();
    }
}
