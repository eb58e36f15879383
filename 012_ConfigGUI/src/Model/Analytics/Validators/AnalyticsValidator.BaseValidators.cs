/*
 * Defines the abstract validator groups. Each group holds a list of IChecker rules and a display
 * caption, and Check runs every rule and gathers the messages of the failing ones into a
 * ValidateStatus. The detector-settings and general-settings subclasses reject a null settings
 * object, keep it for their rules to read, and set their caption.
 */
using TelreRex.Analytics.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyticsSettings = ConfigGUI.Model.Data.AnalyticsSettings;

namespace ConfigGUI.Model.Analytics.Validators
{
    public abstract class AnalyticsValidator
    {
        protected IReadOnlyList<IChecker> Checkers { get; set; }

        public string DisplayGroup { get; protected set; }

        public virtual ValidateStatus Check()
        {
            // Where runs each checker's Check, which stores that checker's outcome, and Select
            // then asks the same checker for its message, so GetError sees the result just
            // produced; ToArray forces this to happen once.
            var errors = Checkers.Where(valid => !valid.Check()).Select(v => v.GetError());
            return new ValidateStatus()
            { GroupName = DisplayGroup, Errors = errors.ToArray() };
        }
    }

    public abstract class DetectorSettingsValidator<T> : AnalyticsValidator
        where T : DetectorSettings
    {
        protected T _settings;
        public T DetectorSettings { get => _settings; set => _settings = value; }

        public DetectorSettingsValidator(T detectorSettings)
        {
            var settings = detectorSettings ?? throw new ArgumentNullException(nameof(detectorSettings));
            DetectorSettings = settings;
            DisplayGroup = "Настройки детектора";
        }

    }

    public abstract class GeneralSettingsValidator : AnalyticsValidator
    {
        protected AnalyticsSettings AnalyticsSettings { get; }

        protected GeneralSettingsValidator(AnalyticsSettings sceneSettings)
        {
            AnalyticsSettings = sceneSettings ?? throw new ArgumentNullException(nameof(sceneSettings));
            DisplayGroup = "Общие настройки";
        }
    }
}
