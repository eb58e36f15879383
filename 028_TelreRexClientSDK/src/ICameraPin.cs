using System.ComponentModel;

namespace TelreRex.Client.SDK;

/// <summary>
/// An input or output pin of a camera (ChannelOwner); State is null while unknown.
/// </summary>
public interface ICameraPin : IMarked, INotifyPropertyChanged
{
    int Index { get; }

    string Name { get; }

    bool? State { get; }

    IServerChannel ChannelOwner { get; }

    IEventDistributor GetEventDistributor();
}

public interface ICameraInPin : ICameraPin;

/// <summary>
/// An output pin, which a user with the permission may switch.
/// </summary>
public interface ICameraOutPin : ICameraPin
{
    bool HasControlPermission { get; }

    Task SetStateAsync(bool newState, CancellationToken cancellationToken);
}
