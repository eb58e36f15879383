/*
 * Saves one analytics event to the snapshot folder as an image on a background task. A still event
 * becomes a PNG, JPG or BMP file, and a chaining event can become an animated GIF of all its
 * pictures. The public save methods only filter the event and queue a task. The queued delegate
 * builds a unique file name, creates the file and passes the stream to SaveSnapshot, which picks
 * the still or animated path by format. Still images are stacked, watermarked and titled in that
 * order, GIF frames are squared and watermarked, and any exception inside the task becomes a
 * failure result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.Helpers;
using TelreRex.ClientCore.Models;
using TelreRex.Export;
using TelreRex.UICommon;

namespace TelreRex.Client
{
    public class AnalyticsEventSaver
    {
        /// <summary>
        /// Used as the background task title for both still and GIF saves.
        /// </summary>
        private const string ExportTitle = "Сохранение события";

        private IBackgroundTaskService BackgroundTaskService { get; }
        
        private string DirectoryPath { get; }
        
        /// <summary>
        /// Read once in the constructor, like the watermark settings below, so later option changes
        /// do not reach an existing saver.
        /// </summary>
        private bool DrawTitlesOnSnapshot { get; }

        private WatermarkInfo WatermarkInfo { get; }
        
        public AnalyticsEventSaver(IAppOptions appOptions, IBackgroundTaskService backgroundTaskService)
        {
            // A missing snapshot path fails construction rather than failing every save later.
            DirectoryPath = appOptions.Paths.SnapshotPath ?? throw new ArgumentNullException(nameof(appOptions.Paths.SnapshotPath));
            BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
            DrawTitlesOnSnapshot = appOptions.DrawTitlesOnSnapshot;
            ImageFormat = appOptions.FileFormat.Format;
            // The watermark flag and text are copied from the shared provider at construction
            // time.
            WatermarkInfo = new WatermarkInfo(WatermarkInfoProvider.Instance.NeedWatermark, WatermarkInfoProvider.Instance.WatermarkText);
        }

        /// <summary>
        /// Read when SaveEvent is called, not when the task runs, because StartBackgroundTask
        /// captures the value as an argument.
        /// </summary>
        public ImageFileFormat ImageFormat { get; set; }

        public void SaveEvent(AnalyticsEventViewModel ev)
        {
            if (ev == null)
                return;
            // An event with neither picture has nothing to save, so no task is queued.
            if (ev.Picture == null && ev.ExtraPicture == null)
                return;
            StartBackgroundTask(ev, ExportTitle, ImageFormat);
        }
        
        public void SaveGifEvent(AnalyticsEventViewModel ev)
        {
            if (ev is not ChainingEventViewModel chain)
                return;
            // The GIF path takes Max over frame sizes, which throws on an empty list, so an event
            // without pictures is dropped here.
            if (chain.AllPictures.Count < 1)
                return;
            // GIF is forced here whatever ImageFormat holds.
            StartBackgroundTask(ev, ExportTitle, ImageFileFormat.Gif);
        }

        private void StartBackgroundTask(AnalyticsEventViewModel ev, string exportTitle, ImageFileFormat fileFormat)
        {
            // The delegate captures the event and format, and the work starts only when the
            // background task service runs it.
            BackgroundTaskConfig taskConfig = new BackgroundTaskConfig(exportTitle, string.Empty, 
                (ctx) =>
                {
                    return ExecuteSaveEventAsync(ctx, ev, fileFormat);
                });
            BackgroundTaskService.Add(taskConfig);
        }
        
        private async Task<BackgroundTaskResult> ExecuteSaveEventAsync(BackgroundTaskContext arg, AnalyticsEventViewModel ev, ImageFileFormat imageFileFormat)
        {
            try
            {
                // Yields once before any file work so the rest runs as a continuation, and
                // ConfigureAwait(true) resumes on the captured context.
                await Task.Delay(1).ConfigureAwait(true);
                Directory.CreateDirectory(DirectoryPath);
                string itemsExtension = imageFileFormat.Extension();
                // Only files with the same extension in the top folder count as taken, so a PNG
                // and a GIF of one event may share a base name.
                string[] existNames = Directory.EnumerateFiles(DirectoryPath, "*." + itemsExtension, SearchOption.TopDirectoryOnly).Select(Path.GetFileNameWithoutExtension).ToArray();
                // Milliseconds keep events in the same second apart, and the colons are replaced
                // by ToValidFileName below.
                string filenameRoot = ev.Timestamp.ToString("yyyy-MM-dd HH:mm:ss_fff");
                // The uniqueness check uses the base name as it is written to disk, with the
                // channel prefix and invalid characters already replaced.
                string sourceName = UniqueNameHelper.GetUniqueName(existNames, (ev.ChannelName + "_Событие_" + filenameRoot).ToValidFileName());

                string fileName = (sourceName + "." + itemsExtension).ToValidFileName();
                string filePath = Path.Combine(DirectoryPath, fileName);
                // The stream is disposed, closing the file, before the success result is built.
                await using (FileStream stream = File.Create(filePath))
                    SaveSnapshot(ev, stream, imageFileFormat);
                var taskResultTemplateViewModel = BackgroundTaskResult
                    .ConstructTemplate<SaveFrameSnapshotSuccessResultTemplateViewModel>(filePath);
                return new SuccessBackgroundTaskResult("Событие успешно сохранено", taskResultTemplateViewModel);
            }
            catch (Exception e)
            {
                var taskResultTemplateViewModel = BackgroundTaskResult
                    .ConstructTemplate<SaveFrameSnapshotFailureResultTemplateViewModel>(e.Message);
                return new FailureBackgroundTaskResult("Событие не удалось сохранить", taskResultTemplateViewModel);
            }
        }
        
        private void SaveSnapshot(AnalyticsEventViewModel ev, Stream stream, ImageFileFormat imageFileFormat)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            switch (imageFileFormat)
            {
                case ImageFileFormat.Png:
                case ImageFileFormat.Jpg:
                case ImageFileFormat.Bmp:
                {
                    BitmapSource image = (ev.Picture ?? ev.ExtraPicture);
                    if (image == null)
                        return;
                    // With both pictures present, the extra picture goes on top and the main
                    // picture below, both scaled to the wider width.
                    if (ev.Picture != null && ev.ExtraPicture != null)
                        image = GetVerticalImage(ev.ExtraPicture, ev.Picture);
                    // The watermark is applied before the titles so the title text is drawn over
                    // it.
                    if (WatermarkInfo.NeedWatermark)
                        image = DrawWatermark(image, WatermarkInfo);
                    if (DrawTitlesOnSnapshot)
                        image = image.DrawInfoFromAnalyticsEvent(ev);
                    image.SaveTo(stream, imageFileFormat);
                    return;
                }
                // This case matches only chaining events, so a GIF request for any other event
                // falls to default and throws.
                case ImageFileFormat.Gif when ev is ChainingEventViewModel chEvent:
                    SaveAnimatedGifImage(stream, chEvent.AllPictures, WatermarkInfo);
                    return;
                default:
                    throw new ArgumentOutOfRangeException(nameof(imageFileFormat), imageFileFormat, null);
            }
        }
        
        private static void SaveAnimatedGifImage(Stream stream, IReadOnlyList<BitmapSource> frames, WatermarkInfo watermarkInfo)
        {
            // Example: frames of 200×100 and 150×300 give width 200, height 300 and max 300. Each
            // frame is stretched to 300×300, the first by 1.5 horizontally and 3 vertically, so
            // aspect ratios are not kept.
            var width = frames.Select(x => x.PixelWidth).Max();
            var height = frames.Select(x => x.PixelHeight).Max();
            var max = Math.Max(height, width);

            var squarePics = frames.Select(img =>
            {
                if (img.PixelWidth == max && img.PixelHeight == max)
                    return img;
                return new TransformedBitmap(img, new ScaleTransform(max / (double) img.PixelWidth, max / (double) img.PixelHeight));
            }).ToArray();

            var encoder = new GifBitmapEncoder();
            foreach (BitmapSource frame in squarePics)
            {
                var bmp = frame;
                // The watermark is drawn after squaring, so it lies on the final frame size.
                if (watermarkInfo.NeedWatermark)
                    bmp = DrawWatermark(bmp, watermarkInfo);
                encoder.Frames.Add(BitmapFrame.Create(bmp));
            }

            // The whole GIF is encoded into memory because the extra bytes must be spliced into
            // the middle of it.
            var encodedBytes = Encode(encoder);
            var speed = new[] 
            {
                (byte)0x21,
                (byte)0xFF, (byte)0x0B, (byte)0x4E, (byte)0x45, 
                (byte)0x54, (byte)0x53, (byte)0x43, (byte)0x41, 
                (byte)0x50, (byte)0x45, (byte)0x32, (byte)0x2E, 
                (byte)0x30, (byte)0x03, (byte)0x01, (byte)0x00, 
                (byte)0x00, (byte)0x00
            };

            // The first 13 bytes of the encoder output are written unchanged, then the fixed
            // block, then the remainder, so the block sits directly after those 13 bytes.
            stream.Write(encodedBytes, 0, 13);
            stream.Write(speed, 0, speed.Length);
            stream.Write(encodedBytes, 13, encodedBytes.Length - 13);
        }

        /// <summary>
        /// Example: a 640-wide extra picture and a 320-wide picture. The second is scaled by 2 in
        /// both directions, keeping its aspect ratio, and the two are stacked in argument order.
        /// </summary>
        private static BitmapSource GetVerticalImage(params BitmapSource[] images)
        {
            var maxWidth = images.Max(x => x.PixelWidth);
            var squarePics = images.Select(img =>
            {
                if (img.PixelWidth == maxWidth)
                    return img;
                var scale = maxWidth / (double)img.PixelWidth;
                return new TransformedBitmap(img, new ScaleTransform(scale, scale));
            }).ToArray();

            return CombineBitmapsVertically(squarePics);
        }
        
        private static BitmapSource CombineBitmapsVertically(params BitmapSource[] images)
        {
            if (images.Length == 0)
                throw new ArgumentException(@"Value cannot be an empty collection.", nameof(images));

            // All inputs must share one pixel format because a single buffer in that format
            // receives every image's bytes.
            var pixelFormatsCount = images.Select(x => x.Format).Distinct().Count();
            if (pixelFormatsCount > 1)
                throw new ArgumentException("All input bitmaps must have the same pixel format", nameof(images));

            var width = images.Max(x => x.PixelWidth); // Max because some images not need this scale
            var height = images.Sum(x => x.PixelHeight);
            // Stride is the bytes per row, rounded up to whole bytes: a 100-pixel row at 32 bits
            // per pixel is (3200 + 7) / 8 = 400 bytes.
            var stride = images.Select(x => (x.PixelWidth * x.Format.BitsPerPixel + 7) / 8).ToArray();
            // This is the largest whole-image byte count, height × stride (for example 50 rows ×
            // 400 bytes = 20000), so one buffer fits every image.
            var maxStride = images.Zip(stride, (img, stride) => img.PixelHeight * stride).ToArray().Max();

            // The output is 96 DPI in the first image's format, and narrower images fill only the
            // left part of their rows.
            var result = new WriteableBitmap(width, height, 96, 96, images[0].Format, null);
            byte[] pixelBytes = new byte[maxStride]; // For optimization
            var yOffset = 0;
            for (var index = 0; index < images.Length; index++)
            {
                BitmapSource image = images[index];
                var imgStride = stride[index];
                image.CopyPixels(pixelBytes, imgStride, 0);
                // Each image is written at its own width from x = 0, directly under the previous
                // one, using yOffset.
                result.WritePixels(new Int32Rect(0, yOffset, image.PixelWidth, image.PixelHeight), pixelBytes, imgStride, 0);
                yOffset += image.PixelHeight;
            }
            return result;
        }

        private static BitmapSource DrawWatermark(BitmapSource bitmapSource, WatermarkInfo watermarkInfo)
        {
            // Fixed watermark parameters are passed to the shared watermark creator, and only the
            // text comes from the saved watermark info.
            WatermarkOptions options = new(watermarkInfo.WatermarkText, 0.05, 200, 200, 5, 3);
            return WatermarkCreator.DrawWatermark(bitmapSource, options);
        }

        private static byte[] Encode(BitmapEncoder encoder)
        {
            using var stream = new MemoryStream();
            encoder.Save(stream);
            return stream.ToArray();
        }
    }
}
