/*
 * Decodes one compressed video frame into JPEG bytes on Android and provides the pixel-layout
 * helpers for that work. DecodeAsync copies the frame's native memory and derives a MediaFormat
 * and MIME type from the stream description. It then tries each decoder name from DecoderHelper in
 * turn until one yields a non-null image. Each attempt feeds the whole frame plus an end-of-stream
 * marker, takes one output Image, repacks its YUV_420_888 planes into an NV21 array and compresses
 * that with YuvImage. DecodeFramesToImage, IsColorFormatSupported and COLOR_FormatYUV420Flexible
 * are shared with SlideVideoViewRenderer, which keeps one decoder alive across many frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Media;
using TelreRex.Client.SDK;
using TelreRex.MobileApp.Droid.Parsers;
using TelreRex.MobileApp.Infrastructure;
using TelreRex.MobileApp.Parsers;
using TelreRex.MobileApp.ViewModels;
using TelreRex.Play;
using TelreRex.Play.Decoding;

namespace TelreRex.MobileApp.Droid
{
    public static class ByteBufferEx
    {
        /// <summary>
        /// Copies every byte from the current position to the limit, which advances the position by
        /// that count. It then moves the position to pos, so passing 0 rewinds the buffer and it
        /// can be read again.
        /// </summary>
        public static byte[] Array(this Java.Nio.ByteBuffer byteBuffer, int pos)
        {
            var bytes = new byte[byteBuffer.Remaining()];
            byteBuffer.Get(bytes, 0, bytes.Length);
            byteBuffer.Position(pos);
            return bytes;
        }
    }

    public static class MimeHelper
    {
        private const string UnknownMime = "video/unknown";
        /// <summary>
        /// Maps the codec enum to the MIME string MediaCodec uses to find decoders. GREY shares the
        /// MPEG-4 MIME, WITE and UNKNOWN fall back to video/unknown, and any other value throws.
        /// </summary>
        public static string GetMime(this ImageCodecType codecType)
        {
            switch (codecType)
            {
                case ImageCodecType.AVC:
                    return "video/avc";
                case ImageCodecType.HEVC:
                    return "video/hevc";
                case ImageCodecType.MPEG4:
                    return "video/mp4v-es";
                case ImageCodecType.MJPEG:
                    return "video/mjpeg";
                case ImageCodecType.GREY:
                    return "video/mp4v-es";
                case ImageCodecType.WITE:
                case ImageCodecType.UNKNOWN:
                    return UnknownMime;
                default:
                    throw new ArgumentOutOfRangeException(nameof(codecType), codecType, null);
            }
        }
    }

    public class ImageDecoder : IImageDecoder
    {
        /// <summary>
        /// Position in the candidate decoder list for the current DecodeAsync call; it is reset to
        /// -1 at the start so the first increment selects entry 0.
        /// </summary>
        private int codecIndex = -1;
        /// <summary>
        /// Set as the output color format whenever a decoder lists it, so that GetOutputImage
        /// returns multi-plane Images that ImageToByteBuffer can repack.
        /// </summary>
        public const int COLOR_FormatYUV420Flexible = 0x7f420888;

        public Task<JpegImage> DecodeAsync(VideoMessage message, int rotation)
        {
            codecIndex = -1;
            // A fresh description is built on every call, so no stream parameters carry over
            // between calls; Changed decides what replaces it.
            var videoStreamDescription = new VideoStreamDescription();
            MediaCodec decoder = null;
            byte[] result = Array.Empty<byte>();
            try
            {
                var data = GetData(message);

                if (videoStreamDescription.Changed(message, data, out var newDescription))
                {
                    videoStreamDescription = newDescription;
                }

                // MJPEG frames are not decoded here; the task completes with null rather than with
                // a NullImage.
                if (videoStreamDescription.CodecType == ImageCodecType.MJPEG) return Task.FromResult((JpegImage) null);

                var format = VideoStreamDescriptionEx.CreateFormat(videoStreamDescription);
                var mime = videoStreamDescription.CodecType.GetMime();
                // The same format instance is reused for every attempt, so any key written into it
                // by one attempt stays in place for the next.
                var decoderList = DecoderHelper.GetDecoders(mime, format).ToList();

                // Each pass tries one decoder, and a null result (no output within 100 dequeues,
                // or an all-zero picture) moves on to the next name. With an empty list the first
                // increment makes codecIndex equal Count (0 == 0), so the loop exits before any
                // decoder is created and the call yields a NullImage.
                do
                {
                    codecIndex++;

                    if (codecIndex == decoderList.Count)
                    {
                        break;
                    }

                    // The decoder from the previous failed attempt is released before the next one
                    // is created, so at most one codec is held at a time.
                    decoder?.Release();
                    decoder?.Dispose();
                    decoder = decoderList.Count > 0
                        ? MediaCodec.CreateByCodecName(decoderList[codecIndex])
                        : MediaCodec.CreateDecoderByType(mime);

                    if (IsColorFormatSupported(COLOR_FormatYUV420Flexible,
                        decoder.CodecInfo.GetCapabilitiesForType(mime)))
                    {
                        format.SetInteger(MediaFormat.KeyColorFormat, COLOR_FormatYUV420Flexible);
                    }

                    // The rotation is written into the format before Configure, because the format
                    // is read when the codec is configured.
                    format.SetInteger("rotation-degrees", rotation);
                    decoder.Configure(format, null, null, 0);
                    decoder.Start();

                    result = DecodeFramesToImageWithEndOfStream(decoder, data);

                } while (result == null);

            }
            catch (Exception ex)
            {
                // Any exception ends the attempts. At that point result is either still empty or
                // null from a failed attempt, and both of these produce a NullImage below.
                ConsoleD.WriteLine("EXCEPTION - " + ex.Message);
            }
            finally
            {
                decoder?.Release();
                decoder?.Dispose();
            }

            // Null and empty both map to NullImage; only a non-empty JPEG array becomes a
            // JpegImage.
            return result == null || result.Length == 0
                ? Task.FromResult((JpegImage) new NullImage())
                : Task.FromResult(new JpegImage(result, true, true));

        }

        /// <summary>
        /// Only native-memory payloads are copied into a managed array. Any other Data value yields
        /// an empty array, which the decoder is then fed as zero-length input.
        /// </summary>
        private static byte[] GetData(ChannelMessage message)
        {
            byte[] data;
            switch (message.Data)
            {
                case SafeNativeMemoryHandle handle:
                    data = new byte[handle.Size];
                    System.Runtime.InteropServices.Marshal.Copy(handle.DangerousGetHandle(), data, 0, data.Length);
                    break;
                default:
                    data = Array.Empty<byte>();
                    break;
            }

            return data;
        }

        public static bool IsColorFormatSupported(int colorFormat, MediaCodecInfo.CodecCapabilities caps)
        {
            foreach (int c in caps.ColorFormats)
            {
                if (c == colorFormat)
                {
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// Timeout in microseconds for each MediaCodec dequeue call, which is one second.
        /// </summary>
        static long DEFAULT_TIMEOUT_US = 1_000_000;
        /// <summary>
        /// Queues the whole frame as one input buffer with presentation time 0 and no flags, then
        /// polls for output. Every negative output index counts as a miss, and after the first call
        /// plus 99 more the method returns null, so the worst case waits about 100 seconds. If no
        /// input buffer frees up within a second, the data is skipped but output is still polled.
        /// </summary>
        public static byte[] DecodeFramesToImage(MediaCodec decoder, byte[] data)
        {
            var inIndex = decoder.DequeueInputBuffer(DEFAULT_TIMEOUT_US);
            if (inIndex >= 0)
            {
                var buffer = decoder.GetInputBuffer(inIndex);
                buffer.Put(data);
                decoder.QueueInputBuffer(inIndex, 0, data.Length, 0,0);
            }

            var bufferInfo = new MediaCodec.BufferInfo();

            var outIndex = decoder.DequeueOutputBuffer(bufferInfo, DEFAULT_TIMEOUT_US);
            var errorCount = 0;

            while (outIndex < 0)
            {
                if (++errorCount == 100) return null;
                outIndex = decoder.DequeueOutputBuffer(bufferInfo, DEFAULT_TIMEOUT_US);
            }
            
            var outputImage = decoder.GetOutputImage(outIndex);
            var result = CompressToJpeg(outputImage);
            decoder.ReleaseOutputBuffer(outIndex, false);

            return result;
        }
        /// <summary>
        /// Works like DecodeFramesToImage, except that an empty buffer flagged EndOfStream follows
        /// the data. The flag tells the codec that no more input is coming, so it can emit the
        /// frame it holds instead of waiting for more.
        /// </summary>
        public static byte[] DecodeFramesToImageWithEndOfStream(MediaCodec decoder, byte[] data)
        {
            var inIndex = decoder.DequeueInputBuffer(DEFAULT_TIMEOUT_US);
            if (inIndex >= 0)
            {
                var buffer = decoder.GetInputBuffer(inIndex);
                buffer.Put(data);
                decoder.QueueInputBuffer(inIndex, 0, data.Length, 0, 0);
            }

            inIndex = decoder.DequeueInputBuffer(DEFAULT_TIMEOUT_US);
            if (inIndex >= 0) decoder.QueueInputBuffer(inIndex, 0, 0, 0, MediaCodecBufferFlags.EndOfStream);
            
            var bufferInfo = new MediaCodec.BufferInfo();

            var outIndex = decoder.DequeueOutputBuffer(bufferInfo, DEFAULT_TIMEOUT_US);
            var errorCount = 0;

            while (outIndex < 0)
            {
                if (++errorCount == 100) return null;
                outIndex = decoder.DequeueOutputBuffer(bufferInfo, DEFAULT_TIMEOUT_US);
            }
            
            var outputImage = decoder.GetOutputImage(outIndex);

            var result = CompressToJpeg(outputImage);
            decoder.ReleaseOutputBuffer(outIndex, false);
            
            
            return result;
        }

        /// <summary>
        /// Repacks a YUV_420_888 Image, inside its crop rectangle, into NV21: the full Y plane
        /// followed by V and U bytes interleaved. That format is 12 bits per pixel, so a 640x480
        /// crop gives 640*480*12/8 = 460800 bytes: 307200 bytes of Y followed by 153600 bytes of VU
        /// pairs.
        /// </summary>
        static byte[] ImageToByteBuffer(Image image)
        {
            var crop = image.CropRect;
            int width = crop.Width();
            int height = crop.Height();

            Image.Plane[] planes = image.GetPlanes();

            // Scratch row for strided copies; it is sized by the Y plane's row stride, and the
            // chroma reads must fit within it.
            byte[] rowData = new byte[planes[0].RowStride];
            int bufferSize = width * height * ImageFormat.GetBitsPerPixel(ImageFormatType.Yuv420888) / 8;

            byte[] output = new byte[bufferSize];



            int channelOffset = 0;
            int outputStride = 0;
            // Plane 1 (U) is written starting one byte after plane 2 (V), both with a step of 2,
            // so the chroma area reads V0 U0 V1 U1 and so on.
            for (int planeIndex = 0; planeIndex < 3; planeIndex++)
            {
                if (planeIndex == 0)
                {
                    /// NV21 Format y  
                    channelOffset = 0;
                    /// pixelStride for YUV  
                    outputStride = 1;
                }
                else if (planeIndex == 1)
                {
                    /// NV21 Format uv  
                    channelOffset = width * height + 1;/* Chroma channel Cr/V */
                    /// pixelStride for VU  
                    outputStride = 2;
                }
                else if (planeIndex == 2)
                {
                    /// NV21 Format uv  
                    channelOffset = width * height;/* Chroma channel Cb/U */
                    /// pixelStride for VU  
                    outputStride = 2;
                }

                var buffer = planes[planeIndex].Buffer;
                int rowStride = planes[planeIndex].RowStride;
                int pixelStride = planes[planeIndex].PixelStride;

                // Chroma planes are subsampled by two in each direction, so width, height and the
                // crop origin are halved for planes 1 and 2.
                int shift = planeIndex == 0 ? 0 : 1;
                int planeWidth = width >> shift;
                int planeHeight = height >> shift;
                buffer.Position(rowStride * (crop.Top >> shift) + pixelStride * (crop.Left >> shift));

                for (int row = 0; row < planeHeight; row++)
                {
                    int length;
                    // When source and destination pixels are both contiguous, the whole row is
                    // copied in bulk.
                    if (pixelStride == 1 && outputStride == 1)
                    {
                        length = planeWidth;
                        buffer.Get(output, channelOffset, length);
                        channelOffset += length;
                    }
                    else
                    {
                        // Reads only up to the last pixel of the row, which is (planeWidth - 1) *
                        // pixelStride + 1 bytes; for example, 319 * 2 + 1 = 639 bytes for a
                        // 320-wide chroma row with stride 2.
                        length = (planeWidth - 1) * pixelStride + 1;
                        buffer.Get(rowData, 0, length);
                        for (int col = 0; col < planeWidth; col++)
                        {
                            output[channelOffset] = rowData[col * pixelStride];
                            channelOffset += outputStride;
                        }
                    }

                    // Skips the row padding to reach the start of the next row. This is not done
                    // after the last row, whose padding may lie past the buffer's limit.
                    if (row < planeHeight - 1)
                    {
                        buffer.Position(buffer.Position() + rowStride - length);
                    }
                }
            }
            return output;
        }
        
        /// <summary>
        /// Builds NV21 from whole plane buffers: the Y bytes first, then the V buffer as-is when
        /// its pixel stride is 2 (already interleaved VU), otherwise V and U interleaved byte by
        /// byte.
        /// </summary>
        static byte[] YUV420_888ToNV21(Image image)
        {
            var planes = image.GetPlanes();
            byte[] buffer = Array.Empty<byte>();
            buffer = buffer.Concat(planes[0].Buffer.Array(0)).ToArray();

            var size = planes[1].Buffer.Array(0).Length;

            var recvBytesU = planes[1].Buffer.Array(0);
            var recvBytesV = planes[2].Buffer.Array(0);


            var pixelStride = planes[2].PixelStride;
            var outputArray = new byte[size * 2];
            if (pixelStride == 2)
            {
                //if pixelStride == 2 is tiled VUVUVU, so we are done, both UV can be got at 4:2:0 
                outputArray = recvBytesV;
            }
            else
            {
                //if pixelStride == 1 is planarVVVVVUUUUU, so need to copy UV.
                var counter = 0;
                for (var i = 0; i < size; i++)
                {
                    outputArray[counter] = recvBytesV[i];
                    counter++;
                    outputArray[counter] = recvBytesU[i];
                    counter++;
                }
            }

            buffer = buffer.Concat(outputArray).ToArray();
            return buffer;
        }

        /// <summary>
        /// Returns null when every byte of the repacked frame is zero, and DecodeAsync treats that
        /// null as a failed attempt and tries the next decoder. The flag turns true at the first
        /// nonzero byte, and the default JPEG quality is 20.
        /// </summary>
        public static byte[] CompressToJpeg(Image image, int quality = 20)
        {
            using var memoryStream = new MemoryStream();

            var crop = image.CropRect;
            var result = ImageToByteBuffer(image);
            var allZero = false;
            for (var i = 0; i < result.Length; i++)
            {
                if (result[i] == 0) continue;
                allZero = true;
                break;
            }

            if (!allZero) 
                return null;
            
            var yuvImage = new YuvImage(result, ImageFormatType.Nv21, crop.Width(), crop.Height(), null);
            yuvImage.CompressToJpeg(new Rect(0, 0, crop.Width(), crop.Height()), quality, memoryStream);

            // Closing the Image frees it once its planes have been copied; the codec's output
            // buffer itself is released by the caller.
            image.Close();
            
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Rotates an NV21 buffer. The Y plane is read column by column from bottom to top, which
        /// is a clockwise quarter turn whose output rows are imageHeight bytes long. Chroma is
        /// written from the end of the output backwards, taking VU pairs at columns x and x - 1,
        /// starting from the rightmost pair.
        /// </summary>
        public static byte[] RotateYUV420Degree90(byte[] data, int imageWidth, int imageHeight)
        {
            var yuv = new byte[imageWidth * imageHeight * 3 / 2];
            // Rotate the Y luma
            int i = 0;
            for (int x = 0; x < imageWidth; x++)
            {
                for (int y = imageHeight - 1; y >= 0; y--)
                {
                    yuv[i] = data[y * imageWidth + x];
                    i++;
                }
            }
            // Rotate the U and V color components 
            i = imageWidth * imageHeight * 3 / 2 - 1;
            for (int x = imageWidth - 1; x > 0; x = x - 2)
            {
                for (int y = 0; y < imageHeight / 2; y++)
                {
                    yuv[i] = data[(imageWidth * imageHeight) + (y * imageWidth) + x];
                    i--;
                    yuv[i] = data[(imageWidth * imageHeight) + (y * imageWidth) + (x - 1)];
                    i--;
                }
            }
            return yuv;
        }

        /// <summary>
        /// Reverses the Y bytes, then walks the chroma area from its end two bytes at a time while
        /// keeping the order within each pair. For a 4x2 image, chroma bytes 8..11 come out as 10,
        /// 11, 8, 9.
        /// </summary>
        static byte[] RotateYUV420Degree180(byte[] data, int imageWidth, int imageHeight)
        {
            var yuv = new byte[imageWidth * imageHeight * 3 / 2];
            int i = 0;
            int count = 0;

            i = imageWidth * imageHeight - 1;
            while (i >= 0)
            {
                yuv[count] = data[i];
                count++;
                i--;
            }

            i = imageWidth * imageHeight * 3 / 2 - 1;
            i = imageWidth * imageHeight * 3 / 2 - 1;
            while (i >= imageWidth * imageHeight)
            {
                yuv[count++] = data[i - 1];
                yuv[count++] = data[i];
                i -= 2;
            }

            return yuv;
        }

        /// <summary>
        /// Transposes Y, so that each source column becomes an output row, and transposes the
        /// chroma as VU pairs for each column pair. It then hands the result to
        /// RotateYUV420Degree180, which uses width times height only to size its reversal.
        /// </summary>
        public static byte[] RotateYUV420Degree270(byte[] data, int imageWidth, int imageHeight)
        {
            var yuv = new byte[imageWidth * imageHeight * 3 / 2];
            int nWidth = 0, nHeight = 0;
            int wh = 0;
            int uvHeight = 0;
            if (imageWidth != nWidth || imageHeight != nHeight)
            {
                nWidth = imageWidth;
                nHeight = imageHeight;
                wh = imageWidth * imageHeight;
                uvHeight = imageHeight >> 1;
            }

            int k = 0;
            for (int i = 0; i < imageWidth; i++)
            {
                int nPos = 0;
                for (int j = 0; j < imageHeight; j++)
                {
                    yuv[k] = data[nPos + i];
                    k++;
                    nPos += imageWidth;
                }
            }

            for (int i = 0; i < imageWidth; i += 2)
            {
                int nPos = wh;
                for (int j = 0; j < uvHeight; j++)
                {
                    yuv[k] = data[nPos + i];
                    yuv[k + 1] = data[nPos + i + 1];
                    k += 2;
                    nPos += imageWidth;
                }
            }


            return RotateYUV420Degree180(yuv, imageWidth, imageHeight);
        }
    }
}
