/*
 * Automation trigger that carries only a list of group names.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    public class ExcludeCarGroupTrigger : IAutomationTrigger
    {
        public IReadOnlyList<string> Groups { get; set; }
    }
}
