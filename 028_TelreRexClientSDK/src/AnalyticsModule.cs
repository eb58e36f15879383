namespace TelreRex.Client.SDK;

/// <summary>
/// A detector module of the analytics; the kind of module is its type.
/// </summary>
public abstract class AnalyticsModule;
