using System.Windows.Controls;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// A message with a button that leads elsewhere (true) and one that closes it (false).
/// </summary>
public partial class InfoDialogWithRedirectButton : UserControl
{
    public InfoDialogWithRedirectButton()
    {
        InitializeComponent();
        DataContext = this;
    }

    public string Title { get; set; } = string.Empty;

    public string MainText { get; set; } = string.Empty;

    public string RedirectText { get; set; } = string.Empty;
}
