/*
 * Declares the error codes reported when export settings or the target directory are rejected, and
 * the payload and timestamp that each export message carries.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace TelreRex.Export
{
    public enum ValidationError
    {
        ExportStartTimeSetIncorrectly,
        ExportEndTimeSetIncorrectly,
        ExportStartTimeMoreOrEqualEndTime,
        ExportFilePathSetWrong,
        ExportUnauthorizedAccess,
        ExportCreateFileError,
        // The client's export view (031) names them by their cause.
        FileNameNull = ExportFilePathSetWrong,
        StartTimeNull = ExportStartTimeSetIncorrectly,
        EndTimeNull = ExportEndTimeSetIncorrectly,
        StartTimeMoreThenEndTime = ExportStartTimeMoreOrEqualEndTime,
        UnauthorizedAccess = ExportUnauthorizedAccess,
        ErrorDuringFileCreation = ExportCreateFileError
    }

    public enum DirectoryCreationError
    {
        DirectoryUnauthorizedAccess,
        DirectoryNotFound,
        DirectoryBadPath,
        DirectoryCreationGenericError,
        /// <summary>
        /// Each short name is an alias with the same numeric value as the long one, so comparing or
        /// switching on either spelling matches the same error.
        /// </summary>
        Unauthorized = DirectoryUnauthorizedAccess,
        NotFound = DirectoryNotFound,
        BadPath = DirectoryBadPath,
        OtherError = DirectoryCreationGenericError
    }

    public interface IMessageData
    {
        /// <summary>
        /// The PNG writer decodes a payload only when it is an ExportMessageDataHandle and reads
        /// Size as its byte length.
        /// </summary>
        int Size { get; }
        bool IsEmpty { get; }

        void WriteTo(Stream stream);
    }

    public interface IExportMessage
    {
        IMessageData Data { get; set; }

        /// <summary>
        /// For video messages, PngExportTask may move this timestamp forward to keep frames in
        /// order.
        /// </summary>
        DateTime Timestamp { get; set; }
    }
}
