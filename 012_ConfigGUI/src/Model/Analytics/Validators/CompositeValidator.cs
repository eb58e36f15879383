/*
 * Combines the validators for one detector into a composite. The constructor asks ValidatorFactory
 * for validators built from the detector settings, the scene settings and the video source data.
 * It then takes a display name and module type from the detector type that DetectorHelper maps to
 * the settings' runtime type. Validate runs every validator and keeps only the groups that report
 * errors. VideoSourceData is an immutable snapshot of frame size, frame rate and timestamp that
 * those validators read.
 */
using ConfigGUI.Model.Video;
using ConfigGUI.ViewModel.EditChannelModules;
using TelreRex.Analytics.SDK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using AnalyticsSettings = ConfigGUI.Model.Data.AnalyticsSettings;

namespace ConfigGUI.Model.Analytics.Validators
{
    public abstract class BaseCompositeAnalyticsValidator
    {
        public string DisplayCompositeName { get; protected set; }

        public AnaliticsModuleType ModuleType { get; protected set; }

        protected IReadOnlyList<AnalyticsValidator> Validators { get; set; }

        public BaseCompositeAnalyticsValidator(DetectorSettings detectorSettings,
            AnalyticsSettings sceneSettings, VideoSourceData videoSourceData)
        {
            // ToArray evaluates the factory's sequence once, so every Validate call reuses the
            // same validator instances.
            Validators = ValidatorFactory
                .GetValidators(detectorSettings, sceneSettings, videoSourceData).ToArray();

            _ = DetectorHelper.FullSettings.TryGetType(detectorSettings.GetType(), out var type);

            DisplayCompositeName = GetEnumDescription(type);
            ModuleType = AnalyticsHelper.ConvertDetectorsType(type);
        }

        public ValidateCompositeStatus Validate()
        {
            // Each group's Check runs once here when ToArray enumerates. Groups without errors are
            // dropped, so an empty Status means the detector passed.
            var errors = Validators.Select(valid => valid.Check()).Where(v => v.HasErrors);

            return new ValidateCompositeStatus()
            {
                DetectorGroupName = DisplayCompositeName,
                Status = errors.ToArray(),
                ModuleType = ModuleType
            };
        }

        /// <summary>
        /// Gives the enum member's Description text when present and otherwise its name.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                return attribute.Description;

            return value.ToString();
        }
    }

    public class VideoSourceData
    {
        public int MainFrameHeight { get; }
        public int MainFrameWidth { get; }

        public DateTime MainTimestamp { get; }

        public int Fps { get; }

        public VideoSourceData(int frameWidth, int frameHeight, int fps, DateTime timestamp)
        {
            MainFrameWidth = frameWidth;
            MainFrameHeight = frameHeight;
            Fps = fps;
            MainTimestamp = timestamp;
        }

        /// <summary>
        /// Copies the connector's values at construction; later changes on the connector are not
        /// seen here.
        /// </summary>
        public VideoSourceData(IVisualConnector connector)
            : this(connector.MainFrameWidth, connector.MainFrameHeight, connector.Fps, connector.MainTimestamp)
        { }
       
    }
}
