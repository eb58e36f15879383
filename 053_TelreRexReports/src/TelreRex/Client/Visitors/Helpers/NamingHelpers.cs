/*
 * Builds a display label for an AgeRange. Equal bounds give a single age, both bounds give "start
 * - end", and only a positive start gives "start+". Only an end gives "До end". Empty or inverted
 * ranges give an empty string.
 */
using TelreRex.Client.SDK.Reports;

namespace TelreRex.Client.Visitors.Helpers
{
    public static class NamingHelpers
    {
        public static string GetFriendlyName(this AgeRange ageRange)
        {
            if (ageRange.EndAge == null && ageRange.StartAge == null)
                return string.Empty;

            if (ageRange.EndAge < ageRange.StartAge && ageRange.EndAge != null && ageRange.StartAge != null)
                return string.Empty;

            if (ageRange.EndAge == ageRange.StartAge)
                return $"{ageRange.StartAge}";

            if (ageRange.EndAge != null && ageRange.StartAge != null)
                return $"{ageRange.StartAge} - {ageRange.EndAge}";

            if (ageRange.EndAge == null && ageRange.StartAge != null && ageRange.StartAge > 0)
                return $"{ageRange.StartAge}+";

            // Reached only when StartAge is null. For example, a null start with an end of 18
            // gives "До 18".
            if (ageRange.EndAge != null && ageRange.EndAge > 0 && (ageRange.StartAge == null || ageRange.StartAge == 0))
                return $"До {ageRange.EndAge}";

            return string.Empty;
        }
    }
}
