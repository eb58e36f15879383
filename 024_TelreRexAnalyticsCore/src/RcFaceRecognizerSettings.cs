/*
 * Face recognizer settings with a threshold from 0 to 1 and flags for age, gender, emotion and
 * liveness estimation and mask detection. Defaults are threshold 0.5 with age and gender
 * estimation on.
 */
namespace TelreRex.Analytics.SDK;

public abstract class FaceRecognizerSettingsBase : DetectorSettings
{
    public FaceRecognizerSettingsBase()
    {
        Threshold = 0.5f;
        EstimateAge = true;
        EstimateGender = true;
        EstimateEmotions = false;
        EstimateLiveness = false;
        DetectMask = false;
    }

    private Single _threshold;

    public Single Threshold
    {
        get => _threshold;
        // Every assignment, including the one in the constructor, goes through the 0 to 1 range
        // check.
        set => _threshold = CheckMinMaxFloatFitting(value, 0, 1);
    }

    public Boolean EstimateParameters
    {
        // This is true only when all three flags are on, so the defaults (emotions off) read as
        // false.
        get => EstimateAge && EstimateGender && EstimateEmotions;
        // Setting this writes the same value to all three flags.
        init => EstimateAge = EstimateGender = EstimateEmotions = value;
    }

    public Boolean EstimateAge { get; set; }

    public Boolean EstimateGender { get; set; }
    
    public Boolean EstimateEmotions { get; set; }

    public Boolean EstimateLiveness { get; set; }

    public Boolean DetectMask { get; set; }
}

public sealed class RcFaceRecognizerSettings : FaceRecognizerSettingsBase;
