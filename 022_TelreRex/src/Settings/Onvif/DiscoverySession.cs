/*
 * Sends a WS-Discovery Probe for ONVIF video transmitters through the server and reports each
 * newly seen camera. The constructor subscribes to OnvifReply. SendDiscoveryMessage broadcasts a
 * Probe tagged with the session's message id and a new packet id. The reply handler drops any
 * reply that doesn't carry both ids, then passes the camera name and base URI to the callback.
 * Dispose removes the subscription.
 */
using Onvif;
using Onvif.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using TelreRex.Messaging;

namespace TelreRex.Settings.Onvif;

public class DiscoverySession : IDisposable
{
    private readonly TelreRexServer _server;
    private readonly Action<string, Uri> _onNextResponse;
    private readonly Guid _messageId;
    /// <summary>
    /// Packet id of the latest probe; each send replaces it, so replies to an earlier probe are
    /// ignored after that.
    /// </summary>
    private short _packetId;
    /// <summary>
    /// Used as a set of base URIs already reported, kept across replies so a camera that answers
    /// more than once reaches the callback only once.
    /// </summary>
    private readonly ConcurrentDictionary<Uri, bool> _uris = new();

    public DiscoverySession([NotNull] TelreRexServer server, [NotNull] Action<string, Uri> onNextResponse)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));

        if (!TelreRexServerFeatures.Tunnel(server.Version))
            throw new NotSupportedException();

        _onNextResponse = onNextResponse ?? throw new ArgumentNullException(nameof(onNextResponse));

        // The handler stays attached until Dispose and runs for every reply the server raises.
        _server.OnvifReply += ServerOnOnvifReply;
        _messageId = Guid.NewGuid();
    }

    public void Dispose() =>
        _server.OnvifReply -= ServerOnOnvifReply;

    public void SendDiscoveryMessage()
    {
        var bytes = Encoding.UTF8.GetBytes(FindCamerasEnvelope(_messageId));
        var uri = new Uri("http://255.255.255.255:3702");
        _packetId = OnvifInteraction.GetNextID();

        var message = new OnvifCommand(uri, _packetId, -1, bytes, 0, 2, 12);
        _server.SendRequest(message);
    }

    private void ServerOnOnvifReply(object sender, OnvifMessage msg)
    {
        // Cheap first filter, applied before any parsing.
        if (msg.Packet.seqno != _packetId)
            return;

        string relatesTo;
        ProbeResponse probeResponse;
        
        try
        {
            var originalBody = Encoding.UTF8.GetString(msg.Packet.data, 0, msg.Packet.datasize);
            probeResponse = SoapSerializator.DeserializeOnvifDataResponse<ProbeResponse>(originalBody);

            relatesTo = SoapSerializator.ExtractRelatesTo(originalBody);
        }
        catch (Exception)
        {
            return;
        }

        // The RelatesTo value must parse as a Guid equal to this session's message id.
        if (!Guid.TryParse(relatesTo, out var messageId) || messageId != _messageId)
            return;

        var matches = probeResponse.ProbeMatch.Where(p => p.Types.Contains("NetworkVideoTransmitter"));

        foreach (var probeMatch in matches)
        {
            if (!probeMatch.XAddrs.Contains("onvif/device_service"))
                continue;

            try
            {
                // Only the first address is used, and a malformed one throws into the catch below,
                // which skips the match.
                var uri = GetURIsFromXAddrs(probeMatch.XAddrs).First();

                if (_uris.TryAdd(uri, true))
                {
                    var name = probeMatch.Scopes.Text
                        .SelectMany(s => s.Split(' '))
                        .FirstOrDefault(scope => scope.StartsWith("onvif://www.onvif.org/name/"))
                        ?.Substring("onvif://www.onvif.org/name/".Length) ?? string.Empty;

                    _onNextResponse(name, uri);
                    // Stops after the first newly added camera, so one reply triggers the callback
                    // at most once even if it lists several matches.
                    return;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }

    private static IEnumerable<Uri> GetURIsFromXAddrs(string xAddrs)
    {
        return xAddrs.Trim().Split(' ').Select(uriStr => new Uri(uriStr.Replace("/onvif/device_service", "")));
    }

    /// <summary>
    /// Replies echo the urn:uuid message id in RelatesTo, which the handler compares.
    /// </summary>
    private static string FindCamerasEnvelope(Guid messageId)
    {
        return @"<SOAP-ENV:Envelope xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope"" xmlns:a=""http://schemas.xmlsoap.org/ws/2004/08/addressing"">
  <SOAP-ENV:Header>
    <a:Action SOAP-ENV:mustUnderstand=""1"">http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</a:Action>
    <a:MessageID>urn:uuid:" + messageId + @"</a:MessageID>
    <a:ReplyTo>
      <a:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</a:Address>
    </a:ReplyTo>
    <a:To SOAP-ENV:mustUnderstand=""1"">urn:schemas-xmlsoap-org:ws:2005:04:discovery</a:To>
  </SOAP-ENV:Header>
  <SOAP-ENV:Body>
    <Probe xmlns=""http://schemas.xmlsoap.org/ws/2005/04/discovery"">
      <d:Types xmlns:d=""http://schemas.xmlsoap.org/ws/2005/04/discovery"" xmlns:dp0=""http://www.onvif.org/ver10/network/wsdl"">
        dp0:NetworkVideoTransmitter
      </d:Types>
    </Probe>
  </SOAP-ENV:Body>
</SOAP-ENV:Envelope>";
    }
}
