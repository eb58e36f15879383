/*
 * Catel field validator for a sound-notification source. Its only rule is that an event type
 * description must be chosen; otherwise a localized error is attached to that property.
 */
using System.Collections.Generic;
using Catel.Data;
using TelreRex.Client.Localization;

namespace TelreRex.Client.ViewModels
{
    internal sealed class SoundNotificationSourceViewModelValidator : ValidatorBase<SoundNotificationSourceViewModel>
    {
        protected override void ValidateFields(SoundNotificationSourceViewModel instance,
            List<IFieldValidationResult> validationResults)
        {
            if (instance.EventTypeDescription == null)
            {
                validationResults.Add(FieldValidationResult.CreateError(SoundNotificationSourceViewModel.EventTypeDescriptionProperty, Global.Language.InvalidEventName));
            }
        }
    }
}
