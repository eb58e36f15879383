/*
 * Switches a camera's audio output to talkback by reading its audio stream config over HTTP and
 * sending back a changed copy. EnsureTalkbackEnabledAsync sends a hand-built GET with Basic
 * authorization through one OnvifInteraction, strips the status line and headers from the reply,
 * and passes the XML body to TryBuildNewConfig. That method drops the types element and, only when
 * its audioOutput options include TALKBACK, sets audioOutput and loudSpeaker to TALKBACK; a POST
 * follows only if some value actually changed. A non-200 status or unreadable status line raises
 * an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using TelreRex.Messaging;

namespace TelreRex
{
    public class TVTAudioConfigurator : IDisposable
    {
        private readonly Uri _uri;
        private readonly TelreRexChannel _channel;
        private readonly CancellationTokenSource _lifetime;
        private bool _disposed;

        public TVTAudioConfigurator(TelreRexChannel channel)
        {
            if (!channel.CanControlCamera)
            {
                throw new ControlPermissionException();
            }
            _lifetime = new CancellationTokenSource();
            _channel = channel;
            _uri = new UriBuilder { Host = _channel.IPAddress, Port = _channel.PortHttp == 0 ? 80 : _channel.PortHttp }.Uri;
        }

        public void Dispose()
        {
            // Cancelling first stops a request in flight through the linked token.
            _lifetime.Cancel();
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _lifetime.Dispose();
        }

        private const short Timeout = 12;

        public async Task EnsureTalkbackEnabledAsync(string username, string password, CancellationToken cancellationToken)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(TVTAudioConfigurator));
            }
            // "user:password" is UTF-8 encoded and then Base64: for example "a:b" becomes "YTpi".
            var authorization = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{username}:{password}"));
            var requestString = BuildGetRequest(authorization);
            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, cancellationToken))
            using (var session = new OnvifInteraction(_channel, Timeout))
            {
                var answer = await session.SendAsync(_uri, _channel.ChannelID, Encoding.UTF8.GetBytes(requestString), combined.Token);
                var content = CheckStatusAndGetContent(answer);
                // A 200 reply with an empty body counts as an error.
                if (string.IsNullOrEmpty(content))
                {
                    throw new Exception("No content");
                }

                // Nothing to change: return without sending a POST.
                if (!TryBuildNewConfig(content, out var newConfig))
                {
                    return;
                }
                requestString = BuildPostRequest(authorization, newConfig);
                answer = await session.SendAsync(_uri, _channel.ChannelID, Encoding.UTF8.GetBytes(requestString), combined.Token);
                CheckStatusAndGetContent(answer);
            }
        }

        private static string BuildGetRequest(string authorization)
        {
            var b = new StringBuilder();
            b.AppendLine("GET /GetAudioStreamConfig HTTP/1.1");
            b.AppendLine($"Authorization: Basic {authorization}");
            b.AppendLine();
            return b.ToString();
        }

        private static string BuildPostRequest(string authorization, string newConfig)
        {
            var b = new StringBuilder();
            b.AppendLine("POST /SetAudioStreamConfig HTTP/1.1");
            // The length counts the config, the 38-character XML declaration and a two-character
            // line break after it, e.g. a 100-character config gives 140; lengths are in
            // characters, which match UTF-8 bytes only for ASCII text.
            b.AppendLine($"Content-Length: {newConfig.Length + @"<?xml version=""1.0"" encoding=""UTF-8""?>".Length + 2}");
            b.AppendLine("Content-Type: text/xml;charset=utf-8");
            b.AppendLine($"Authorization: Basic {authorization}");
            b.AppendLine();
            b.AppendLine(@"<?xml version=""1.0"" encoding=""UTF-8""?>");
            b.Append(newConfig);
            return b.ToString();
        }

        private static string CheckStatusAndGetContent(string answer)
        {
            using (var su = new StringReader(answer))
            {
                // The first line is the HTTP status line, e.g. "HTTP/1.1 200 OK".
                var statusString = su.ReadLine();
                if (!TryParseHttpStatusCode(statusString, out HttpStatusCode status))
                {
                    throw new Exception("Invalid status line: '" + statusString + "'");
                }

                if (status != HttpStatusCode.OK)
                {
                    throw new Exception(status.ToString());
                }
                while (!string.IsNullOrEmpty(su.ReadLine()));
                return su.ReadToEnd();
            }
        }

        /// <summary>
        /// Adds the element with a type attribute of audioOutput when missing, or overwrites a
        /// different value; hasChanges is only ever set to true, so it accumulates across calls.
        /// </summary>
        internal static void EnsureElementValue(XElement parent, string name, string value, string nameNamespaceName, ref bool hasChanges)
        {
            var audioOutput = XName.Get(name, nameNamespaceName);
            var v = parent.Element(audioOutput);
            if (v == null)
            {
                v = new XElement(audioOutput, value);
                v.SetAttributeValue("type", "audioOutput");
                parent.Add(v);
                hasChanges = true;
            }
            else
            {
                if (v.Value != value)
                {
                    v.Value = value;
                    hasChanges = true;
                }
            }
        }

        private static bool TryBuildNewConfig(string content, out string newConfig)
        {
            // Malformed XML makes Parse throw.
            var sendingXElement = XElement.Parse(content);

            var types = sendingXElement.Elements().FirstOrDefault(item => item.Name.LocalName == "types");
            // Without a types element, a fixed default namespace is used.
            var namespaceName = types?.Name.NamespaceName ?? "http://www.ipc.com/ver10";
            var hasChanges = false;
            if (types != null)
            {
                // The types element is removed from the config that may be sent back, so the POST
                // body never includes the option list.
                types.Remove();
                var audioOutput = types.Element(XName.Get("audioOutput", namespaceName));
                if (audioOutput != null)
                {
                    // Talkback is enabled only if the camera lists TALKBACK among its audioOutput
                    // options.
                    hasChanges = audioOutput.Elements().Any(item => item.Value == "TALKBACK");
                }
            }

            var changes = false;
            if (hasChanges)
            {
                EnsureElementValue(sendingXElement, "audioOutput", "TALKBACK", namespaceName, ref changes);
                EnsureElementValue(sendingXElement, "loudSpeaker", "TALKBACK", namespaceName, ref changes);
            }

            if (!changes)
            {
                newConfig = null;
                return false;
            }

            using (var w = new StringWriter())
            {
                var xmlTextWriter = new XmlTextWriter(w) { Formatting = Formatting.Indented };
                sendingXElement.WriteTo(xmlTextWriter);
                newConfig = w.ToString();
                return true;
            }
        }

        private static bool TryParseHttpStatusCode(string statusString, out HttpStatusCode status)
        {
            // Takes the second space-separated token: "HTTP/1.1 401 Unauthorized" gives 401; any
            // integer is accepted, not only known codes.
            if (int.TryParse(statusString.Split(' ').Skip(1).FirstOrDefault(), out var code))
            {
                status = (HttpStatusCode)code;
                return true;
            }
            // BadRequest is a placeholder; the caller throws on false anyway.
            status = HttpStatusCode.BadRequest;
            return false;
        }
    }
}
