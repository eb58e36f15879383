/*
 * Describes the camera's field of view, view type, installation height, move mode and perspective,
 * with the constructor supplying defaults for all but one.
 */
namespace TelreRex.Analytics.Core
{
    public class CameraSettings
    {
        public CameraFieldOfView FieldOfView
        {
            get;
            set;
        }

        public CameraView CameraView
        {
            get;
            set;
        }

        public int InstallationHeight
        {
            get;
            set;
        }

        public CameraMoveMode MoveMode
        {
            get;
            set;
        }

        public CameraPerspective Perspective
        {
            get;
            set;
        }

        /// <summary>
        /// Perspective is not assigned here, so it stays null until a caller sets it and must be
        /// checked before use.
        /// </summary>
        public CameraSettings()
        {
            FieldOfView = CameraFieldOfView.Normal;
            CameraView = CameraView.Angle;
            InstallationHeight = 3;
            MoveMode = CameraMoveMode.Static;
        }
    }
}
