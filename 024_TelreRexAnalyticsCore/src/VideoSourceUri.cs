/*
 * Parses a video source URI into host, port, credentials, a numeric channel ID taken from the
 * path, and a substream flag taken from the query. It also builds a log name with the credentials
 * removed and a marker string from scheme, host, port and channel.
 */
namespace TelreRex.Analytics.Core
{
    using System;

    public class VideoSourceUri
    {
        public Uri Uri { get; }

        public string Host { get; }

        public ushort Port { get; }

        public string Username { get; }

        public string Password { get; }

        public int ChannelID { get; }

        public bool UseSubstream { get; }

        public string LogName { get; }

        public string Marker { get; }

        public VideoSourceUri(Uri uri, ushort defaultPort = 0)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            Host = uri.Host;
            // Uri.Port is -1 when no port is given and the scheme has no known default, so
            // defaultPort is used then. A port of 0 also falls back.
            Port = (ushort)(uri.Port > 0 ? uri.Port : defaultPort);
            (Username, Password) = uri.GetUsernamePassword();
            string id = uri.AbsolutePath.TrimStart('/');
            string query = uri.Query.TrimStart('?');
            // The whole path after the leading slashes must be an integer. "/3" gives 3, while
            // "/ch/3" or an empty path makes int.Parse throw.
            ChannelID = int.Parse(id);
            // A plain substring test, so any query text containing "substream" sets the flag.
            UseSubstream = query.Contains("substream");
            LogName = GetUriToLog(Uri).ToString();
            // Must come after Host, Port and ChannelID are set, since GetMarker reads those
            // properties.
            Marker = GetMarker(Uri.Scheme);
        }

        private static Uri GetUriToLog(Uri uri)
        {
            return string.IsNullOrWhiteSpace(uri.UserInfo)
                ? uri
                : new Uri(uri.OriginalString.Replace(uri.UserInfo + "@", string.Empty));
        }

        private string GetMarker(string scheme)
        {
            return $"{scheme}://{Host}:{Port}/{ChannelID}";
        }
    }
}
