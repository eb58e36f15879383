/*
 * Exports a recorded interval as a directory of PNG pictures. The task reads messages from the
 * source channel, keeps video and audio inside the start–end window, starts at the first key
 * frame, and hands video and analytics messages to a PngExportWriter, which writes matched picture
 * pairs as files. Cancellation comes from the caller's token or from a lifetime token that a
 * server disconnect or Dispose cancels. The end-of-recording event instead lets the read loop
 * drain what is buffered and then stop. The outcome is stored in Result, and the directory is
 * deleted on cancellation or failure.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Codec.Export;
using TelreRex.Codec.Interop;

namespace TelreRex.Export
{
    public class PngExportTask : ExportTask
    {
        /// <summary>
        /// Cancelled by a server disconnect or by Dispose, and linked with the caller's token in
        /// ExecuteAsync, so either one stops the export.
        /// </summary>
        private readonly CancellationTokenSource _lifetimeTokenSource = new();

        /// <summary>
        /// Set by the end-of-recording event; the read loop then reads what is buffered without
        /// waiting and stops when nothing is left.
        /// </summary>
        private bool _noMoreRecords;
        private readonly string _directoryName;

        public PngExportTask(IExportSource videoSource,
            ExportTaskInfo exportTaskInfo):base(videoSource, exportTaskInfo)
        {
            // Picks the output directory from the export path and the default name, with an empty
            // extension. The directory is created here, before any message is read, so the writer
            // can save into it.
            _directoryName = ExportHelper.GetUniqueFileName(FilePath,
                GetDefaultFileName(), "");

            if (!Directory.Exists(_directoryName))
                Directory.CreateDirectory(_directoryName);
        }

        protected override void Subscription_EndOfRecording(object sender,
            EventArgs e)
        {
            // Set before the base handling runs, so the read loop stops waiting on the channel and
            // only drains the messages already buffered.
            _noMoreRecords = true;
            base.Subscription_EndOfRecording(sender, e);
        }

        protected override void OnServerDisconnected()
        {
            // Cancelling the lifetime token aborts a pending WaitToReadAsync, which ends the
            // export with a cancelled result and deletes the directory.
            CancelLifetime();
            base.OnServerDisconnected();
        }

        private void CancelLifetime()
        {
            // ObjectDisposedException is ignored because Dispose disposes the token source, and a
            // disconnect can still arrive after that.
            try
            {
                _lifetimeTokenSource.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        protected override async Task ExecuteAsync(IProgress<double> progress,
            CancellationToken cancellationToken)
        {
            try
            {
                // This token trips on either a disconnect or caller cancellation.
                using var linkedCts =
                    CancellationTokenSource.CreateLinkedTokenSource(
                        _lifetimeTokenSource.Token, cancellationToken);
                

                progress.Report(0);
                linkedCts.Token.ThrowIfCancellationRequested();

                await ProcessData(progress, linkedCts.Token).ConfigureAwait(false);
                // Catches a cancellation that arrived after the last read, so such a run is
                // reported as cancelled rather than successful.
                linkedCts.Token.ThrowIfCancellationRequested();

                progress.Report(100);

                var fileInfo = new FileInfo(_directoryName);
                // Success is reported with a FileInfo built on the directory path.
                Result = new SuccessExportTaskResult(fileInfo);
            }
            catch (OperationCanceledException)
            {
                // Cancellation, whether from the caller or a disconnect, deletes the partly
                // written directory.
                Result = new CanceledExportTaskResult(
                    "Export task was cancelled");
                ExportHelper.DeleteDirectorySilent(_directoryName);
            }
            catch (NoDataException ex)
            {
                // Reached when no key frame fell inside the interval.
                Result = new NoDataExportTaskResult(ex.Message);
            }
            catch (ExportException ex)
            {
                // The ExportException's own error code is kept in the result.
                Result = new FailedExportTaskResult(ex.Error);
                ExportHelper.DeleteDirectorySilent(_directoryName);
            }
            catch (Exception ex)
            {
                // Any other exception is reported as ExportFailed and carries its message.
                Result =
                    new FailedExportTaskResult(ExportError.ExportFailed,
                        ex.Message);
                ExportHelper.DeleteDirectorySilent(_directoryName);
            }
            finally
            {
                // Progress ends at 100 on every outcome, so observers see completion even after a
                // failure.
                progress.Report(100);
            }
        }

        /// <summary>
        /// Reads messages until the channel completes, end of recording drains it, or a video or
        /// audio message passes EndTime. It throws NoDataException when no key frame was reached.
        /// </summary>
        private async Task ProcessData(IProgress<double> progress,
            CancellationToken cancellationToken)
        {
            // Stays MinValue until the first key frame arrives, so it also serves as the flag that
            // the export has started.
            DateTime firstFrameTimestamp = DateTime.MinValue;
            DateTime lastFrameTimestamp = DateTime.MinValue;
            // The interval length in seconds, used as the progress denominator.
            var totalTimeSec = (EndTime - StartTime).TotalSeconds;
            // Becomes true at the first analytics message and changes how the end of the interval
            // is handled.
            var isExistDepthFrames = false;
            bool getLastVideoData = false;

            using var exportWriter = new PngExportWriter(_directoryName);
            try
            {
                // Once end of recording is flagged, the loop no longer awaits new data: it reads
                // what is buffered and breaks when TryRead finds nothing. Otherwise,
                // WaitToReadAsync returns false when the channel is completed and empty, and that
                // ends the loop.
                while (_noMoreRecords ||
                    await VideoSource.VideoStream.WaitToReadAsync(
                        cancellationToken).ConfigureAwait(false))
                {
                    if (VideoSource.VideoStream.TryRead(out var exportMessage))
                    {
                        if (exportMessage is IExportVideoMessage ||
                            exportMessage is IExportAudioMessage)
                        {
                            // Video and audio earlier than StartTime are skipped; analytics
                            // messages are not filtered by time.
                            if (exportMessage.Timestamp < StartTime)
                            {
                                continue;
                            }
                        }

                        if (exportMessage is IExportVideoAnalyticsMessage)
                            isExistDepthFrames = true;

                        if (exportMessage is IExportVideoMessage ||
                            exportMessage is IExportAudioMessage)
                        {
                            if (exportMessage.Timestamp > EndTime)
                            {
                                // Without analytics in the stream, the first video or audio
                                // message past EndTime stops the export.
                                if (!isExistDepthFrames)
                                    break;
                                // With analytics present, the export continues past EndTime until
                                // the next key video frame, which stops the loop. Non-key video
                                // frames before that frame are still written.
                                if (exportMessage is IExportVideoMessage
                                    {
                                        IsKeyFrame: true
                                    })
                                {
                                    getLastVideoData = true;
                                }

                                if (getLastVideoData)
                                    break;
                            }
                        }


                        // Audio messages reach neither branch below, so they are read but never
                        // written.
                        if (exportMessage is IExportVideoMessage videoMessage)
                        {
                            // A frame older than its predecessor gets the predecessor's time plus
                            // 10 ms, which keeps timestamps non-decreasing for progress and file
                            // names. For example, with the last frame at 4.500 s, a frame at 4.480
                            // s becomes 4.510 s.
                            if (lastFrameTimestamp > videoMessage.Timestamp)
                            {
                                var timeCorrectedTimestamp =
                                    lastFrameTimestamp.AddMilliseconds(10);
                                videoMessage.Timestamp = timeCorrectedTimestamp;
                            }

                            // Non-key frames before the first key frame are dropped, because
                            // decoding has to begin at a key frame. The 1 ms delay also observes
                            // cancellation.
                            if (firstFrameTimestamp == DateTime.MinValue &&
                                !videoMessage.IsKeyFrame)
                            {
                                await Task.Delay(1, cancellationToken)
                                    .ConfigureAwait(false);
                                continue;
                            }

                            if (firstFrameTimestamp == DateTime.MinValue &&
                                videoMessage.IsKeyFrame)
                            {
                                firstFrameTimestamp = videoMessage.Timestamp;
                            }

                            // Example: with StartTime 0 s and EndTime 60 s, a frame at 15 s gives
                            // 25. Frames past EndTime would exceed 100, so the value is capped.
                            double currentProgress =
                                (videoMessage.Timestamp - StartTime)
                                .TotalSeconds / totalTimeSec *
                                100.0;
                            progress.Report(currentProgress >= 100
                                ? 100
                                : currentProgress);
                            lastFrameTimestamp = videoMessage.Timestamp;

                            exportWriter.PushVideo(videoMessage);
                        }
                        else if (exportMessage is
                            IExportVideoAnalyticsMessage analyticsMessage)
                        {
                            exportWriter.PushVideoAnalytics(analyticsMessage);
                        }


                        // Writes at most one matched video/analytics pair per message read.
                        exportWriter.TrySaveFrames();
                    }
                    else if (_noMoreRecords) break;
                }
            }
            finally
            {
                // Close flushes the remaining pairs only when the export actually started.
                if (firstFrameTimestamp != DateTime.MinValue)
                    exportWriter.Close();
            }

            // No key frame in the interval means nothing was decoded or written.
            if (firstFrameTimestamp == DateTime.MinValue)
                throw new NoDataException("There were no data provided for interval");
        }

        public override void Dispose()
        {
            // Cancelling before disposing the source makes a running export stop through its
            // linked token.
            CancelLifetime();
            _lifetimeTokenSource.Dispose();
            base.Dispose();
        }
    }
}
