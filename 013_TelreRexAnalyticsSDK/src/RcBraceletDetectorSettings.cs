using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class RcBraceletDetectorSettings : HumanBaseDetectorSettings
    {
        /// <summary>
        /// Повтор событий, сек
        /// </summary>
        public int EventRepeatSec { get; set; }

        /// <summary>
        /// Учитывать повтор событий
        /// </summary>
        public bool IsEventRepeat { get; set; }

        /// <summary>
        /// Обнаружен человек в раме
        /// </summary>
        public bool RequireFrame { get; set; }

        /// <summary>
        /// Зона интереса для обнаружения людей
        /// </summary>
        public ProcessMask Roi { get; set; }

        /// <summary>
        /// Defaults: human size from 0.05 to 0.5 on each axis, frame check off, and events repeat
        /// every 5 seconds.
        /// </summary>
        public RcBraceletDetectorSettings()
        {
            // Both axes are set to the same value, so a 0.05 by 0.05 minimum pairs with a 0.5 by
            // 0.5 maximum.
            MinHumanSize = new SizeF(0.05f, 0.05f);
            MaxHumanSize = new SizeF(0.5f, 0.5f);
            RequireFrame = false;
            EventRepeatSec = 5;
            IsEventRepeat = true;
        }
    }
}
