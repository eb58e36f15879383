/*
 * Holds a native library handle loaded through an injected loader, so the runtime later frees it
 * through that same loader; a zero handle counts as invalid and is not released.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TelreRex.Codec
{
    internal class NativeLibraryHandle : SafeHandle
    {
        private readonly ILoaderNativeLibrary _libraryLoader;

        public NativeLibraryHandle(string filename, LoadLibraryFlags flags, ILoaderNativeLibrary libraryLoader)
            : base(IntPtr.Zero, true)
        {
            // Checked before loading, since ReleaseHandle needs this loader to free whatever
            // handle gets stored.
            _libraryLoader = libraryLoader ?? throw new ArgumentNullException(nameof(libraryLoader));
            SetHandle(_libraryLoader.LoadNativeLibrary(filename, (uint)flags));
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return _libraryLoader.FreeNativeLibrary(handle);
        }
    }
}
