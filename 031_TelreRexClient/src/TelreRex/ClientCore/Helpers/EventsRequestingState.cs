namespace TelreRex.ClientCore.Helpers
{
    public enum EventsRequestingState
    {
        /// <summary>
        /// Started
        /// </summary>
        Requesting,
        /// <summary>
        /// Request was failed
        /// </summary>
        Failed,
        /// <summary>
        /// Request was ended some time ago
        /// </summary>
        Ended,
        /// <summary>
        /// Request is too long - need show waiting indicator
        /// </summary>
        LongLoading
    }
}
