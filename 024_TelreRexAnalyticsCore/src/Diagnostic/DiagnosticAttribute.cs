namespace TelreRex.Analytics.Core.Diagnostic;

/// <summary>
/// Marks a property or field that the diagnostic report shows, under its display name.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class DiagnosticAttribute : Attribute
{
    public string DisplayName { get; set; }
}
