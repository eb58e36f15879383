/*
 * Validates FindCodeViewModel's time range by adding field errors against
 * SearchSettingsViewModel's start and end time properties.
 */
using System.Collections.Generic;
using Catel.Data;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed.QrCode;

public sealed class FindCodeViewModelValidator : ValidatorBase<FindCodeViewModel>
{
    protected override void ValidateFields(FindCodeViewModel? instance, List<IFieldValidationResult> validationResults)
    {
        // A null instance produces no errors.
        if (instance is null)
        {
            return;
        }

        var start = instance.StartTime;
        var end = instance.EndTime;

        if (start == default)
        {
            validationResults.Add(FieldValidationResult.CreateError(
                SearchSettingsViewModel.StartTimeProperty,
                Language.EventSearch_FromDateTime_SetWrong));
        }

        if (end == default)
        {
            validationResults.Add(FieldValidationResult.CreateError(
                SearchSettingsViewModel.EndTimeProperty,
                Language.EventSearch_ToDateTime_SetWrong));
        }

        // This check runs even when a time is unset, so errors accumulate. With both times left at
        // default, start equals end and four errors result, two per field.
        if (end <= start)
        {
            validationResults.Add(FieldValidationResult.CreateError(
                SearchSettingsViewModel.StartTimeProperty,
                Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));

            // The ordering error is added to both fields so that each field shows it.
            validationResults.Add(FieldValidationResult.CreateError(
                SearchSettingsViewModel.EndTimeProperty,
                Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
        }
    }
}
