using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Asks <see cref="Question"/>; the dialog closes with true for yes and false for no.
/// </summary>
public class YesNoDialogViewModel : ViewModelBase, IDialogViewModel
{
    public string Question { get; }

    public Command YesCommand { get; }

    public Command NoCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public YesNoDialogViewModel(string question)
    {
        Question = question;
        YesCommand = new Command(() => CloseDialog?.Invoke(true));
        NoCommand = new Command(() => CloseDialog?.Invoke(false));
    }
}
