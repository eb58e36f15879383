/*
 * Updates the anchor vector at run time, either silently or by resetting it with notification.
 */
namespace TelreRex.Analytics.Core.Configuration
{
    public interface IRuntimeSettingsUpdater
    {
        void UpdateAnchorVectorWithoutNotification(AnchorVector anchorVector);
        void ResetAnchorVectorWithNotification();
    }
}
