/*
 * Collects a profile name in a dialog and returns it as the string result when applied. Validation
 * is not deferred, so the validator's errors count from the start. ApplyCommand stays disabled
 * while any error exists.
 */
using System.Collections.Generic;
using Catel.Data;
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.Localization;
using TelreRex.ClientSettings.Dialog;

namespace TelreRex.ClientSettings.ViewModels;

[ValidateModel(typeof(NewNameDialogViewModelValidator))]
public sealed class NewNameDialogViewModel : DialogViewModel<string>
{
    /// <summary>
    /// Register the ProfileName property, so it is known in the class.
    /// </summary>
    public static readonly PropertyData ProfileNameProperty = RegisterProperty<NewNameDialogViewModel, string?>(x => x.ProfileName, null, null);

    [UsedImplicitly]
    public string? ProfileName
    {
        get => GetValue<string?>(ProfileNameProperty);
        set => SetValue(ProfileNameProperty, value);
    }
        
    public Command ApplyCommand { get; }
        
    public Command CancelCommand { get; }

    /// <summary>
    /// Holds a copy of the list given to SetAlreadyProfiles, so later changes to the caller's list
    /// do not show here.
    /// </summary>
    public IReadOnlyList<string> AvailableProfiles { get; private set; }
        
    public NewNameDialogViewModel()
    {
        ApplyCommand = new Command(Apply, CanApply);
        CancelCommand = new Command(Cancel);
        DeferValidationUntilFirstSaveCall = false;
    }

    public void SetProfileName(string? profileName)
    {
        ProfileName = profileName;
    }

    public void SetAlreadyProfiles(IReadOnlyList<string> profiles)
    {
        AvailableProfiles = new List<string>(profiles);
    }
        
    private bool CanApply() => !HasErrors;

    private void Apply()
    {
        // Returns the name as the dialog result. The command only allows this when HasErrors was
        // false.
        SetResult(ProfileName);
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // The command is checked again after base handling, so CanApply reads HasErrors for the
        // new name.
        if (e.PropertyName == nameof(ProfileName))
        {
            ApplyCommand.RaiseCanExecuteChanged();
        }
    }
}

internal sealed class NewNameDialogViewModelValidator : ValidatorBase<NewNameDialogViewModel>
{
    protected override void ValidateFields(NewNameDialogViewModel instance, List<IFieldValidationResult> validationResults)
    {
        if (string.IsNullOrWhiteSpace(instance.ProfileName))
        {
            validationResults.Add(FieldValidationResult.CreateError(NewNameDialogViewModel.ProfileNameProperty, Global.Language.ProfileNameNotSpecified));
        }

        // Rejects a name containing a backslash, slash, colon, asterisk, question mark, angle
        // bracket or vertical bar. For example, "a/b" fails at index 1. An empty or blank name
        // gets only the not-specified error, because it contains none of these characters.
        if (instance.ProfileName is not null && instance.ProfileName.IndexOfAny(@"\/:*?<>|".ToCharArray()) != -1)
        {
            validationResults.Add(FieldValidationResult.CreateError(NewNameDialogViewModel.ProfileNameProperty, Global.Language.ProfileNameIsInvalid));
        }
    }
}
