namespace ConfigGUI.Services;

/// <summary>
/// Whether this is a production (release) build: the channel editor's debug tools and the
/// detectors' development-only settings show only in a debug build.
/// </summary>
public static class ProductionHelper
{
#if DEBUG
    public static bool IsProduction => false;
#else
    public static bool IsProduction => true;
#endif
}
