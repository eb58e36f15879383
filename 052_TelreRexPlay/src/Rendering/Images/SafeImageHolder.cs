/*
 * Keeps BGRA pixels in unmanaged memory and shows them through a WPF WriteableBitmap. Ensure sizes
 * the memory, callers write pixels at Data, and the first Image read builds the bitmap and copies
 * the pixels in once. Later pixel changes reach the bitmap only through Copy, while every Image
 * read marks the whole area dirty so WPF redraws it.
 */
using System;
using System.Buffers;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelreRex.Play.Rendering.Images {
    internal class SafeImageHolder : IImageHolder<BitmapSource> {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Stride { get; private set; }

        /// <summary>
        /// Zero until Ensure has allocated memory.
        /// </summary>
        public unsafe nint Data => new nint(_ptr);
        public unsafe BitmapSource Image { 
            get {
                if (_image == null) {
                    _image = new WriteableBitmap(Width, Height, 96, 96, _format, null);
                    _backBuffer = (byte*)_image.BackBuffer.ToPointer();
                    Copy();
                }

                InvalidateImage();
                return _image;
            }
        }

        private WriteableBitmap? _image = null;
        private readonly PixelFormat _format = PixelFormats.Pbgra32;
        private Int32Rect _sourceRect;
        private int _currentSize = 0;

        private unsafe byte* _ptr = null;
        private unsafe byte* _backBuffer = null;

        /// <summary>
        /// Does nothing until Image has created the bitmap; otherwise copies the whole buffer,
        /// Height times Stride bytes.
        /// </summary>
        public unsafe void Copy() {
            if (_backBuffer != null)
                Buffer.MemoryCopy(_ptr, _backBuffer, _currentSize, _currentSize);
        }

        private void InvalidateImage() {
            _image!.Lock();
            try {
                _image.AddDirtyRect(_sourceRect);
            } finally {
                _image.Unlock();
            }
        }

        public unsafe void Ensure(int width, int height) {
            Width = width;
            Height = height;

            // Four bytes per Pbgra32 pixel; for example Ensure(100, 50) gives a stride of 400 and
            // a size of 20000 bytes.
            Stride = width * 4;
            var newSize = Height * Stride;

            // Memory and the bitmap are rebuilt whenever the byte size or the shape changes, so
            // 100x200 and 200x100 each get a bitmap of their own shape.
            if (_ptr == null || newSize != _currentSize || _sourceRect.Width != Width || _sourceRect.Height != Height) {
                // Frees the old memory and drops the bitmap, so the next Image read builds one at
                // the new size.
                Dispose();
                
                _ptr = (byte*)Marshal.AllocHGlobal(newSize);
                _currentSize = newSize;
                _sourceRect = new Int32Rect(0, 0, Width, Height);
            }
        }

        public unsafe void Dispose() {
            Marshal.FreeHGlobal(Data);

            // Clearing the pointer makes the next Ensure allocate again.
            _ptr = null;
            _currentSize = 0;
            _image = null;
            _backBuffer = null;
        }
    }
}
