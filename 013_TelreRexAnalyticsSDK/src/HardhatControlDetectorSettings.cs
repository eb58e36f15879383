/*
 * Holds hardhat control settings: human size bounds checked when assigned, a list of colours and a
 * UseNeuro switch.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class HardhatControlDetectorSettings : DetectorSettings, INeurousedDetectorSettings
    {
        private SizeF _minHumanSize;
        private SizeF _maxHumanSize;

        public HardhatControlDetectorSettings()
        {
            // The defaults go through the properties, so they pass through
            // CheckMinMaxSizeFFitting: the minimum is 0.05 by 0.15 and the maximum is 0.1 by 0.3.
            MinHumanSize = new SizeF(0.05f, 0.15f);
            MaxHumanSize = new SizeF(0.1f, 0.3f);
            // Starts with no colours and with UseNeuro off.
            Colors = [];
            UseNeuro = false;
        }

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

        public IReadOnlyList<Color> Colors { get; set; }
        public bool UseNeuro { get; set; }
    }
}
