/*
 * Builds a wagon-recognition trigger whose current setting is the one passed in, and offers one
 * fresh WagonRecognitionSettings as a choice.
 */
using ConfigGUI.Services;
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class WagonNumberRecognizedTrigger : AnalyticsEventTrigger
{
	[JsonProperty]
	public override EventTriggerType EventType => EventTriggerType.WagonRecognized;

	public WagonNumberRecognizedTrigger( IAnalyticsEventTriggerSettings triggerSettings )
	{
		CurrentSetting = triggerSettings;

		var recognitionSettings = new IAnalyticsEventTriggerSettings[] { new WagonRecognitionSettings() };
		AvailableSettings.FillWith( recognitionSettings, ( items, setting ) => true );
	}
}
