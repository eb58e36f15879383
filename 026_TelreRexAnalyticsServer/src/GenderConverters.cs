/*
 * Maps client SDK genders to the analytics `Gender` enum. A nullable overload keeps a missing
 * gender null.
 */
using System.Runtime.CompilerServices;
using TelreRex.Analytics.SDK;

namespace TelreRex.AnalyticsServer
{
    public static class GenderConverters
    {
        /// <summary>
        /// `Undefined` and any unlisted value both become `Gender.Unknown`.
        /// </summary>
        public static Gender Convert(this Client.SDK.Gender g) =>
            g switch
            {
                Client.SDK.Gender.Female => Gender.Female,
                Client.SDK.Gender.Male => Gender.Male,
                Client.SDK.Gender.Undefined => Gender.Unknown,
                _ => Gender.Unknown
            };

        /// <summary>
        /// Null stays null, so "not reported" stays distinct from `Unknown`.
        /// </summary>
        public static Gender? Convert(this Client.SDK.Gender? g)
        {
            if (!g.HasValue)
            {
                return null;
            }

            return g.Value.Convert();
        }
    }
}
