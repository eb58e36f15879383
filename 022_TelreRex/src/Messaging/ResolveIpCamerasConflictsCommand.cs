using System.Net;

namespace TelreRex.Messaging;

/// <summary>
/// Sends the ConflictResolve request for a range of camera addresses. The arguments are not checked
/// here.
/// </summary>
internal sealed class ResolveIpCamerasConflictsCommand : StringCommand
{
    private readonly IPAddress _firstIp;
    private readonly IPAddress _lastIp;
    private readonly int _prefixLength;
    internal override StringCommands Command { get; } = StringCommands.ONVIFSETUP;

    public ResolveIpCamerasConflictsCommand(IPAddress firstIp, IPAddress lastIp, int prefixLength)
    {
        _firstIp = firstIp;
        _lastIp = lastIp;
        _prefixLength = prefixLength;
    }

    protected override string GetText(int protocolVersion)
    {
        return $"ConflictResolve {_firstIp} {_lastIp} {_prefixLength}";
    }
}
