/*
 * String constants for HTTP handling: two header labels that already include the colon and
 * trailing space, and three media type names.
 */
namespace TelreRex.Analytics.SDK.Utils
{
    public static class HttpConstants
    {
        public const string MessageHeaderContentTypeLabel = "Content-Type: ";
        public const string MessageHeaderContentLengthLabel = "Content-Length: ";
    }

    public static class MediaTypes
    {
        public const string MediaTypeApplicationJson = "application/json";
        public const string MediaTypeMultipart = "multipart/x-mixed-replace";
        public const string MediaTypeImageJpeg = "image/jpeg";
    }
}
