/*
 * Holds the current password and a wrong-password flag for a password-removal dialog. Its accept
 * command is supplied from outside.
 */
using Catel.Data;
using Catel.MVVM;

namespace TelreRex.ClientSettings.ViewModels;

public class DeletePasswordViewModel : ViewModelBase
{
    /// <summary>
    /// Register the CurrentPassword property so it is known in the class.
    /// </summary>
    public static readonly PropertyData CurrentPasswordProperty = RegisterProperty<DeletePasswordViewModel, string?>(x => x.CurrentPassword, null);

    public static readonly PropertyData IsWrongPasswordProperty = RegisterProperty<DeletePasswordViewModel, bool>(x => x.IsWrongPassword, false);

    /// <summary>
    /// Gets or sets the property value.
    /// </summary>
    public string? CurrentPassword
    {
        get { return GetValue<string?>(CurrentPasswordProperty); }
        set { SetValue(CurrentPasswordProperty, value); }
    }

    /// <summary>
    /// Set by the owner. While it is null, password edits refresh no command.
    /// </summary>
    public Command? AcceptCommand { get; set; }

    public bool IsWrongPassword
    {
        get { return GetValue<bool>(IsWrongPasswordProperty); }
        set { SetValue(IsWrongPasswordProperty, value); }
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // Base handling runs first. Then the command's enabled state is checked again each time
        // the password text changes.
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(CurrentPassword))
        {
            AcceptCommand?.RaiseCanExecuteChanged();
        }
    }
}
