/*
 * Base for video-source validators: it rejects a null VideoSourceData and sets the group caption
 * reported in ValidateStatus.
 */
using System;

namespace ConfigGUI.Model.Analytics.Validators
{
    public abstract class VideoSourceSettingsValidator : AnalyticsValidator
    {
        protected VideoSourceData VideoSourceSettings { get; }

        protected VideoSourceSettingsValidator(VideoSourceData videoSourceData)
        {
            VideoSourceSettings = videoSourceData ?? throw new ArgumentNullException(nameof(videoSourceData));
            DisplayGroup = "Настройки источника";
        }
    }
}
