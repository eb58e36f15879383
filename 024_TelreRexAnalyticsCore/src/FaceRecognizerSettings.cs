/*
 * Holds face-recognizer settings: a threshold held to 0..1 and a set of boolean flags, with
 * defaults set in the constructor.
 */
namespace TelreRex.Analytics.SDK
{
    public class FaceRecognizerSettings : DetectorSettings
    {
        private float _threshold;
        public float Threshold
        {
            get => _threshold;
            // A value outside 0..1 throws and keeps the old threshold.
            set => _threshold = CheckMinMaxFloatFitting(value);
        }
        public bool EstimateParameters { get; set; }
        public bool EstimateAge { get; set; }
        public bool EstimateGender { get; set; }
        public bool EstimateEmotions { get; set; }
        public bool EstimateLiveness { get; set; }
        public bool DetectMask { get; set; }

        /// <summary>
        /// Only Threshold is validated; the flags are plain switches.
        /// </summary>
        public FaceRecognizerSettings()
        {
            Threshold = 0.5f;
            EstimateParameters = true;
            EstimateAge = true;
            EstimateGender = true;
            // EstimateEmotions is not assigned here and so starts false, the same as
            // EstimateLiveness and DetectMask.
            EstimateLiveness = false;
            DetectMask = false;
        }
    }
}
