/*
 * Builds the mp4 output path for a camera's archive clip from its id and time range, placed in the
 * given directory.
 */
using System;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;

namespace TelreRex.UnifiedVideoApiClient.Assistants;

public static class FileHelper
{
    public static string Combine(this IFileSystem fileSystem, int cameraId, DateTime startTime, DateTime endTime, string outDirectory)
    {
        string? fileName = $"{cameraId}_{startTime.ToStringFileTime()}_{endTime.ToStringFileTime()}";
        // Dots are replaced as well, so ChangeExtension cannot mistake part of a dotted date for
        // an old extension and drop it.
        char[]? invalidChars = fileSystem.Path.GetInvalidFileNameChars().Append('.').ToArray();
        fileName = invalidChars.Aggregate(fileName, (current, invalidChar) => current.Replace(invalidChar, '-'));
        fileName = fileSystem.Path.ChangeExtension(fileName, "mp4");
        return fileSystem.Path.Combine(outDirectory, fileName);
    }

    internal static string ToStringFileTime(this DateTime date)
    {
        return date.ToString(CultureInfo.CurrentCulture);
    }
}
