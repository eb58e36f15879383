/*
 * Checks the search time range of FindClassCountingAlarmEventsViewModel, reporting an unset start
 * or end (DateTime.MinValue) and an end that is not after the start.
 */
using Catel.Data;
using static TelreRex.Client.Localization.Global;
using System;
using System.Collections.Generic;

namespace TelreRex.MultiCamera.ViewModels
{
    public sealed class ClassCountingViewModelValidator : ValidatorBase<FindClassCountingAlarmEventsViewModel>
    {
        protected override void ValidateFields(FindClassCountingAlarmEventsViewModel instance, List<IFieldValidationResult> validationResults)
        {
            // A null instance produces no results.
            if (instance == null)
                return;

            DateTime startTime = instance.StartTime;
            DateTime endTime = instance.EndTime;
            if (startTime == DateTime.MinValue)
            {
                validationResults.Add(FieldValidationResult.CreateError(FindClassCountingAlarmEventsViewModel.StartTimeProperty, Language.EventSearch_FromDateTime_SetWrong));
            }
            if (endTime == DateTime.MinValue)
            {
                validationResults.Add(FieldValidationResult.CreateError(FindClassCountingAlarmEventsViewModel.EndTimeProperty, Language.EventSearch_ToDateTime_SetWrong));
            }
            // Both fields are flagged, so either one shows the error. Example: start 10:00 and end
            // 10:00 give two errors, and if both are unset, MinValue <= MinValue also holds,
            // giving four errors in total.
            if (endTime <= startTime)
            {
                validationResults.Add(FieldValidationResult.CreateError(FindClassCountingAlarmEventsViewModel.StartTimeProperty, Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
                validationResults.Add(FieldValidationResult.CreateError(FindClassCountingAlarmEventsViewModel.EndTimeProperty, Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
            }
        }
    }
}
