/*
 * Gives MatchRegexTriggerBase each pattern as a Regex built with RegexOptions.Compiled and no
 * other options.
 */
using System.Text.RegularExpressions;

namespace TelreRex.Analytics.Core
{
    public class MatchRegexTrigger : MatchRegexTriggerBase
    {
        protected override Regex CreateRegex(string pattern)
        {
            return new Regex(pattern, RegexOptions.Compiled);
        }
    }
}
