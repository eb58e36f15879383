namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Values are fixed explicitly, so they can be stored or sent as numbers; do not renumber them.
    /// </summary>
    public enum FaceView
    {
        /// <summary>
        /// Неопределено
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Фронтально
        /// </summary>
        Frontal = 1,

        /// <summary>
        /// Левый профиль
        /// </summary>
        ProfileLeft = 2,

        /// <summary>
        /// Правый профиль
        /// </summary>
        ProfileRight = 3
    }
}
