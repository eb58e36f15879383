using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class RcPPEDetectorSettings : HumanBaseDetectorSettings
    {
        /// <summary>
        /// Повтор событий
        /// </summary>
        public int EventRepeatSec { get; set; }

        /// <summary>
        /// Учитывать повтор событий
        /// </summary>
        public bool IsEventRepeat { get; set; }

        /// <summary>
        /// Необходимость детектирования каски
        /// </summary>
        public bool RequireHelmet { get; set; }

        /// <summary>
        /// Необходимость детектирования жилета
        /// </summary>
        public bool RequireVest { get; set; }

        /// <summary>
        /// Зона интереса для обнаружения людей
        /// </summary>
        public ProcessMask Roi { get; set; }

        /// <summary>
        /// Defaults: helmet check on, vest check off, and events repeat every 5 seconds.
        /// </summary>
        public RcPPEDetectorSettings()
        {
            MinHumanSize = new SizeF(0.05f, 0.05f);
            MaxHumanSize = new SizeF(0.5f, 0.5f);
            // RequireVest is left at false here, so only a missing helmet is checked unless the
            // vest is also enabled.
            RequireHelmet = true;
            EventRepeatSec = 5;
            IsEventRepeat = true;
        }
    }
}
