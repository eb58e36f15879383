namespace TelreRex.Client.ViewModels
{
    public enum EventPreviewMode
    {
        /// <summary>
        /// Chooses what an event preview shows: the event itself, live video or the archive.
        /// </summary>
        EventView,
        LiveView,
        ArchiveView,
        // 038's names for these modes: the event itself, and its recorded video.
        Default = EventView,
        VideoView = ArchiveView,
        OnlyVideo = ArchiveView
    }
}
