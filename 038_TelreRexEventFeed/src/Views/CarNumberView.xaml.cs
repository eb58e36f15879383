using Catel.Windows.Controls;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// The live licence plates: the feed's events, its commands and the dialogs it opens (searches, editors).
/// </summary>
public partial class CarNumberView : UserControl
{
    public CarNumberView()
    {
        InitializeComponent();
    }
}
