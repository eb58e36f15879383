/*
 * Gathers media-type strings as constants. The x-prefixed types are nonstandard by convention, and
 * multipart/x-mixed-replace is the streaming type in which each part replaces the one before.
 */
namespace TelreRex.Analytics.SDK.Http
{
    public static class MediaTypes
    {
        public const string ApplicationNoEvents = "application/x-no-events";
        public const string ApplicationJson = "application/json";
        public const string Multipart = "multipart/x-mixed-replace";
        public const string ImageJpeg = "image/jpeg";
        public const string ImagePng = "image/png";
        public const string Heatmap = "application/x-heatmap";
    }
}
