using System.Windows.Controls;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// A message with one button that closes it.
/// </summary>
public partial class InfoDialog : UserControl, IDialogWindow
{
    public InfoDialog()
    {
        InitializeComponent();
        DataContext = this;
    }

    public string Title { get; set; } = string.Empty;

    public string MainText { get; set; } = string.Empty;
}
