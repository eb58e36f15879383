/*
 * Checks the time range of a car-number search through Catel's ValidatorBase. ValidateFields reads
 * StartTime and EndTime from the instance and appends field errors, with messages from
 * Global.Language, to the supplied list. An unset bound and an empty or reversed range are
 * reported separately, so one field can collect two errors.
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
    public sealed class FindCarNumberViewModelValidator : ValidatorBase<FindCarNumberViewModel>
    {
        protected override void ValidateFields(FindCarNumberViewModel instance, List<IFieldValidationResult> validationResults)
        {
            // A null instance adds no errors, so it passes as valid.
            if (instance == null)
                return;

            DateTime fromDateTime = instance.StartTime;
            DateTime toDateTime = instance.EndTime;

            // DateTime.MinValue, the default of DateTime, counts as an unset start.
            if (fromDateTime == DateTime.MinValue)
            {
                // The error is keyed to the StartTimeProperty of
                // FindTextEventViewModel<CarNumberEventViewModel>, not to a property declared on
                // FindCarNumberViewModel.
                validationResults.Add(
                    FieldValidationResult.CreateError(FindTextEventViewModel<CarNumberEventViewModel>.StartTimeProperty, Global.Language.EventSearch_FromDateTime_SetWrong));
            }

            if (toDateTime == DateTime.MinValue)
            {
                validationResults.Add(FieldValidationResult.CreateError(FindTextEventViewModel<CarNumberEventViewModel>.EndTimeProperty,
                    Global.Language.EventSearch_ToDateTime_SetWrong));
            }

            // This check also runs when a bound is unset. With both at MinValue the two values are
            // equal, so each field gets its unset error plus this one. Equal times fail as well,
            // e.g. 10:00 to 10:00.
            if (toDateTime <= fromDateTime)
            {
                validationResults.Add(
                    FieldValidationResult.CreateError(FindTextEventViewModel<CarNumberEventViewModel>.StartTimeProperty,
                        Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
                validationResults.Add(FieldValidationResult.CreateError(FindTextEventViewModel<CarNumberEventViewModel>.EndTimeProperty,
                    Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
            }
        }
    }
}
