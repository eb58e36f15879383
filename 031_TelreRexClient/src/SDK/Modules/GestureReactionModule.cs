namespace TelreRex.Client.SDK;

/// <summary>
/// An analytics module kind (see AnalyticsModule).
/// </summary>
public class GestureReactionModule : AnalyticsModule;
