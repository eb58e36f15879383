using System.Net;

namespace TelreRex.Messaging;

/// <summary>
/// Sends the ConflictMake request with a pattern address, a new address and a prefix length. The
/// arguments are not checked here.
/// </summary>
internal sealed class CreateIpCamerasConflictsCommand : StringCommand
{
    private readonly IPAddress _pattern;
    private readonly IPAddress _newIp;
    private readonly int _prefixLength;
    internal override StringCommands Command { get; } = StringCommands.ONVIFSETUP;

    public CreateIpCamerasConflictsCommand(IPAddress pattern, IPAddress newIp, int prefixLength)
    {
        _pattern = pattern;
        _newIp = newIp;
        _prefixLength = prefixLength;
    }

    protected override string GetText(int protocolVersion)
    {
        return $"ConflictMake {_pattern} {_newIp} {_prefixLength}";
    }
}
