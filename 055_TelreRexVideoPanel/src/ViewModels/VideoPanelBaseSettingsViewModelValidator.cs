/*
 * Adds an error to the EventType property when no event type is selected, using the localized
 * invalid-event-name text. This is the only field it checks.
 */
using System.Collections.Generic;
using static TelreRex.Client.Localization.Global;
using Catel.Data;

namespace TelreRex.VideoPanel.ViewModels
{
    internal sealed class VideoPanelBaseSettingsViewModelValidator
        : ValidatorBase<VideoPanelBaseSettingsViewModel>
    {
        protected override void ValidateFields(VideoPanelBaseSettingsViewModel instance,
            List<IFieldValidationResult> validationResults)
        {
            if (instance.EventType == null)
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    VideoPanelBaseSettingsViewModel.EventTypeProperty, Language.InvalidEventName));
            }
        }
    }
}
