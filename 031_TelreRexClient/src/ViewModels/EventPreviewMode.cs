namespace TelreRex.Client.ViewModels
{
    public enum EventPreviewMode
    {
        /// <summary>
        /// Chooses what an event preview shows: the event itself, live video or the archive.
        /// </summary>
        EventView,
        LiveView,
        ArchiveView
    }
}
