/*
 * Scene image whose JPEG bytes are produced once, on the first read of Jpeg. Dispose frees the
 * underlying raster picture.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    public sealed class SceneImageLazy : ISceneImage, IDisposable
    {
        [NotNull]
        private RasterImage Picture { get; }

        [NotNull]
        private readonly Lazy<byte[]> _jpegPictureLazy;

        [NotNull]
        public byte[] Jpeg => _jpegPictureLazy.Value;

        public void Dispose()
        {
            Picture.Dispose();
        }
    }
}
