/*
 * Holds a JPEG image's raw bytes together with two string identifiers.
 */
namespace TelreRex.Analytics.SDK.Types
{
    public class EventImage
    {
        public byte[] JpegImageData { get; set; }
        public string EventImageID { get; set; }
        public string EventSceneImageID { get; set; }
    }
}
