/*
 * Validates the time range of a person search through Catel's ValidatorBase, adding errors keyed
 * to FindPersonViewModel's own StartTimeProperty and EndTimeProperty.
 */
using System;
using System.Collections.Generic;
using Catel.Data;
using TelreRex.Client;
using TelreRex.Client.Localization;

namespace TelreRex.EventFeed
{
    /// <summary>
    ///  Основная модель для валидации
    /// </summary>
    public sealed class FindPersonViewModelValidator : ValidatorBase<FindPersonViewModel>
    {
        protected override void ValidateFields(FindPersonViewModel instance, List<IFieldValidationResult> validationResults)
        {
            // A null instance adds no errors.
            if(instance == null)
                return;

            var fromDateTime = instance.StartTime;
            var toDateTime = instance.EndTime;

            // DateTime.MinValue, the default of DateTime, is taken as an unset bound.
            if (fromDateTime == DateTime.MinValue)
            {
                validationResults.Add(FieldValidationResult.CreateError(FindPersonViewModel.StartTimeProperty, Global.Language.EventSearch_FromDateTime_SetWrong));
            }

            if (toDateTime == DateTime.MinValue)
            {
                validationResults.Add(FieldValidationResult.CreateError(FindPersonViewModel.EndTimeProperty, Global.Language.EventSearch_ToDateTime_SetWrong));
            }

            // A reversed or zero-length range marks both fields. For example, start 12:00 and end
            // 11:30 adds two errors, and both bounds left at MinValue add four in total.
            if (toDateTime <= fromDateTime)
            {
                validationResults.Add(FieldValidationResult.CreateError(FindPersonViewModel.StartTimeProperty, Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
                validationResults.Add(FieldValidationResult.CreateError(FindPersonViewModel.EndTimeProperty, Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
            }
        }
    }
}
