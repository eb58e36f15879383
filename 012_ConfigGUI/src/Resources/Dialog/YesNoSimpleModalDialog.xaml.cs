using System.Windows.Controls;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// A question with Yes (true) and No (false), shown with MaterialDesignDialogHelper.ShowDialog.
/// </summary>
public partial class YesNoSimpleModalDialog : UserControl, IDialogWindow
{
    public YesNoSimpleModalDialog()
    {
        InitializeComponent();
        DataContext = this;
    }

    public string Title { get; set; } = string.Empty;

    public string MainText { get; set; } = string.Empty;
}
