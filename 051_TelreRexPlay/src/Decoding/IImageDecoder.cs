/*
 * Decodes an encoded video message into an image, synchronously or as a cancellable task.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Play.Video;

namespace TelreRex.Play.Decoding;

public interface IImageDecoder<TImage>
{
    Task<TImage> DecodeAsync(IVideoMessage? encodedImage, TaskFactory bitmapSourceTaskFactory, CancellationToken cancellationToken);

    TImage Decode(IVideoMessage? encodedImage);
}
