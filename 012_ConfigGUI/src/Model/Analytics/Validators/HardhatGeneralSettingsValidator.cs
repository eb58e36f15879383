using ConfigGUI.Model.Data;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class HardhatGeneralSettingsValidator : GeneralSettingsValidator
    {
        public HardhatGeneralSettingsValidator(AnalyticsSettings sceneSettings) : base(sceneSettings)
        {
            // Angle view, normal field of view, speed and motion at most the given levels, and
            // with a fixed rate of at least 4 fps.
            Checkers =
            [
                new CameraViewEqualChecker(() => AnalyticsSettings.Scene.Camera.CameraViewAngle,
                    CameraView.Angle),
                new CameraFieldOfViewEqualChecker(() => AnalyticsSettings.Scene.Camera.ViewAngleRelativeToScene,
                    CameraFieldOfView.Normal),
                new CameraSpeedLessOrEqualChecker(() => AnalyticsSettings.Scene.SceneSpeed,
                    SceneSpeed.Normal),
                new CameraSceneMotionLessOrEqualChecker(() => AnalyticsSettings.Scene.SceneMotion,
                    SceneMotion.SeveralObjects),
                new FrameRateChecker(() =>
                (AnalyticsSettings.Analyse.AnalysisFrameRate, AnalyticsSettings.Analyse.FrameNumber),
                (AnalysisFrameRate.UseFps, 4))
            ];

        }

    }
}
