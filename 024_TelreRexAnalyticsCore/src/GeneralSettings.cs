/*
 * Holds an optional two-dimensional byte mask that stays null until a caller assigns one.
 */
namespace TelreRex.Analytics.SDK
{
    public class GeneralSettings
    {
        public byte[,] ProcessMask
        {
            get;
            set;
        }

        public GeneralSettings()
        {
            ProcessMask = null;
        }
    }
}
