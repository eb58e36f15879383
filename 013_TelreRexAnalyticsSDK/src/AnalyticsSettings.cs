/*
 * Groups scene, general, analysis and detector settings into one object. The constructor gives
 * every part a fresh non-null default, and the detector list starts empty.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class AnalyticsSettings
    {
        public AnalyticsSettings()
        {
            Detectors = new List<DetectorSettings>();
            Scene = new SceneSettings();
            General = new GeneralSettings();
            Analyse = new AnalyseOptions();
        }

        public SceneSettings Scene { get; set; }
        public GeneralSettings General { get; set; }
        /// <summary>
        /// The constructor fills this with an empty List, but the setter accepts any read-only
        /// list.
        /// </summary>
        public IReadOnlyList<DetectorSettings> Detectors { get; set; }
        public AnalyseOptions Analyse { get; set; }
    }
}
