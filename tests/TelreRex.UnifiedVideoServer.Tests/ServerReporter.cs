using TelreRex.Client.SDK;

namespace TelreRex.ServerPlugins.Tests;

/// <summary>
/// The client's reporter of a plug-in's server as the plug-in tests need it: an unknown error fails
/// the test; the rest is not looked at. Linked into the tests of each server plug-in.
/// </summary>
internal sealed class ServerReporter : IServerReporter
{
    public IErrorDescriptor? LastError => null;
    public void OnSecondaryNetworkAdapterError(IServer sender, Exception ex) { }
    public void OnSettingsChanged(IServer server) { }
    public void OnConnectionLost(IServer server, Exception exception) { }
    public void RestrictedByEnterprise(Marker marker) { }
    public void InvalidMarker(Marker marker) { }
    public void UnknownServerType(Marker marker) { }
    public void EnterpriseError(IServer sender, Exception exception) { }
    public void UnknownError(Marker marker, Exception exception) => throw exception;
}
