/*
 * Immutable description of one stream: its name, its URI text and the video encoding reported for
 * it.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Settings.Onvif;

public class StreamUriDescriptor
{
    public string Name { get; }
    public string Uri { get; }
    public VideoEncoding VideoEncoding { get; }


    public StreamUriDescriptor(string name, string uri, VideoEncoding videoEncoding)
    {
        Name = name;
        Uri = uri;
        VideoEncoding = videoEncoding;
    }
}
