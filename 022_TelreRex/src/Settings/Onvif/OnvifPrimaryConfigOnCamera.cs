using System.Collections.Generic;
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Settings.Onvif
{
    /// <summary>
    /// Values the camera reported about itself. The setters are internal, so only this assembly
    /// fills them in.
    /// </summary>
    public class OnvifPrimaryConfigOnCamera
    {
        public bool Events_PullPointSupport { get; internal set; }

        public string Events_XAddr { get; internal set; }

        /// <summary>
        /// Текущий выбранный Профиль токена на устройстве
        /// </summary>
        public string OnvifProfileToken { get; internal set; }

        /// <summary>
        /// Token of the video source that belongs to the selected profile.
        /// </summary>
        public string OnvifVideoSourceToken { get; internal set; }

        /// <summary>
        /// Ссылка для поластройки параметров изображения
        /// </summary>
        public string OnvifImagingxAddr { get; internal set; }

        /// <summary>
        /// Список хайрефов на потоки
        /// </summary>
        public IReadOnlyList<StreamUriDescriptor> PossibleUrls { get; internal set; }


        /// <summary>
        /// Номер порта устройства для RTSP трансляции
        /// </summary>
        public int PortRTSP { get; internal set; }

        /// <summary>
        /// Номер порта устройства для HTTP трансляции
        /// </summary>
        public int PortHTTP { get; internal set; }
    }
}
