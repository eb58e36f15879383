/*
 * Builds a text-match trigger whose current setting is the one passed in. When none is given, the
 * current setting is a contains-wildcard setting with an empty pattern.
 */
using ConfigGUI.Services;
using ConfigGUI.ViewModel.EditChannelModules;
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class TextMatchTrigger : AnalyticsEventTrigger
{
    [JsonProperty] public override EventTriggerType EventType => EventTriggerType.TextMatch;

    public TextMatchTrigger() : this(new ContainsWildcardSettings(""))
    {
    }

    public TextMatchTrigger(IAnalyticsEventTriggerSettings triggerSettings)
    {
        CurrentSetting = triggerSettings;

        // The choices are fresh parameterless instances, separate from CurrentSetting. Both
        // FillWith predicates accept every item.
        var textSettings = new IAnalyticsEventTriggerSettings[]
        {
            new ContainsWildcardSettings(), new NotContainsWildcardSettings(), new RegexSettings()
        };
        AvailableSettings.FillWith(textSettings, (_, _) => true);
        AvailableSettings.FillWith(new IAnalyticsEventTriggerSettings[] { new NotFoundSettings() }, (_, _) => true);
    }
}
