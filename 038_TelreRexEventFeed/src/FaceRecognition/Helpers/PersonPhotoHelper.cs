/*
 * Lets the user pick one photo file through a Catel open-file dialog, reads a chosen file into
 * memory after a size check, and turns bytes into a WPF bitmap. The three public methods are
 * independent of one another, and only ReadFile applies the size limit.
 */
using Catel.Services;
using TelreRex.Client.Controls;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace TelreRex.EventFeed.FaceRecognition.Helpers;

public static class PersonPhotoHelper
{
    private static long MaxFileSizeMB { get; } = 20;

    private static int PhotoWidthMax { get; } = 320;

    public static async Task<string?> LoadPhotoAsync(IOpenFileService openFileService, CancellationToken cancellationToken)
    {
        if (openFileService == null)
            throw new ArgumentNullException(nameof(openFileService));

        // Single selection; the filter lists the image extensions first and all files second.
        var context = new DetermineOpenFileContext() { IsMultiSelect = false };
        context.Filter = "Изображения (*.jpg, *.jpeg, *.png) | *.jpg;*.jpeg;*.png|Все файлы (*.*)|*.*";
        // ConfigureAwait(true) resumes on the captured context, such as the UI thread.
        var result = await openFileService.DetermineFileAsync(context)
            .ConfigureAwait(true);
        // A cancelled dialog gives a false Result, so null is returned instead of a path.
        if (result.Result)
            return result.FileName;

        return null;
    }

    private static void CheckFileSize(string fileName)
    {
        // The arithmetic is done in long: 20 * 1024 * 1024 = 20,971,520 bytes. A file of exactly
        // that size passes, and anything larger throws.
        var maxFileSize = MaxFileSizeMB * 1024 * 1024;
        var info = new FileInfo(fileName);
        if (info.Length > maxFileSize)
            throw new FileLoadException(string.Format(Client.Localization.Global.Language.FileSizeMoreThenMB, MaxFileSizeMB));
    }

    public static byte[] ReadFile(string fileName)
    {
        CheckFileSize(fileName);
        return File.ReadAllBytes(fileName);
    }

    public static BitmapSource? BytesToImage(byte[] bytes)
    {
        // Passes the bytes together with PhotoWidthMax (320) to ImageConverters.ConvertToImage,
        // whose result may be null.
        return ImageConverters.ConvertToImage(bytes, PhotoWidthMax);
    }
}
