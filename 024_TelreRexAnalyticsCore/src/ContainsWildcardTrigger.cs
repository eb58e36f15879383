/*
 * Uses the WildcardTriggerBase matching unchanged, adding no behavior of its own.
 */
namespace TelreRex.Analytics.Core
{
    public class ContainsWildcardTrigger : WildcardTriggerBase
    {
}
}
