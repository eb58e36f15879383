using Catel.Data;
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Asks for one line of text under <see cref="Caption"/>; the dialog closes with the text, or with null
/// when cancelled.
/// </summary>
public class AskStringDialogViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData CaptionProperty = RegisterProperty<AskStringDialogViewModel, string>(x => x.Caption);
    public static readonly PropertyData ValueProperty = RegisterProperty<AskStringDialogViewModel, string>(x => x.Value);

    public string Caption
    {
        get => GetValue<string>(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public string Value
    {
        get => GetValue<string>(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public AskStringDialogViewModel()
    {
        OkCommand = new Command(() => CloseDialog?.Invoke(Value ?? string.Empty));
        CancelCommand = new Command(() => CloseDialog?.Invoke(null));
    }
}
