/*
 * Face recognition trigger. Its constructor stores the given setting as CurrentSetting and offers
 * a fresh instance of each of five setting kinds as the available choices.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class RecognitionTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType { get; } = EventTriggerType.FaceRecognition;

    public RecognitionTrigger(IAnalyticsEventTriggerSettings personRecognitionSettings)
    {
        CurrentSetting = personRecognitionSettings;
        // These instances are new objects, separate from the setting that was passed in.
        RecognitionSetting[] settings =
        [
            new PersonRecognitionSettings(),
            new GroupRecognitionSettings(),
            new NotRecognizedSettings(),
            new ExcludePersonGroupsRecognitionSettings(),
            new FakeFaceDetectedSettings()
        ];
        // The lambda returns true for every setting.
        this.AvailableSettings.FillWith(settings, (items, setting) => true);
    }
}
