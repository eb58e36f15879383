/*
 * Switches the server's ONVIF camera login and password to a given credential for the lifetime of
 * the service, then puts the earlier values back on Dispose. The constructor rejects servers whose
 * version lacks discovered ONVIF camera support. It records each old value only when that value is
 * replaced and sends the new value through SetSetting. ChangeIpAsync sends one request to the
 * server and returns a completed task without waiting for a reply.
 */
using JetBrains.Annotations;
using TelreRex.Messaging;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Services;

using TelreRex.Utils;

internal class ChangeCameraIpService : IChangeCameraIpService, IDisposable
{
    private readonly TelreRexServer _server;
    private readonly string _oldOnvifCamLogin;
    private readonly string _oldOnvifCamPassword;

    public ChangeCameraIpService(
        [NotNull] TelreRexServer server,
        IOnvifCamerasDiscoveryService onvifCamerasDiscoveryService,
        NetworkCredential credential)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));

        if (!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
        {
            throw new NotSupportedException();
        }

        // With a null credential nothing is changed, and Dispose later has nothing to restore.
        if (credential != null)
        {
            if (_server.Settings.OnvifCamLogin != credential.UserName)
            {
                _oldOnvifCamLogin = server.Settings.OnvifCamLogin ?? string.Empty;
                SetSetting(server.Settings.OnvifCamLogin, credential.UserName, @"server.onvifcamlogin");
            }

            if (_server.Settings.OnvifCamPassword != credential.Password)
            {
                _oldOnvifCamPassword = server.Settings.OnvifCamPassword ?? string.Empty;
                SetSetting(server.Settings.OnvifCamPassword, credential.Password, @"server.onvifcampassword");
            }
        }
    }

    public void Dispose()
    {
        // A null field means the login was never replaced. An original null value was captured as
        // empty, so restoring it unsets the key.
        if (_oldOnvifCamLogin != null)
        {
            SetSetting(_server.Settings.OnvifCamLogin, _oldOnvifCamLogin, @"server.onvifcamlogin");
        }

        if (_oldOnvifCamPassword != null)
        {
            SetSetting(_server.Settings.OnvifCamPassword, _oldOnvifCamPassword, @"server.onvifcampassword");
        }
    }

    public Task ChangeIpAsync(
        IPAddress currentIp,
        ushort currentPort,
        IPAddress newIP,
        int prefixLength,
        CancellationToken cancellationToken)
    {
        // Both addresses are sent in their ToString text form.
        _server.SendRequest(new ChangeOnvifCamerasIpCommand(currentIp.ToString(), currentPort, newIP.ToString(), prefixLength));
        return TaskExt.CompletedTask;
    }

    private void SetSetting(string currentValue, string newValue, string key)
    {
        // Equal values send nothing. A null or empty new value sends UnsetCommand for the key, and
        // any other value is sent through SetCommand wrapped in double quotes.
        if (currentValue != newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                _server.SendRequest(new UnsetCommand(key));
            }
            else
            {
                _server.SendRequest(new SetCommand(key, $"\"{newValue}\""));
            }
        }
    }
}
