/*
 * Fetches identity details from one ONVIF camera by sending SOAP requests straight to its device
 * service over HTTP. GetDeviceAsync sends three requests in order: GetScopes, GetDeviceInformation
 * and GetServices. Each request carries a freshly built WS-Security UsernameToken. Each reply is
 * parsed with XDocument by local element name, and the results are merged into one
 * OnvifDiscoveredDevice. Non-success HTTP statuses and unparseable XML are logged to the console
 * and turned into empty values, but exceptions thrown by HttpClient itself are not caught here.
 * The instance owns one HttpClient for all requests and releases it in Dispose.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ConfigGUI.Services {
    /// <summary>
    /// Holds a single HttpClient, so one instance can serve repeated lookups and must be disposed
    /// when no longer needed.
    /// </summary>
    internal sealed class OnvifDeviceInfoClient : IDisposable {
        private const string DeviceServicePath = "/onvif/device_service";
        /// <summary>
        /// These WS-Security namespace and type URIs are inserted verbatim into every envelope's
        /// UsernameToken header.
        /// </summary>
        private const string WsSecurityNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WsUtilityNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string PasswordDigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        private const string NonceEncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
        /// <summary>
        /// GetServices replies list several services, and this value picks out the device service
        /// entry, compared case-insensitively.
        /// </summary>
        private const string DeviceServiceNamespace = "http://www.onvif.org/ver10/device/wsdl";

        private readonly HttpClient _httpClient;

        public OnvifDeviceInfoClient() {
            // Requests bypass any proxy and go straight to the camera. The 10 second timeout
            // applies to each request, so one GetDeviceAsync call can take roughly 30 seconds
            // across its three requests.
            _httpClient = new HttpClient(new HttpClientHandler { UseProxy = false }) {
                Timeout = TimeSpan.FromSeconds(10)
            };
        }

        /// <summary>
        /// A null, empty or whitespace-only host returns null before any network traffic.
        /// </summary>
        public async Task<OnvifDiscoveredDevice?> GetDeviceAsync(string host, int port, string? username, string? password, CancellationToken cancellationToken) {
            if (string.IsNullOrWhiteSpace(host)) {
                return null;
            }

            var endpoint = BuildEndpoint(host, port);
            Log($"Requesting direct ONVIF device info from {endpoint}.");

            // SendRequestAsync returns null on a failed status, and each parser treats null as an
            // empty result, so one failed request does not stop the others.
            var scopesResponse = await SendRequestAsync(endpoint, username, password, "<tds:GetScopes/>", cancellationToken);
            var scopes = ParseScopes(scopesResponse);
            Log($"Parsed ONVIF scopes for {endpoint}. Name='{scopes.Name}', Hardware='{scopes.Hardware}', Location='{scopes.Location}'.");

            var deviceInfoResponse = await SendRequestAsync(endpoint, username, password, "<tds:GetDeviceInformation/>", cancellationToken);
            var deviceInformation = ParseDeviceInformation(deviceInfoResponse);
            Log($"Parsed ONVIF device information for {endpoint}. Manufacturer='{deviceInformation.Manufacturer}', Model='{deviceInformation.Model}', Firmware='{deviceInformation.FirmwareVersion}', Serial='{deviceInformation.SerialNumber}', HardwareId='{deviceInformation.HardwareId}'.");

            var servicesResponse = await SendRequestAsync(
                endpoint,
                username,
                password,
                "<tds:GetServices><tds:IncludeCapability>false</tds:IncludeCapability></tds:GetServices>",
                cancellationToken);
            // Falls back to the constructed endpoint when the reply is missing, unparseable or
            // names a different host.
            var serviceAddress = ParseServiceAddress(servicesResponse, endpoint, host);

            // Scopes win first. For example, with no scope name, Manufacturer "Maker" and Model
            // "X1", Combine gives "Maker X1". If both are empty, Combine gives "", so Model and
            // then SerialNumber are tried.
            var name = FirstNonEmpty(scopes.Name, Combine(deviceInformation.Manufacturer, deviceInformation.Model), deviceInformation.Model, deviceInformation.SerialNumber);
            var hardware = FirstNonEmpty(scopes.Hardware, Combine(deviceInformation.Manufacturer, deviceInformation.Model), deviceInformation.HardwareId, deviceInformation.FirmwareVersion);
            // A device is still returned with empty name and hardware whenever the GetServices
            // request succeeded, because only a null services reply can complete this check.
            if (string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(hardware) && string.IsNullOrWhiteSpace(scopes.Location) && servicesResponse is null) {
                Log($"Direct ONVIF response from {endpoint} did not contain usable device information.");
                return null;
            }

            // Scope types are joined with spaces, for example ["video_encoder", "ptz"] becomes
            // "video_encoder ptz".
            return new OnvifDiscoveredDevice(host.Trim(), name, hardware, scopes.Location, serviceAddress, string.Join(" ", scopes.Types));
        }

        public void Dispose() {
            _httpClient.Dispose();
        }

        private async Task<string?> SendRequestAsync(
            string endpoint,
            string? username,
            string? password,
            string body,
            CancellationToken cancellationToken) {
            // A new header is built per request so each message has its own nonce and Created
            // timestamp.
            var securityHeader = CreateSecurityHeader(username, password);
            // The $$ raw string keeps single braces literal and uses double braces for holes.
            // Header values are XML-escaped, but body is inserted as-is and must be well-formed
            // XML using the tds prefix declared here.
            var envelope = $$"""
                <?xml version="1.0" encoding="utf-8"?>
                <s:Envelope xmlns:s="http://www.w3.org/2003/05/soap-envelope"
                            xmlns:tds="http://www.onvif.org/ver10/device/wsdl"
                            xmlns:wsse="{{WsSecurityNamespace}}"
                            xmlns:wsu="{{WsUtilityNamespace}}">
                  <s:Header>
                    <wsse:Security s:mustUnderstand="1">
                      <wsse:UsernameToken>
                        <wsse:Username>{{Escape(securityHeader.Username)}}</wsse:Username>
                        <wsse:Password Type="{{PasswordDigestType}}">{{Escape(securityHeader.PasswordDigest)}}</wsse:Password>
                        <wsse:Nonce EncodingType="{{NonceEncodingType}}">{{Escape(securityHeader.Nonce)}}</wsse:Nonce>
                        <wsu:Created>{{Escape(securityHeader.Created)}}</wsu:Created>
                      </wsse:UsernameToken>
                    </wsse:Security>
                  </s:Header>
                  <s:Body>
                    {{body}}
                  </s:Body>
                </s:Envelope>
                """;

            using var request = new HttpRequestMessage(HttpMethod.Post, endpoint) {
                Content = new StringContent(envelope, Encoding.UTF8, "application/soap+xml")
            };

            // Timeouts, connection failures and cancellation surface as exceptions from this call
            // and reach the caller of GetDeviceAsync.
            using var response = await _httpClient.SendAsync(request, cancellationToken);
            // The body is read even for failed statuses so the camera's fault text can be logged,
            // truncated.
            var content = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode) {
                Log($"Direct ONVIF request to {endpoint} failed. StatusCode={(int)response.StatusCode}, Reason='{response.ReasonPhrase}', Response='{TrimForLog(content)}'.");
                return null;
            }

            Log($"Direct ONVIF request to {endpoint} succeeded. ResponseLength={content.Length}.");
            return content;
        }

        private static OnvifSecurityHeader CreateSecurityHeader(string? username, string? password) {
            // The nonce is the UTF-8 text of a new GUID. The same bytes are base64-encoded into
            // the Nonce element, so the server decodes exactly what was hashed.
            var nonceBytes = Encoding.UTF8.GetBytes(Guid.NewGuid().ToString());
            // UTC with milliseconds and a trailing Z, using the invariant culture so local
            // settings cannot change the digits that go into the digest.
            var created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            var createdBytes = Encoding.UTF8.GetBytes(created);
            var passwordBytes = Encoding.UTF8.GetBytes(password ?? string.Empty);

            // Digest = Base64(SHA1(nonce + created + password)). The byte order must match the
            // UsernameToken profile, or the server's recomputed digest will differ. A null
            // password hashes as empty, and a null username is sent as empty.
            var combinedBytes = new byte[nonceBytes.Length + createdBytes.Length + passwordBytes.Length];
            Buffer.BlockCopy(nonceBytes, 0, combinedBytes, 0, nonceBytes.Length);
            Buffer.BlockCopy(createdBytes, 0, combinedBytes, nonceBytes.Length, createdBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, combinedBytes, nonceBytes.Length + createdBytes.Length, passwordBytes.Length);

            using var sha1 = SHA1.Create();
            var passwordDigest = Convert.ToBase64String(sha1.ComputeHash(combinedBytes));
            return new OnvifSecurityHeader(username ?? string.Empty, passwordDigest, Convert.ToBase64String(nonceBytes), created);
        }

        private static OnvifScopeInfo ParseScopes(string? response) {
            if (string.IsNullOrWhiteSpace(response)) {
                return OnvifScopeInfo.Empty;
            }

            try {
                var xml = XDocument.Parse(response);
                // Matching on local name only accepts ScopeItem under any namespace prefix.
                var scopeItems = xml.Descendants()
                    .Where(element => string.Equals(element.Name.LocalName, "ScopeItem", StringComparison.Ordinal))
                    .Select(element => element.Value)
                    .Where(value => !string.IsNullOrWhiteSpace(value))
                    .ToArray();
                var types = scopeItems
                    .Where(value => value.Contains("/type/", StringComparison.OrdinalIgnoreCase))
                    .Select(value => value.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).LastOrDefault() ?? string.Empty)
                    .Where(value => !string.IsNullOrWhiteSpace(value))
                    .ToArray();

                // Each field takes the first scope item whose path starts with that key.
                return new OnvifScopeInfo(
                    GetScopeValue(scopeItems, "name"),
                    GetScopeValue(scopeItems, "hardware"),
                    GetScopeValue(scopeItems, "location"),
                    types);
            }
            catch (Exception ex) {
                // Any parse failure yields empty scope data rather than failing the whole lookup.
                Log($"Failed to parse ONVIF scopes response. {ex}");
                return OnvifScopeInfo.Empty;
            }
        }

        private static OnvifDeviceInformation ParseDeviceInformation(string? response) {
            if (string.IsNullOrWhiteSpace(response)) {
                return OnvifDeviceInformation.Empty;
            }

            try {
                var xml = XDocument.Parse(response);
                return new OnvifDeviceInformation(
                    GetValue(xml, "Manufacturer"),
                    GetValue(xml, "Model"),
                    GetValue(xml, "FirmwareVersion"),
                    GetValue(xml, "SerialNumber"),
                    GetValue(xml, "HardwareId"));
            }
            catch (Exception ex) {
                Log($"Failed to parse ONVIF device information response. {ex}");
                return OnvifDeviceInformation.Empty;
            }
        }

        /// <summary>
        /// Returns the XAddr only from the first Service whose Namespace is the device namespace,
        /// and only when its host equals the configured host. For example, XAddr host "cam-b" with
        /// configured "cam-a" keeps the endpoint built from the user's input.
        /// </summary>
        private static string ParseServiceAddress(string? response, string endpoint, string configuredHost) {
            if (string.IsNullOrWhiteSpace(response)) {
                return endpoint;
            }

            try {
                var xml = XDocument.Parse(response);
                var services = xml.Descendants().Where(element => string.Equals(element.Name.LocalName, "Service", StringComparison.Ordinal));
                foreach (var service in services) {
                    var namespaceValue = service.Descendants()
                        .FirstOrDefault(element => string.Equals(element.Name.LocalName, "Namespace", StringComparison.Ordinal))
                        ?.Value;
                    if (!string.Equals(namespaceValue, DeviceServiceNamespace, StringComparison.OrdinalIgnoreCase)) {
                        continue;
                    }

                    var xAddr = service.Descendants()
                        .FirstOrDefault(element => string.Equals(element.Name.LocalName, "XAddr", StringComparison.Ordinal))
                        ?.Value;
                    // The first matching service decides the result. A blank or non-absolute XAddr
                    // returns the endpoint without checking later services.
                    if (string.IsNullOrWhiteSpace(xAddr) || !Uri.TryCreate(xAddr, UriKind.Absolute, out var serviceUri)) {
                        return endpoint;
                    }

                    // Only the host is compared, case-insensitively, so a different port or path
                    // in XAddr is still accepted.
                    return string.Equals(serviceUri.Host, configuredHost, StringComparison.OrdinalIgnoreCase)
                        ? xAddr
                        : endpoint;
                }
            }
            catch (Exception ex) {
                Log($"Failed to parse ONVIF services response. {ex}");
            }

            return endpoint;
        }

        /// <summary>
        /// Takes the first element with that local name anywhere in the document, trimmed. It
        /// returns empty when the element is absent.
        /// </summary>
        private static string GetValue(XDocument xml, string localName) {
            return xml.Descendants()
                .FirstOrDefault(element => string.Equals(element.Name.LocalName, localName, StringComparison.Ordinal))
                ?.Value?.Trim() ?? string.Empty;
        }

        private static string GetScopeValue(string[] scopeItems, string key) {
            foreach (var scopeItem in scopeItems) {
                if (!Uri.TryCreate(scopeItem, UriKind.Absolute, out var scopeUri)) {
                    continue;
                }

                var segments = scopeUri.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (segments.Length < 2 || !string.Equals(segments[0], key, StringComparison.OrdinalIgnoreCase)) {
                    continue;
                }

                return Uri.UnescapeDataString(segments[1]);
            }

            return string.Empty;
        }

        private static string BuildEndpoint(string host, int port) {
            // The host is trimmed and placed unbracketed after the fixed http scheme, with the
            // port and the fixed device service path appended.
            return $"http://{host.Trim()}:{port}{DeviceServicePath}";
        }

        private static string FirstNonEmpty(params string[] values) {
            // Whitespace-only strings count as empty, and the result is "" when every value is
            // empty.
            return values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? string.Empty;
        }

        private static string Combine(string first, string second) {
            // Blank parts are dropped, so ("", "X1") gives "X1" and ("", "") gives "".
            return string.Join(" ", new[] { first, second }.Where(value => !string.IsNullOrWhiteSpace(value)));
        }

        private static string Escape(string value) {
            // SecurityElement.Escape replaces &, <, >, quotes and apostrophes so header values
            // cannot break the envelope.
            return System.Security.SecurityElement.Escape(value) ?? string.Empty;
        }

        private static string TrimForLog(string? value) {
            if (string.IsNullOrWhiteSpace(value)) {
                return "<empty>";
            }

            // Keeps the first 256 characters and appends "..." so large SOAP faults stay readable
            // in the log.
            return value.Length <= 256 ? value : $"{value[..256]}...";
        }

        private static void Log(string message) {
            // The timestamp is local time in round-trip "O" format, unlike the UTC Created value
            // sent to the device.
            var line = $"[OnvifDeviceInfoClient] {DateTime.Now:O} {message}";
            Console.WriteLine(line);
        }

        /// <summary>
        /// Values here are already in wire form: the digest and nonce are base64, and Created is
        /// the exact string that was hashed.
        /// </summary>
        private sealed record OnvifSecurityHeader(
            string Username,
            string PasswordDigest,
            string Nonce,
            string Created);

        private sealed record OnvifScopeInfo(
            string Name,
            string Hardware,
            string Location,
            string[] Types)
        {
            /// <summary>
            /// One shared empty instance. Its empty Types array makes the later string.Join produce
            /// "".
            /// </summary>
            public static OnvifScopeInfo Empty { get; } = new(string.Empty, string.Empty, string.Empty, Array.Empty<string>());
        }

        private sealed record OnvifDeviceInformation(
            string Manufacturer,
            string Model,
            string FirmwareVersion,
            string SerialNumber,
            string HardwareId)
        {
            /// <summary>
            /// Returned when the reply is missing or fails to parse, so the name and hardware
            /// fallbacks see only empty strings.
            /// </summary>
            public static OnvifDeviceInformation Empty { get; } = new(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }
}
