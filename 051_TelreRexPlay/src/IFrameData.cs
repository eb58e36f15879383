/*
 * Frame payload reporting its byte size and writing itself to a stream.
 */
using System.IO;

namespace TelreRex.Play;

public interface IFrameData
{
    int Size { get; }
    void WriteTo(Stream stream);
}
