namespace TelreRex.Client.SDK;

/// <summary>
/// Chooses where analytics events come from; Both takes both sources.
/// </summary>
public enum SourceTypeAnalytics {
    Analytics,
    Camera,
    Both
}
