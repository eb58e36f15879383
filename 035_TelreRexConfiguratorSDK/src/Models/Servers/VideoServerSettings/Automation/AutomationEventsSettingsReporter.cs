/*
 * Turns problems with automation event settings into localized text and passes each message to the
 * callback given at construction.
 */
using System;
using TelreRex.Settings.Automation;

namespace TelreRex.Configurator.SDK.Models.Servers.VideoServerSettings.Automation;

public class AutomationEventsSettingsReporter : AutomationEventsSettings.IReporter
{
	private readonly Action<object> _onMessage;

	public AutomationEventsSettingsReporter(Action<object> onMessage)
	{
		_onMessage = onMessage;
	}

	public void ReportUndefinedEventType(int eventType, int address, int argument, int macrosId,
		EventBehavior behavior, int access)
	{
		// The six event fields fill the shared description template, which follows the error text
		// after a space.
		string description = string.Format(Localization.AutomationEventDescription, eventType, address, argument,
			macrosId, behavior, access);
		string text = Localization.AutomationEventUndefinedTypeError + " " + description;
		_onMessage(text);
	}

	public void ReportSettingsCreationError(Exception exception, int eventType, int address, int argument,
		int macrosId, EventBehavior behavior, int access)
	{
		string description = string.Format(Localization.AutomationEventDescription, eventType, address, argument,
			macrosId, behavior, access);
		// Here the exception itself is formatted into the error text before the description.
		string text = string.Format(Localization.AutomationEventSettingsCreationError, exception) + " " + description;
		_onMessage(text);
	}
}
