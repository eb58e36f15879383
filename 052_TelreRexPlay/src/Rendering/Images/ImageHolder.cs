/*
 * Holds a frame image in an unnamed memory-mapped section, so a writer can fill pixels through
 * Data while WPF shows the same memory as an InteropBitmap. Ensure sizes the section for a 32-bit
 * frame, Image creates or refreshes the bitmap over it, and Dispose releases everything but leaves
 * the holder reusable.
 */
using System.Diagnostics.Contracts;
using System.IO.MemoryMappedFiles;
using System;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelreRex.Play.Rendering.Images
{
  internal unsafe class ImageHolder : IImageHolder<BitmapSource>
  {
    [Pure]
    public int Width { get; private set; }
    [Pure]
    public int Height { get; private set; }
    [Pure]
    public int Stride { get; private set; }
    [Pure]
    public IntPtr Data => new (_ptr);

    public BitmapSource Image
    {
      get
      {
        if(_image == null)
        {
          // Stays null until Ensure has created the section.
          if (_mmf != null)
            _image = Imaging.CreateBitmapSourceFromMemorySection(_mmf.SafeMemoryMappedFileHandle.DangerousGetHandle(), Width, Height, _format, Stride, _offset) as
              InteropBitmap;
        }
        else
        {
          // Invalidate makes WPF re-read the shared memory, so pixels newly written through Data
          // appear.
          _image.Invalidate();
        }
        return _image;
      }
    }

    public void Ensure(int width, int height)
    {
      if (width != Width || height != Height)
        _image = null;
      Width = width;
      Height = height;
      Stride = width * 4;

      int size = Height * Stride;
      // The section is recreated only when the byte size changes: going from 640×480 to 480×640
      // keeps the memory but drops the bitmap.
      if(_view == null || size != _currentSize)
      {
        Dispose();

        _mmf = MemoryMappedFile.CreateNew(null, size);
        _view = _mmf.CreateViewAccessor();
        _currentSize = size;
        _view.SafeMemoryMappedViewHandle.AcquirePointer(ref _ptr);
      }
    }

    public void Dispose()
    {
      // The pointer acquired in Ensure is released before the view is disposed.
      _view?.SafeMemoryMappedViewHandle.ReleasePointer();
      _ptr = null;
      _view?.Dispose();
      _view = null;
      _mmf?.Dispose();
      _mmf = null;
      _currentSize = 0;
      _image = null;
    }

    private MemoryMappedFile _mmf;
    private MemoryMappedViewAccessor _view;
    private InteropBitmap _image;
    private readonly int _offset;
    private readonly PixelFormat _format = PixelFormats.Pbgra32;

    private int _currentSize = 0;
    private byte* _ptr = null;
  }
}
