/*
 * Drives a password login screen. LoginCommand asks the authorization service to check the typed
 * password, then either logs in or flags the password as wrong. The validator turns an empty
 * password or the wrong-password flag into errors on the password field. Typing clears the flag,
 * so that error goes away until the next failed attempt.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Catel.Data;
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.Localization;
using TelreRex.ClientSettings.Services;

namespace TelreRex.ClientSettings.ViewModels;

[ValidateModel(typeof(AuthorizationViewModelValidator))]
internal class AuthorizationViewModel : ViewModelBase
{
    public static readonly PropertyData EnteredPasswordProperty = RegisterProperty<AuthorizationViewModel, string?>(x => x.EnteredPassword, null);
        
    public static readonly PropertyData IsIncorrectPasswordProperty = RegisterProperty<AuthorizationViewModel, bool>(x => x.IsIncorrectPassword, null);

    public Command LoginCommand { get; }

    [UsedImplicitly]
    public string? EnteredPassword
    {
        get => GetValue<string>(EnteredPasswordProperty);
        set => SetValue(EnteredPasswordProperty, value);
    }
    
    public bool IsIncorrectPassword
    {
        get => GetValue<bool>(IsIncorrectPasswordProperty);
        set => SetValue(IsIncorrectPasswordProperty, value);
    }

    private IAuthorizationService AuthorizationService { get; }

    public AuthorizationViewModel(IAuthorizationService authorizationService)
    {
        AuthorizationService = authorizationService ?? throw new ArgumentNullException(nameof(authorizationService));
        
        LoginCommand = new Command(ExecuteLogin, CanExecute);
    }

    /// <summary>
    /// Only a null or empty password disables login, so a password of only spaces can still be
    /// submitted.
    /// </summary>
    private bool CanExecute() => !string.IsNullOrEmpty(EnteredPassword);
        

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // Any edit clears the wrong-password flag, so the InvalidPassword error applies only to
        // the text that was actually rejected.
        if (e.PropertyName == nameof(EnteredPassword))
        {
            IsIncorrectPassword = false;
            ValidationOn();
        }
        base.OnPropertyChanged(e);
    }

    /// <summary>
    /// Validation stays deferred until the first non-blank input, so a fresh empty form shows no
    /// EnterPassword error. Once deferral is switched off, nothing here turns it back on.
    /// </summary>
    private void ValidationOn()
    {
        if (!string.IsNullOrWhiteSpace(EnteredPassword))
        {
            DeferValidationUntilFirstSaveCall = false;
        }
    }
    
    private void ExecuteLogin()
    {
        if (AuthorizationService.CheckPassword(EnteredPassword))
        {
            AuthorizationService.Login(EnteredPassword);
        }
        else
        {
            // No exception or message is raised here. The flag alone makes the validator report
            // InvalidPassword.
            IsIncorrectPassword = true;
        }
    }
}

internal sealed class AuthorizationViewModelValidator : ValidatorBase<AuthorizationViewModel>
{
    protected override void ValidateFields(AuthorizationViewModel instance, List<IFieldValidationResult> validationResults)
    {
        if (string.IsNullOrEmpty(instance.EnteredPassword))
        {
            validationResults.Add(FieldValidationResult.CreateError(AuthorizationViewModel.EnteredPasswordProperty, Global.Language.EnterPassword));
        }

        if (instance.IsIncorrectPassword)
        {
            validationResults.Add(FieldValidationResult.CreateError(AuthorizationViewModel.EnteredPasswordProperty, Global.Language.InvalidPassword));
        }
    }
}
