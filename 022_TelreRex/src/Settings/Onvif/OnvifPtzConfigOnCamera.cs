using JetBrains.Annotations;

namespace TelreRex.Settings.Onvif
{
    /// <summary>
    /// PTZ abilities the camera reported for the selected profile. The setters are internal, so
    /// only this assembly fills them in.
    /// </summary>
    public class OnvifPtzConfigOnCamera
    {
        public bool IsPTZ { get; internal set; }

        /// <summary>
        /// Текущий выбранный Профиль токена на устройстве
        /// </summary>
        public string OnvifProfileToken { get; internal set; }

        /// <summary>
        /// Service address used for PTZ commands.
        /// </summary>
        public string OnvifPtzxAddr { get; internal set; }

        /// <summary>
        /// Continuous velocity space
        /// </summary>
        public string OnvifContPanTiltVelSpace { get; internal set; }

        /// <summary>
        /// Continuous velocity space for zoom; the pan/tilt space is kept separately above.
        /// </summary>
        public string OnvifContZoomVelSpace { get; internal set; }

        /// <summary>
        /// Команда GotoHome доступна
        /// </summary>
        public bool IsHomePositionSupported { get; internal set; }

        /// <summary>
        /// Позиция GotoHome нестираемая
        /// </summary>
        public bool IsHomePositionFixed { get; internal set; }

        /// <summary>
        /// Количество позиций
        /// </summary>
        public int MaximumNumberOfPresets { get; internal set; }
    }
}
