/*
 * Declares the contract between a recording source and an export task provider. The source
 * delivers messages through a channel and raises end-of-recording and disconnect events. The
 * provider validates export settings, prepares the output directory and builds the task.
 */
using System;
using LazyCache;
using TelreRex.Codec.Export;

namespace TelreRex.Export
{
    public interface IExportSource : IDisposable
    {
        string ServerName { get; }
        string ChannelName { get; }
        event EventHandler EndOfRecording;
        event EventHandler Disconnected;

        /// <summary>
        /// PngExportTask reads this channel until it completes or end of recording is signalled.
        /// </summary>
        System.Threading.Channels.ChannelReader<IExportMessage> VideoStream { get; }
    }

    public interface IExportTaskProvider
    {
        bool ValidateInfo(ExportTaskInfo exportTaskInfo,
            out ValidationError[] validationErrors);

        bool EnsureDirectoryCreated(ExportTaskInfo exportTaskInfo,
            out DirectoryCreationError[] directoryErrors);

        ExportTask CreateExportTask(IExportSource videoSource,
            ExportTaskInfo exportTaskInfo, 
            WatermarkInfo watermarkInfo,
            IAppCache appCache);
    }
}
