/*
 * Sets up coveralls control on people. The human size bounds come from the base class and go
 * through its checked setters. The defaults check the body only, use no colours and the default
 * colour algorithm.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class CoverallsControlDetectorSettings : HumanBaseDetectorSettings
    {
        public CoverallsControlDetectorSettings()
        {
            MinHumanSize = new SizeF(0.05f, 0.05f);
            MaxHumanSize = new SizeF(0.1f, 0.1f);
            ControlBody = true;
            ControlLegs = false;
            Colors = [];
            Algorithm = ColorAlgorithm.Default;
        }

        public ColorAlgorithm Algorithm { get; set; }
        /// <summary>
        /// The constructor leaves this unset, so it starts at 0.
        /// </summary>
        public int Classifier { get; set; }
        public bool ControlBody { get; set; }
        public bool ControlLegs { get; set; }
        public IReadOnlyList<ColorCoveralls> Colors { get; set; }
    }
}
