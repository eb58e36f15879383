namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Decides whether a dragged item may be dropped and whether drop adorners are shown.
    /// </summary>
    public enum DropRecognitionType
    {
        /// <summary>
        /// The item can never be dropped
        /// </summary>
        None,

        /// <summary>
        /// Allow this item to be dropped if its an item
        /// </summary>
        Allowed,

        /// <summary>
        /// Always display the drop target adorners
        /// </summary>
        Always
    }
}
