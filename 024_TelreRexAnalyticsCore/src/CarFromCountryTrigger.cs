/*
 * Fires on a recognized plate whose Country equals the configured one, compared case-sensitively.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public class CarFromCountryTrigger : AnalyticsEventTrigger<LicensePlateRecognizedEvent>
    {
        public string Country { get; set; }

        protected override bool Matches(LicensePlateRecognizedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            // Unlike CarTrigger and CarGroupTrigger, a blank Country rejects every plate instead
            // of accepting all.
            if (string.IsNullOrWhiteSpace(Country))
                return false;

            return Country == ev.Country;
        }
    }
}
