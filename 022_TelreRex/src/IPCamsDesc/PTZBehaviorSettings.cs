/*
 * Per-model PTZ tuning read from the description file: continuous-move flag, speed coefficient
 * lists and optional increment intervals.
 */
namespace TelreRex.IPCamsDesc
{
    public class PTZBehaviorSettings
    {
        public bool ContinuesPTZ;

        public int[] ZoomSpeeds; // Коэффициенты скоростей

        public int[] PanTiltSpeeds; // Коэффициенты скоростей

        public int[] FocusSpeeds; // Коэффициенты скоростей

        public int? ZoomIncrementInterval;

        public int? PanTiltIncrementInterval;

        public int? FocusIncrementInterval;
    }
}
