/*
 * Catel validators for the event search settings. The abstract base checks the start and end
 * times, and the two sealed subclasses call it first, then add their own checks only when the
 * instance is of their own settings type. Errors are appended to the shared result list; nothing
 * is returned or thrown.
 */
using Catel.Data;
using TelreRex.Client.Localization;
using TelreRex.Client.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Client.Helpers
{
    public abstract class EventsSearchViewModelValidator : ValidatorBase<SearchSettingsViewModel>
    {
        protected override void ValidateFields(SearchSettingsViewModel instance,
            List<IFieldValidationResult> validationResults)
        {
            if (instance == null)
            {
                return;
            }

            DateTime startTime = instance.StartTime;
            DateTime endTime = instance.EndTime;

            // An unset (default) DateTime is reported on its own field.
            if (startTime == default(DateTime))
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    SearchSettingsViewModel.StartTimeProperty,
                    Global.Language.EventSearch_FromDateTime_SetWrong));
            }

            if (endTime == default(DateTime))
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    SearchSettingsViewModel.EndTimeProperty,
                    Global.Language.EventSearch_ToDateTime_SetWrong));
            }

            // This also fires when both times are default, because they are then equal, so with
            // both unset the list gets four errors, two per field. A reversed or zero-length range
            // puts the same message on both fields so that each shows it.
            if (endTime <= startTime)
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    SearchSettingsViewModel.StartTimeProperty,
                    Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
                validationResults.Add(FieldValidationResult.CreateError(
                    SearchSettingsViewModel.EndTimeProperty,
                    Global.Language.EventSearch_ToDateTime_LessOrEqual_FromDateTime));
            }
        }
    }

    public sealed class AnalyticsEventsSearchViewModelValidator : EventsSearchViewModelValidator
    {
        protected override void ValidateFields(SearchSettingsViewModel instance,
            List<IFieldValidationResult> validationResults)
        {
            base.ValidateFields(instance, validationResults);

            // Any other settings type gets only the base time checks.
            var analyticsSearchViewModel = instance as AnalyticsSearchSettingsViewModel;
            if (analyticsSearchViewModel == null)
            {
                return;
            }

            if (analyticsSearchViewModel.Channels == null || analyticsSearchViewModel.Channels.Count == 0)
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    AnalyticsSearchSettingsViewModel.ChannelsProperty,
                    Global.Language.NoAnySourceChannelToFindEvents));
            }

            // A null AllEvents gives no error; only a non-null selection whose IsAllElements is
            // false does.
            if (analyticsSearchViewModel.AllEvents?.IsAllElements == false)
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    AnalyticsSearchSettingsViewModel.AllEventsProperty, "No events selected"));
            }
        }
    }

    public sealed class LogEventsSearchViewModelValidator : EventsSearchViewModelValidator
    {
        protected override void ValidateFields(SearchSettingsViewModel instance,
            List<IFieldValidationResult> validationResults)
        {
            base.ValidateFields(instance, validationResults);

            var logSearchViewModel = instance as LogSearchSettingsViewModel;
            if (logSearchViewModel == null)
            {
                return;
            }

            // A null server list is not reported, unlike an empty one, which fails the count
            // below.
            if (logSearchViewModel.Servers == null)
            {
                return;
            }

            // A server counts only if it has log access, is checked and is connected. For example,
            // two checked servers, one disconnected and one without log access, still yield the
            // error.
            if (logSearchViewModel.Servers.Where(x => x.HasLogAccess).Where(x => x.IsChecked)
                    .Count(x => x.IsConnected) == 0)
            {
                validationResults.Add(FieldValidationResult.CreateError(
                    LogSearchSettingsViewModel.ServersProperty,
                    Global.Language.NoAnySourceServerToFindEvents));
            }
        }
    }
}
