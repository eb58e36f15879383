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
        ExportCreateFileError
    }

    public enum DirectoryCreationError
    {
        DirectoryUnauthorizedAccess,
        DirectoryNotFound,
        DirectoryBadPath,
        DirectoryCreationGenericError
    }

    public interface IMessageData
    {
        int Size { get; }
        bool IsEmpty { get; }

        void WriteTo(Stream stream);
    }

    public interface IExportMessage
    {
        IMessageData Data { get; set; }

        DateTime Timestamp { get; set; }
    }
}
