/*
 * Lists optional detector features, each with an English Description text. No member has an
 * explicit value, so each takes its value from its position, starting at zero. Inserting or
 * reordering a member therefore changes the integer of every member after it.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;
using System.ComponentModel;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum AnalyticsDetectorOption
    {
        [Description("Anti-spoofing")]
        FaceLivenessDetection,

        [Description("Face mask detection")]
        FaceRecognitionMaskDetection,

        [Description("Neuro tracking")]
        NeuroTracking,

        [Description("Dynamic mode")]
        DynamicMode,

        [Description("Skeleton tracking")]
        SkeletonTracking,

        [Description("Neuro tracking 3D")]
        NeuroTracking3D,

        [Description("Face age estimator")]
        FaceAgeEstimator,

        [Description("Face gender estimator")]
        FaceGenderEstimator,

        [Description("Face emotions estimator")]
        FaceEmotionsEstimator,

        /// <summary>
        /// The region options take the values 9 to 13. Unlike CountryGroups, these are sequential
        /// integers and not bit flags, so one value cannot combine several regions.
        /// </summary>
        [Description("Russia group option")]
        RussiaGroupOption,

        [Description("CIS group option")]
        CisGroupOption,

        [Description("America group option")]
        AmericaGroupOption,

        [Description("Europe group option")]
        EuropeGroupOption,

        [Description("Asia group option")]
        AsiaGroupOption,
    }
}
