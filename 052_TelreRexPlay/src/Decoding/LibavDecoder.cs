/*
 * Decodes a compressed video frame into a 32-bit BGRA buffer in unmanaged memory, then turns that
 * buffer into a BitmapSource, cropped when the message asks for it. Without a crop, the frame is
 * scaled to fit a 640×640 box. With a crop, the frame is grabbed at full size so the cropped
 * region keeps its resolution. The sync and async paths follow the same steps, and both free the
 * unmanaged buffer in a finally block once the bitmap is built.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Codec;
using TelreRex.Play.Libav;
using TelreRex.Play.Video;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TelreRex.Play.Decoding
{
  // ReSharper disable once UnusedType.Global
  internal class LibavDecoder : IImageDecoder<BitmapSource>
  {
    [UsedImplicitly]
    public async Task<BitmapSource> DecodeAsync(IVideoMessage encodedImage,
      TaskFactory bitmapSourceTaskFactory,
      CancellationToken cancellationToken)
    {
      if (encodedImage?.Data.IsNullOrEmpty() != false)
        return null;
      
      using IVideoDecoder decoder = CreateDecoder(encodedImage);

      if (!decoder.Decode(encodedImage.Data))
        return null;

      using var avFrame = new AVFrameHandle();
      if(!decoder.GetData(avFrame))
        return null;

      DecodedFrame decodedData = null;
      try
      {
        // The createFrame delegate allocates the buffer that GrabSource writes into, so the choice
        // here decides the output size.
        CreateFrameDelegate<DecodedFrame> createFrame = encodedImage.Crop == null ? CreateBoundedFrame : (CreateFrameDelegate<DecodedFrame>)CreateFrame;
        if(!avFrame.GrabSource(createFrame, GrabOptions.Default, out decodedData))
          return null;

        // Awaiting inside the try stops the finally from freeing Data0 until ToImage has finished
        // copying from it.
        return await bitmapSourceTaskFactory.StartNew(() => ToImage(decodedData, encodedImage.Crop), cancellationToken).ConfigureAwait(false);
      }
      finally
      {
        // Frees any buffer GrabSource handed back, even when it reported failure.
        if(decodedData != null)
          Marshal.FreeHGlobal(decodedData.Data0);
      }
    }

    [UsedImplicitly]
    public BitmapSource Decode(IVideoMessage encodedImage)
    {
      if (encodedImage?.Data.IsNullOrEmpty() != false)
        return null;

      using IVideoDecoder decoder = CreateDecoder(encodedImage);

      if (!decoder.Decode(encodedImage.Data))
        return null;

      using var avFrame = new AVFrameHandle();
      if (!decoder.GetData(avFrame))
        return null;

      DecodedFrame decodedData = null;
      try
      {
        CreateFrameDelegate<DecodedFrame> createFrame = encodedImage.Crop == null ? CreateBoundedFrame : (CreateFrameDelegate<DecodedFrame>) CreateFrame;
        if(!avFrame.GrabSource(createFrame, GrabOptions.Default, out decodedData))
          return null;

        return ToImage(decodedData, encodedImage.Crop);
      }
      finally
      {
        if(decodedData != null)
          Marshal.FreeHGlobal(decodedData.Data0);
      }
    }

    [MustUseReturnValue]
    [NotNull]
    private static IVideoDecoder CreateDecoder([NotNull] IVideoMessage encodedImage)
    {
      return new StreamDecoder2(encodedImage.ImageCodecType.ToCodecType(), encodedImage.DecoderParameters);
    }

    private static BitmapSource ToImage(DecodedFrame frame, Crop crop)
    {
      // BitmapSource.Create copies the pixels, so the unmanaged buffer can be freed afterwards;
      // the buffer size passed is Stride0 × Height.
      BitmapSource image = BitmapSource.Create(frame.Width, frame.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null, frame.Data0, frame.Stride0*frame.Height, frame.Stride0);
      if (crop == null)
        return image;
      
      Int32Rect cropRect = GetCropRect(new System.Drawing.Size(frame.Width, frame.Height), crop);
      return new CroppedBitmap(image, cropRect);
    }

    private static Int32Rect GetCropRect(System.Drawing.Size bounds, Crop crop)
    {
      if (crop.SquareCrop)
      {
        return SquareCrop(bounds, new Int32Rect(
          (int)Math.Floor(bounds.Width  * crop.Bounds.X),
          (int)Math.Floor(bounds.Height * crop.Bounds.Y),
          (int)Math.Ceiling(bounds.Width  * crop.Bounds.Width),
          (int)Math.Ceiling(bounds.Height * crop.Bounds.Height)
          ), crop.ScaleFactor);
      }
      // Crop bounds are fractions of the frame: a 1920×1080 frame with X 0.25, Y 0.5, Width 0.1
      // and Height 0.2 gives the rectangle (480, 540, 192, 216).
      return new Int32Rect(
        (int)Math.Floor(bounds.Width  * crop.Bounds.X),
        (int)Math.Floor(bounds.Height * crop.Bounds.Y),
        (int)Math.Ceiling(bounds.Width  * crop.Bounds.Width),
        (int)Math.Ceiling(bounds.Height * crop.Bounds.Height));


      static Int32Rect SquareCrop(System.Drawing.Size bounds, Int32Rect src, float scaleFactor)
      {
        // Continuing the example with ScaleFactor 1.5, the longer side 216 becomes 324, which fits
        // within both 1920 and 1080.
        int newSize = (int)(Math.Max(src.Width, src.Height) * scaleFactor);
        newSize = Math.Min(newSize, bounds.Width);
        newSize = Math.Min(newSize, bounds.Height);

        // The square grows about the old centre: dX = (324 − 192) / 2 = 66 and dY = (324 − 216) /
        // 2 = 54, which moves the origin to (414, 486).
        int dX = Math.Abs(newSize - src.Width)  / 2;
        int dY = Math.Abs(newSize - src.Height) / 2;

        src.X -= dX;
        src.Y -= dY;

        src.Width = src.Height = newSize;

        // A negative origin is set to 0, and the next two checks shift a square that runs past the
        // right or bottom edge back so that it ends on that edge.
        if (src.X < 0)
          src.X -= src.X;

        if (src.Y < 0)
          src.Y -= src.Y;

        if (src.X + src.Width >= bounds.Width)
          src.X -= src.X + src.Width - bounds.Width;

        if (src.Y + src.Height >= bounds.Height)
          src.Y -= src.Y + src.Height - bounds.Height;

        return src;
      }
    }
    
    [Pure]
    private static DecodedFrame CreateBoundedFrame(int width, int height, PixelFormat format)
    {
      var newSize = SizeHelper.GetFitSize(new System.Drawing.Size(width, height), new (640, 640));

      return CreateFrame(newSize.Width, newSize.Height, format);
    }

    [Pure]
    private static DecodedFrame CreateFrame(int width, int height, PixelFormat format)
    {
      // Four bytes per pixel with no row padding, so a 640×360 frame gets 2560-byte rows and
      // 921,600 bytes in total.
      int stride = width * 4;
      int requiredSize = height * stride;

      return new DecodedFrame
        {
          Width = width,
          Height = height,
          PixelFormat = TelreRex.Codec.PixelFormat.Bgra,
          Data0 = Marshal.AllocHGlobal(requiredSize),
          Stride0 = stride
        };
    }
  }
}
