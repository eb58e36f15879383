using System;
using System.IO;

namespace TelreRex.Play.Decoding
{
  /// <summary>
  /// Passes reads and seeks to a stream it does not own, and lets go of it when disposed, so that a
  /// BitmapImage that keeps its source stream does not keep the bytes behind it.
  /// </summary>
  internal sealed class WrappingStream : Stream
  {
    private Stream _stream;

    public WrappingStream(Stream stream)
    {
      _stream = stream ?? throw new ArgumentNullException(nameof(stream));
    }

    public override bool CanRead => _stream?.CanRead ?? false;
    public override bool CanSeek => _stream?.CanSeek ?? false;
    public override bool CanWrite => false;
    public override long Length => Inner.Length;

    public override long Position
    {
      get => Inner.Position;
      set => Inner.Position = value;
    }

    private Stream Inner => _stream ?? throw new ObjectDisposedException(nameof(WrappingStream));

    public override int Read(byte[] buffer, int offset, int count) => Inner.Read(buffer, offset, count);
    public override long Seek(long offset, SeekOrigin origin) => Inner.Seek(offset, origin);
    public override void Flush() => Inner.Flush();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
      _stream = null;
      base.Dispose(disposing);
    }
  }
}
