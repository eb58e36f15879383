/*
 * Turns camera state changes into localized log entries, each formatted with the camera's name and
 * its server's name and filed under the camera's own marker. Only CameraDisabled is logged as an
 * error; enabling, signal restoration and access changes are logged as notifications.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Localization
{
    public class CamStateReporter
    {
        public CamStateReporter(IAppEventsLog appEventsLog)
        {
            AppEventsLog = appEventsLog;
        }

        /// <summary>
        /// The constructor does not null-check this, so a null log fails only when the first event
        /// is reported.
        /// </summary>
        private IAppEventsLog AppEventsLog { get; }

        public void CameraEnabled(IServerChannel cam)
        {
            AppEventsLog.Notify(cam.Marker, string.Format(Global.Language.CameraEnabled, cam.Name, cam.Server.Name));
        }
        
        public void CameraDisabled(IServerChannel cam)
        {
            AppEventsLog.Error(cam.Marker, string.Format(Global.Language.CameraDisabled, cam.Name, cam.Server.Name));
        }
        
        public void CameraSignalRestored(IServerChannel cam)
        {
            AppEventsLog.Notify(cam.Marker, string.Format(Global.Language.CameraSignalRestored, cam.Name, cam.Server.Name));
        }
        
        public void CameraAccessEnable(IServerChannel cam)
        {
            AppEventsLog.Notify(cam.Marker, string.Format(Global.Language.CameraAccessEnable, cam.Name, cam.Server.Name));
        }
        
        public void CameraAccessDisable(IServerChannel cam)
        {
            AppEventsLog.Notify(cam.Marker, string.Format(Global.Language.CameraAccessDisable, cam.Name, cam.Server.Name));
        }
    }
}
