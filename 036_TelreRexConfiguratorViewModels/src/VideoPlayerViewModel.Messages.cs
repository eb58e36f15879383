#nullable enable
namespace TelreRex.Configurator.ViewModels
{
    public partial class VideoPlayerViewModel
    {
        /// <summary>
        /// The renderer's reports are shown in the player's snackbar.
        /// </summary>
        private void ShowReporterMessage(string message) => MessageQueue.Enqueue(message);
    }
}
