/*
 * Disposable service processing a video frame into a caller-supplied result object.
 */
using JetBrains.Annotations;

#nullable enable

namespace TelreRex.Play.Video;

public interface IDecoderService<in T> : System.IDisposable
{
    bool Process([NotNull] IVideoMessage frame, [NotNull] T result);
}
