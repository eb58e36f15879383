/*
 * An immutable pair of a media type and a boundary string, visible only inside this assembly.
 */
namespace TelreRex.Analytics.SDK.Types
{
    internal class ResponseHeader
    {
        public string MediaType { get; }

        public string BoundaryLevel { get; }

        public ResponseHeader(string mediaType, string boundaryLevel)
        {
            MediaType = mediaType;
            BoundaryLevel = boundaryLevel;
        }
    }
}
