/*
 * Extends number recognition settings with a country list, car detection options and parking
 * settings; the base constructor runs first, so its range-checked defaults are already in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TelreRex.Analytics.SDK
{
    public class LicensePlateRecognitionDetectorSettings : NumberRecognitionDetectorSettings
    {
        public IReadOnlyList<string> Countries
        {
            get;
            set;
        }

        public bool DetectCars
        {
            get;
            set;
        }

        public SizeF MinCarSize
        {
            get;
            set;
        }

        public TimeSpan WaitCarTime
        {
            get;
            set;
        }

        public ParkingSettings Parking
        {
            get;
            set;
        }

        /// <summary>
        /// Countries starts as an empty List, MinCarSize as zero width and height, and Parking is
        /// left null.
        /// </summary>
        public LicensePlateRecognitionDetectorSettings()
        {
            Countries = new List<string>();
            DetectCars = false;
            MinCarSize = SizeF.Empty;
            WaitCarTime = TimeSpan.FromSeconds(10);
        }
    }
}
