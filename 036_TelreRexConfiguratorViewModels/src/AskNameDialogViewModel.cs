using Catel.Data;
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Asks for a name, starting from <see cref="Name"/>; the dialog closes with the name, or with null
/// when cancelled.
/// </summary>
public class AskNameDialogViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData NameProperty = RegisterProperty<AskNameDialogViewModel, string>(x => x.Name);

    public string Name
    {
        get => GetValue<string>(NameProperty);
        set => SetValue(NameProperty, value);
    }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public AskNameDialogViewModel()
    {
        OkCommand = new Command(() => CloseDialog?.Invoke(Name), () => !string.IsNullOrWhiteSpace(Name));
        CancelCommand = new Command(() => CloseDialog?.Invoke(null));
    }
}
