/*
 * Holds header label prefixes that end in a colon and a space, so a header value can follow
 * directly.
 */
namespace TelreRex.Analytics.SDK.Http
{
    public static class HttpConstants
    {
        public const string MessageHeaderContentTypeLabel = "Content-Type: ";
        public const string MessageHeaderContentLengthLabel = "Content-Length: ";
    }
}
