/*
 * Fires on a recognized plate whose number equals the configured pattern, where * and ? act as
 * wildcards; a blank pattern matches every plate.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TelreRex.Analytics.Core
{
    public class CarTrigger : AnalyticsEventTrigger<LicensePlateRecognizedEvent>
    {
        public string Number { get; set; }

        protected override bool Matches(LicensePlateRecognizedEvent ev, IReadOnlyList<AnalyticsObject> objects)
        {
            if (string.IsNullOrWhiteSpace(Number))
                return true;

            // Wildcard matching ignores case, as the exact comparison below does.
            if (Number.Contains("*") || Number.Contains("?"))
                return Regex.IsMatch(ev.Number, WildCardToRegular(Number), RegexOptions.IgnoreCase);

            return string.Equals(Number, ev.Number, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Escaping first keeps other regex characters literal, then the escaped wildcards are
        /// restored: "AB*1?" becomes "^AB.*1.$", which matches "ABX12" but not "AB1".
        /// </summary>
        private static string WildCardToRegular(string value)
        {
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }
    }
}
