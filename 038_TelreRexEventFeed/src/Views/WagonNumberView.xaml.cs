using Catel.Windows.Controls;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// The live wagon numbers: the feed's events, its commands and the dialogs it opens (searches, editors).
/// </summary>
public partial class WagonNumberView : UserControl
{
    public WagonNumberView()
    {
        InitializeComponent();
    }
}
