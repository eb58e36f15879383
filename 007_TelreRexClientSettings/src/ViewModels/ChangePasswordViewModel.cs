using Catel.Data;
using Catel.MVVM;

namespace TelreRex.ClientSettings.ViewModels;

/// <summary>
/// Holds the current, new and confirmation fields. This class adds no validation, and
/// AcceptCommand's handler and can-execute check are assigned from outside.
/// </summary>
internal class ChangePasswordViewModel : ViewModelBase
{
    /// <summary>
    /// Register the CurrentPassword property so it is known in the class.
    /// </summary>
    public static readonly PropertyData CurrentPasswordProperty = RegisterProperty<ChangePasswordViewModel, string?>(x => x.CurrentPassword, null);

    /// <summary>
    /// Register the NewPassword property so it is known in the class.
    /// </summary>
    public static readonly PropertyData NewPasswordProperty = RegisterProperty<ChangePasswordViewModel, string?>(x => x.NewPassword, null);

    /// <summary>
    /// Register the NewPasswordConfirmation property so it is known in the class.
    /// </summary>
    public static readonly PropertyData NewPasswordConfirmationProperty = RegisterProperty<ChangePasswordViewModel, string?>(x => x.NewPasswordConfirmation, null);

    /// <summary>
    /// Gets or sets the property value.
    /// </summary>
    public string? CurrentPassword
    {
        get { return GetValue<string?>(CurrentPasswordProperty); }
        set { SetValue(CurrentPasswordProperty, value); }
    }

    /// <summary>
    /// Gets or sets the property value.
    /// </summary>
    public string? NewPassword
    {
        get { return GetValue<string?>(NewPasswordProperty); }
        set { SetValue(NewPasswordProperty, value); }
    }

    /// <summary>
    /// Gets or sets the property value.
    /// </summary>
    public string? NewPasswordConfirmation
    {
        get { return GetValue<string?>(NewPasswordConfirmationProperty); }
        set { SetValue(NewPasswordConfirmationProperty, value); }
    }
        
    /// <summary>
    /// Optional and settable from outside. Nothing is raised while it is null.
    /// </summary>
    public Command? AcceptCommand { get; set; }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Any of the three password edits can change whether Accept is allowed, so the command is
        // asked again.
        if (e.PropertyName is nameof(CurrentPassword) or nameof(NewPassword) or nameof(NewPasswordConfirmation))
        {
            AcceptCommand?.RaiseCanExecuteChanged();
        }
    }
}
