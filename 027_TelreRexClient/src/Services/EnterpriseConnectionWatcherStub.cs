using TelreRex.Client.SDK;

namespace TelreRex.Client.Services;

/// <summary>
/// The enterprise connection of a local sign-in: there is none, so it never connects.
/// </summary>
public sealed class EnterpriseConnectionWatcherStub : IEnterpriseConnectionWatcher
{
    public event Action<IEnterpriseConnectionWatcher, bool>? IsConnectedChanged
    {
        add { }
        remove { }
    }

    public bool IsConnected => false;
}
