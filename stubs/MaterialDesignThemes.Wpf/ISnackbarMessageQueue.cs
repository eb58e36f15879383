// Stand-in for MaterialDesignThemes (not served here): where view models post short messages.
namespace MaterialDesignThemes.Wpf;

public interface ISnackbarMessageQueue
{
    /// <summary>
    /// Queues a message; the Snackbar bound to the queue shows the messages one after another.
    /// </summary>
    void Enqueue(object content);
}
