namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Пол человека
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Values are fixed explicitly, so they can be stored or sent as numbers; Unknown is the
        /// default.
        /// </summary>
        Unknown = 0,

        Male = 1,

        Female = 2
    }
}
