/*
 * Abstract base that gives human detectors a minimum and maximum human size, each stored as
 * whatever CheckMinMaxSizeFFitting returns for the assigned value.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public abstract class HumanBaseDetectorSettings : DetectorSettings, IHumanSettings
    {
        /// <summary>
        /// Both fields hold a zero-sized SizeF until a subclass constructor assigns them.
        /// </summary>
        private SizeF _minHumanSize;
        private SizeF _maxHumanSize;
        
        public SizeF MinHumanSize
        {
            get => _minHumanSize;
            set => _minHumanSize = CheckMinMaxSizeFFitting(value);
        }

        public SizeF MaxHumanSize
        {
            get => _maxHumanSize;
            set => _maxHumanSize = CheckMinMaxSizeFFitting(value);
        }
    }
}
