namespace System.Runtime.CompilerServices;

/// <summary>
/// The field that RefSafetyRulesAttribute's constructor sets.
/// </summary>
internal sealed partial class RefSafetyRulesAttribute
{
    public readonly int Version;
}
