/*
 * Scene and analysis rules for the smoking detector. Each lambda reads AnalyticsSettings when
 * Check runs, so edits made after construction are validated. Under the frame-rate rule, UseFps
 * with frame number 2 fails and with 3 passes, while other modes pass whatever the number.
 */
using ConfigGUI.Model.Data;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class SmokingGeneralSettingsValidator : GeneralSettingsValidator
    {
        /// <summary>
        /// The base constructor has already rejected a null sceneSettings and set the group caption
        /// before these rules are built.
        /// </summary>
        public SmokingGeneralSettingsValidator(AnalyticsSettings sceneSettings) : base(sceneSettings)
        {
            // Same as hard hat except the view only excludes Overhead and a fixed rate needs at
            // least 3 fps.
            Checkers =
            [
                new CameraViewNotEqualChecker(() => AnalyticsSettings.Scene.Camera.CameraViewAngle,
                    CameraView.Overhead),
                new CameraFieldOfViewEqualChecker(() => AnalyticsSettings.Scene.Camera.ViewAngleRelativeToScene,
                    CameraFieldOfView.Normal),
                new CameraSpeedLessOrEqualChecker(() => AnalyticsSettings.Scene.SceneSpeed,
                    SceneSpeed.Normal),
                new CameraSceneMotionLessOrEqualChecker(() => AnalyticsSettings.Scene.SceneMotion,
                    SceneMotion.SeveralObjects),
                new FrameRateChecker(() =>
                (AnalyticsSettings.Analyse.AnalysisFrameRate, AnalyticsSettings.Analyse.FrameNumber),
                (AnalysisFrameRate.UseFps, 3))
            ];

        }

    }
}
