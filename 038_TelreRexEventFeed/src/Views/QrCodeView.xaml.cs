using Catel.Windows.Controls;

namespace TelreRex.EventFeed.Views;

/// <summary>
/// The live codes: the feed's events, its commands and the dialogs it opens (searches, editors).
/// </summary>
public partial class QrCodeView : UserControl
{
    public QrCodeView()
    {
        InitializeComponent();
    }
}
