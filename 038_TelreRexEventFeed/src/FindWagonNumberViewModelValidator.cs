/*
 * Checks the time range of a wagon-number search through Catel's ValidatorBase. StartTime and
 * EndTime are read from the instance, and field errors with Global.Language messages are appended
 * to the list. An unset bound and an empty or reversed range are reported separately, so one field
 * can collect two errors.
 */
using System;
using System.Collections.Generic;
using Catel.Data;
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Common.ViewModels;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed
{
    /// <summary>
    /// Основная модель для валидации
    /// </summary>
    public sealed class FindWagonNumberViewModelValidator : ValidatorBase<FindWagonNumberViewModel>
    {
        protected override void ValidateFields(FindWagonNumberViewModel instance, List<IFieldValidationResult> validationResults)
        {
            // A null instance adds no errors, so it passes as valid.
            if (instance == null)
                return;

            DateTime fromDateTime = instance.StartTime;
            DateTime toDateTime = instance.EndTime;

            // DateTime.MinValue, the default of DateTime, counts as an unset start.
            if (fromDateTime == DateTime.MinValue)
            {
                // Errors are keyed to the property data of
                // FindTextEventViewModel<WagonNumberEventViewModel>, not to a property declared on
                // FindWagonNumberViewModel.
                validationResults.Add(
                    FieldValidationResult.CreateError(FindTextEventViewModel<WagonNumberEventViewModel>.StartTimeProperty, Global.Language.EventSearch_FromDateTime_SetWrong));
            }

            if (toDateTime == DateTime.MinValue)
            {
                validationResults.Add(FieldValidationResult.CreateError(FindTextEventViewModel<WagonNumberEventViewModel>.EndTimeProperty,
                    Global.Language.EventSearch_ToDateTime_SetWrong));
            }

            // This check also runs when a bound is unset. Both at MinValue are equal, so each
            // field gets two errors. Equal times also fail, e.g. 08:00 to 08:00.
            if (toDateTime <= fromDateTime)
            {
                validationResults.Add(
                    FieldValidationResult.CreateError(FindTextEventViewModel<WagonNumberEventViewModel>.StartTimeProperty,
                        Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
                validationResults.Add(FieldValidationResult.CreateError(FindTextEventViewModel<WagonNumberEventViewModel>.EndTimeProperty,
                    Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
            }
        }
    }
}
