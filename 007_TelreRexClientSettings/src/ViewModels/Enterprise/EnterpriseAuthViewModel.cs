using Catel.Data;
using Catel.MVVM;
using TelreRex.ClientSettings.Properties;

namespace TelreRex.ClientSettings.ViewModels.Enterprise;

/// <summary>
/// The sign-in form of the enterprise server: its address, the login and the password. AuthCommand is
/// assigned by the view model that signs in; it is allowed only while the form has no errors.
/// </summary>
[ValidateModel(typeof(EnterpriseAuthViewModelValidator))]
internal class EnterpriseAuthViewModel : ViewModelBase
{
    public static readonly PropertyData EnteredServerAddressProperty = RegisterProperty<EnterpriseAuthViewModel, string?>(x => x.EnteredServerAddress, null);
    public static readonly PropertyData EnteredLoginProperty = RegisterProperty<EnterpriseAuthViewModel, string?>(x => x.EnteredLogin, null);
    public static readonly PropertyData EnteredPasswordProperty = RegisterProperty<EnterpriseAuthViewModel, string?>(x => x.EnteredPassword, null);

    public string? EnteredServerAddress
    {
        get => GetValue<string?>(EnteredServerAddressProperty);
        set => SetValue(EnteredServerAddressProperty, value);
    }

    public string? EnteredLogin
    {
        get => GetValue<string?>(EnteredLoginProperty);
        set => SetValue(EnteredLoginProperty, value);
    }

    public string? EnteredPassword
    {
        get => GetValue<string?>(EnteredPasswordProperty);
        set => SetValue(EnteredPasswordProperty, value);
    }

    public TaskCommand? AuthCommand { get; set; }

    public EnterpriseAuthViewModel()
    {
        DeferValidationUntilFirstSaveCall = false;
        Validate(true);
    }
}

internal sealed class EnterpriseAuthViewModelValidator : ValidatorBase<EnterpriseAuthViewModel>
{
    protected override void ValidateFields(EnterpriseAuthViewModel instance, List<IFieldValidationResult> validationResults)
    {
        if (!Uri.TryCreate(instance.EnteredServerAddress, UriKind.Absolute, out _))
        {
            validationResults.Add(FieldValidationResult.CreateError(EnterpriseAuthViewModel.EnteredServerAddressProperty, Resources.EnterEnterpriseServerAddress));
        }

        if (string.IsNullOrEmpty(instance.EnteredLogin))
        {
            validationResults.Add(FieldValidationResult.CreateError(EnterpriseAuthViewModel.EnteredLoginProperty, Resources.LoginNoSpecified));
        }

        if (string.IsNullOrEmpty(instance.EnteredPassword))
        {
            validationResults.Add(FieldValidationResult.CreateError(EnterpriseAuthViewModel.EnteredPasswordProperty, Resources.PasswordNoSpecified));
        }
    }
}
