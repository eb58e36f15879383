/*
 * Chooses the DataTemplate for an AnalyticsDetectorOption item. Each of five face-related options
 * maps to its own settable template property. Any other option, and any item that is not an
 * AnalyticsDetectorOption, gets one shared empty template. If a property is left unset,
 * SelectTemplate returns null for that option.
 */
using System.Windows;
using System.Windows.Controls;

using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Selectors
{
    public class FaceRecognitionOptionTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A single content-less template shared by all instances, so that unmatched items render
        /// nothing instead of falling back to WPF's default display.
        /// </summary>
        private static readonly DataTemplate EmptyTemplate = new();
        public DataTemplate? FaceLivenessDetectionTemplate { get; set; }
        public DataTemplate? FaceRecognitionMaskDetectionTemplate { get; set; }
        public DataTemplate? FaceAgeEstimatorTemplate { get; set; }
        public DataTemplate? FaceGenderEstimatorTemplate { get; set; }
        public DataTemplate? FaceEmotionsEstimatorTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object? item, DependencyObject container)
        {
            if (item is not AnalyticsDetectorOption option)
                return EmptyTemplate;

            return option switch
            {
                AnalyticsDetectorOption.FaceLivenessDetection => FaceLivenessDetectionTemplate,
                AnalyticsDetectorOption.FaceRecognitionMaskDetection => FaceRecognitionMaskDetectionTemplate,
                AnalyticsDetectorOption.FaceAgeEstimator => FaceAgeEstimatorTemplate,
                AnalyticsDetectorOption.FaceGenderEstimator => FaceGenderEstimatorTemplate,
                AnalyticsDetectorOption.FaceEmotionsEstimator => FaceEmotionsEstimatorTemplate,
                _ => EmptyTemplate
            };
        }
    }
}
