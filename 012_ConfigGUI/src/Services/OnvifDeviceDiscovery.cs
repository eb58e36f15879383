using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ConfigGUI.Services {
    /// <summary>
    /// WS-Discovery on the local network: one probe for ONVIF video transmitters to the discovery
    /// multicast group, and the devices that answer within the timeout, one per host.
    /// </summary>
    internal sealed class OnvifDeviceDiscovery {
        private static readonly IPEndPoint MulticastEndPoint = new(IPAddress.Parse("239.255.255.250"), 3702);

        public async Task<IReadOnlyList<OnvifDiscoveredDevice>> DiscoverDevicesAsync(TimeSpan timeout, CancellationToken cancellationToken) {
            var devices = new Dictionary<string, OnvifDiscoveredDevice>(StringComparer.OrdinalIgnoreCase);
            using var client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
            var probe = Encoding.UTF8.GetBytes(ProbeEnvelope(Guid.NewGuid()));
            await client.SendAsync(probe, probe.Length, MulticastEndPoint);

            using var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            timeoutSource.CancelAfter(timeout);
            try {
                while (true) {
                    var result = await client.ReceiveAsync(timeoutSource.Token);
                    var device = ParseProbeMatch(Encoding.UTF8.GetString(result.Buffer));
                    if (device != null) {
                        devices.TryAdd(device.Host, device);
                    }
                }
            }
            catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested) {
                // The probe window is over.
            }

            return devices.Values.ToList();
        }

        /// <summary>
        /// The first service address of a probe match, its host and its scopes; null for a reply
        /// that is no probe match.
        /// </summary>
        internal static OnvifDiscoveredDevice? ParseProbeMatch(string response) {
            XDocument xml;
            try {
                xml = XDocument.Parse(response);
            }
            catch (Exception) {
                return null;
            }

            string Value(string localName) => xml.Descendants().FirstOrDefault(e => e.Name.LocalName == localName)?.Value.Trim() ?? string.Empty;

            var serviceAddress = Value("XAddrs").Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            if (serviceAddress == null || !Uri.TryCreate(serviceAddress, UriKind.Absolute, out var serviceUri)) {
                return null;
            }

            var scopes = Value("Scopes").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Scope(string key) => scopes
                .Select(scope => Uri.TryCreate(scope, UriKind.Absolute, out var uri) ? uri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries) : [])
                .Where(segments => segments.Length >= 2 && string.Equals(segments[0], key, StringComparison.OrdinalIgnoreCase))
                .Select(segments => Uri.UnescapeDataString(segments[1]))
                .FirstOrDefault() ?? string.Empty;

            return new OnvifDiscoveredDevice(serviceUri.Host, Scope("name"), Scope("hardware"), Scope("location"), serviceAddress, Value("Types"));
        }

        private static string ProbeEnvelope(Guid messageId) {
            return @"<s:Envelope xmlns:s=""http://www.w3.org/2003/05/soap-envelope"" xmlns:a=""http://schemas.xmlsoap.org/ws/2004/08/addressing"">
  <s:Header>
    <a:Action s:mustUnderstand=""1"">http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</a:Action>
    <a:MessageID>urn:uuid:" + messageId + @"</a:MessageID>
    <a:To s:mustUnderstand=""1"">urn:schemas-xmlsoap-org:ws:2005:04:discovery</a:To>
  </s:Header>
  <s:Body>
    <Probe xmlns=""http://schemas.xmlsoap.org/ws/2005/04/discovery"">
      <d:Types xmlns:d=""http://schemas.xmlsoap.org/ws/2005/04/discovery"" xmlns:dn=""http://www.onvif.org/ver10/network/wsdl"">dn:NetworkVideoTransmitter</d:Types>
    </Probe>
  </s:Body>
</s:Envelope>";
        }
    }
}
