namespace TelreRex.Client.SDK;

/// <summary>
/// Marker type for condition managers on a server.
/// </summary>
public partial interface IServerConditions
{
}
