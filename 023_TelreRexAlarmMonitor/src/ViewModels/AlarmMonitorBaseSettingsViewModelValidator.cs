using System.Collections.Generic;
using static TelreRex.Client.Localization.Global;
using Catel.Data;

namespace TelreRex.AlarmMonitor.ViewModels
{
    /// <summary>
    /// Checks only the event type. A null value gives a field error on EventTypeProperty with the
    /// localized message.
    /// </summary>
    internal sealed class AlarmMonitorBaseSettingsViewModelValidator
        : ValidatorBase<AlarmMonitorBaseSettingsViewModel>
    {
        protected override void ValidateFields(AlarmMonitorBaseSettingsViewModel instance,
            List<IFieldValidationResult> validationResults)
        {
            if (instance.EventType == null)
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    AlarmMonitorBaseSettingsViewModel.EventTypeProperty, Language.InvalidEventName));
            }
        }
    }
}
