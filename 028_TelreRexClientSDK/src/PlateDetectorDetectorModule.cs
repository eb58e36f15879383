/*
 * Analytics module subclass whose body is empty, so it adds nothing.
 */
namespace TelreRex.Client.SDK
{
    public class PlateDetectorDetectorModule : AnalyticsModule
    {
    }
}
