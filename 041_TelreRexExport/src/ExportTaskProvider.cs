/*
 * Checks export settings, creates the target folder and builds the matching ExportTask, with PNG
 * or native output chosen by one flag. Both checks collect every problem into an error array and
 * return true only when that array is empty, so callers get all failures at once. The result
 * classes that follow describe how an export ended: success with the file, cancellation, no data,
 * or failure with error codes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using TelreRex.Codec.Export;
using LazyCache;
using TelreRex.Codec.Interop;

namespace TelreRex.Export;

public sealed class ExportTaskProvider : IExportTaskProvider
{
    public bool ValidateInfo(ExportTaskInfo exportTaskInfo, out ValidationError[] validationErrors)
    {
        var errors = new List<ValidationError>();

        if (exportTaskInfo.StartTime == null)
            errors.Add(ValidationError.ExportStartTimeSetIncorrectly);
        if (exportTaskInfo.EndTime == null)
            errors.Add(ValidationError.ExportEndTimeSetIncorrectly);
        // Lifted comparison with a null time gives false, so a missing time adds only its own
        // error.
        if (exportTaskInfo.EndTime <= exportTaskInfo.StartTime)
            errors.Add(ValidationError.ExportStartTimeMoreOrEqualEndTime);

        if (string.IsNullOrWhiteSpace(exportTaskInfo.FilePath) || !Directory.Exists(exportTaskInfo.FilePath))
            errors.Add(ValidationError.ExportFilePathSetWrong);

        // The write probe runs even after a path error; a null path makes Path.Combine throw
        // inside it, which then counts as ExportCreateFileError.
        if (!ExportHelper.CheckIfCanCreateFileAtPath(exportTaskInfo.FilePath, out var exception) && exception is UnauthorizedAccessException)
            errors.Add(ValidationError.ExportUnauthorizedAccess);

        if (exception != null && exception is not UnauthorizedAccessException)
            errors.Add(ValidationError.ExportCreateFileError);

        validationErrors = errors.ToArray();
        return validationErrors.Length == 0;
    }

    public bool EnsureDirectoryCreated(ExportTaskInfo exportTaskInfo, out DirectoryCreationError[] directoryErrors)
    {
        var errors = new List<DirectoryCreationError>();

        try
        {
            // CreateDirectory does nothing if the folder already exists, so existing folders pass.
            Directory.CreateDirectory(exportTaskInfo.FilePath);
        }
        catch (UnauthorizedAccessException)
        {
            errors.Add(DirectoryCreationError.DirectoryUnauthorizedAccess);
        }
        catch (DirectoryNotFoundException)
        {
            errors.Add(DirectoryCreationError.DirectoryNotFound);
        }
        catch (ArgumentException)
        {
            errors.Add(DirectoryCreationError.DirectoryBadPath);
        }
        catch (IOException)
        {
            // Other IOExceptions, such as a path that is too long, are also reported as a bad
            // path.
            errors.Add(DirectoryCreationError.DirectoryBadPath);
        }
        catch (Exception)
        {
            errors.Add(DirectoryCreationError.DirectoryCreationGenericError);
        }

        directoryErrors = errors.ToArray();
        return directoryErrors.Length == 0;
    }

    public ExportTask CreateExportTask(IExportSource videoSource, ExportTaskInfo exportTaskInfo, WatermarkInfo watermarkInfo, IAppCache appCache)
    {
        // Only the native task gets the watermark and the cache.
        if (exportTaskInfo.ExportPngArchive)
        {
            return new PngExportTask(videoSource, exportTaskInfo);
        }
        else
        {
            return new NativeExportTask(
            videoSource,
            exportTaskInfo,
            watermarkInfo,
            appCache);
        }
    }
}

public abstract class ExportTaskResult { protected ExportTaskResult() { } }
public sealed class CanceledExportTaskResult : ExportTaskResult
{
    public string Message { get; }
    public CanceledExportTaskResult(string message)
    {
        Message = message ?? throw new ArgumentNullException(nameof(message));
    }
}
public sealed class NoDataExportTaskResult : ExportTaskResult
{
    public string[] Errors { get; }
    public bool HasErrors => Errors.Length != 0;
    public NoDataExportTaskResult(string error)
    {
        if (error == null)
            throw new ArgumentNullException(nameof(error));

        // The error is required and stored as the only element, so HasErrors is always true here.
        Errors = new string[] { error };
    }
}
public sealed class FailedExportTaskResult : ExportTaskResult
{
    public string Additional { get; }
    public ExportError[] Errors { get; }
    public bool HasErrors => Errors.Length != 0;
    /// <summary>
    /// A call that passes only an error binds to the one-argument constructor below, which leaves
    /// Additional null; "Unknown" is used only when some code names the parameter explicitly.
    /// </summary>
    public FailedExportTaskResult(ExportError error, string additional = "Unknown")
    {
        Additional = additional;
        Errors = new ExportError[] { error };
    }
    public FailedExportTaskResult(ExportError error)
    {
        Errors = new ExportError[] { error };
    }
    public FailedExportTaskResult(ExportError[] errors)
    {
        // An empty array is accepted, and HasErrors is then false.
        Errors = errors ?? throw new ArgumentNullException(nameof(errors));
    }
}
public sealed class SuccessExportTaskResult : ExportTaskResult
{
    public FileInfo File { get; }
    public SuccessExportTaskResult(FileInfo file)
    {
        File = file ?? throw new ArgumentNullException(nameof(file));
    }
}
