using System.Collections.ObjectModel;
using System.Windows.Controls;
using ConfigGUI.Model.Analytics.Validators;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// The detectors' validation messages in a scrolled list; save anyway (true) or cancel (false).
/// </summary>
public partial class InfoScrollerDialog : UserControl, IDialogWindow
{
    public InfoScrollerDialog()
    {
        InitializeComponent();
        DataContext = this;
    }

    public string Title { get; set; } = string.Empty;

    public string SubTitle { get; set; } = string.Empty;

    public string FooterTitle { get; set; } = string.Empty;

    public ObservableCollection<ValidateCompositeStatus> Validators { get; set; } = new();
}
