/*
 * Keeps BGRA pixels in an unnamed memory-mapped section and shows them through a WPF
 * WriteableBitmap. Ensure sizes the section and holds a raw pointer into its view, and callers
 * write pixels at Data. Every Image read copies the whole section into the bitmap and marks it
 * dirty. One lock serializes Ensure, Dispose and Image, so a copy never runs while the memory is
 * being replaced.
 */
using System;
using System.Buffers;
using System.IO.MemoryMappedFiles;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelreRex.Play.Rendering.Images {
    internal class SafeMmfImageHolder : IImageHolder<BitmapSource> {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public int Stride { get; private set; }

        public unsafe nint Data => new nint(_ptr);
        public unsafe BitmapSource Image {
            get {
                lock (_lock) {
                    if (_image == null) {
                        // Before any Ensure, or after Dispose, there is no memory to show, so the
                        // getter returns null.
                        if (_mmf == null)
                            return _image!;

                        _image = new WriteableBitmap(Width, Height, 96, 96, _format, null);

                        InvalidateImage();
                        return _image!; 
                    }
                    
                    InvalidateImage();
                    return _image;
                }
            }
        }

        private MemoryMappedFile? _mmf;
        private MemoryMappedViewAccessor? _view;
        private readonly object _lock = new();
        private WriteableBitmap? _image = null;
        private readonly PixelFormat _format = PixelFormats.Pbgra32;
        private int _currentSize = 0;

        private unsafe byte* _ptr = null;

        /// <summary>
        /// The byte count comes from the bitmap, not from the section; Ensure drops any bitmap
        /// whose shape differs, so the two sizes agree.
        /// </summary>
        private unsafe void InvalidateImage() {
            var sourceRect = new Int32Rect(0, 0, _image!.PixelWidth, _image.PixelHeight);
            var size = _image.PixelWidth * _image.PixelHeight * 4;

            _image.Lock();
            try {
                Buffer.MemoryCopy(_ptr, _image.BackBuffer.ToPointer(), size, size);
                _image.AddDirtyRect(sourceRect);
            } finally {
                _image.Unlock();
            }
        }

        public unsafe void Ensure(int width, int height) {
            lock (_lock) {
                Width = width;
                Height = height;

                Stride = width * 4;
                var newSize = Height * Stride;

                // The section is rebuilt only when the byte size changes; 100x200 and 200x100 both
                // need 80000 bytes and share one section.
                if (_view == null || newSize != _currentSize) {
                    Dispose();

                    _mmf = MemoryMappedFile.CreateNew(null, newSize);
                    _view = _mmf.CreateViewAccessor();
                    _currentSize = newSize;

                    // Pins the view handle so the pointer stays valid; Dispose releases it before
                    // it disposes the view.
                    _view.SafeMemoryMappedViewHandle.AcquirePointer(ref _ptr);
                }

                // A new shape with the same byte size keeps the memory, so only the bitmap is
                // dropped and rebuilt at the next Image read.
                if (_image != null && (_image.PixelWidth != width || _image.PixelHeight != height))
                    _image = null;
            }
        }

        public unsafe void Dispose() {
            lock (_lock) {
                _view?.SafeMemoryMappedViewHandle.ReleasePointer();
                _ptr = null;
                _view?.Dispose();
                _view = null;
                _mmf?.Dispose();
                _mmf = null;
                _currentSize = 0;
                _image = null;
            }
        }
    }
}
