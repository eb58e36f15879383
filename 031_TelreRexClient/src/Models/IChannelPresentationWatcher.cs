using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Keeps channel presentations in step with the connected channels and their analysers
/// (ChannelPresentationWatcher); Dispose stops watching.
/// </summary>
public interface IChannelPresentationWatcher : IDisposable
{
    /// <summary>
    /// Starts watching the presentations; an observable collection is followed as it changes.
    /// </summary>
    void Watch(IReadOnlyCollection<IChannelPresentation> channels);
}
