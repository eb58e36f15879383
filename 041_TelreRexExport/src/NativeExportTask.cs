/*
 * Exports the recording between StartTime and EndTime from the source's video channel into an AVI
 * or MKV file. ProcessData reads messages, filters them by time, keeps timestamps in order and
 * hands them to an ExportWriter while reporting progress. ExecuteAsync turns the outcome into a
 * result object and deletes the file on cancellation or failure. A lifetime token, cancelled on
 * server disconnect or on Dispose, is linked with the caller's token so either one stops the
 * export.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LazyCache;
using TelreRex.Codec;
using TelreRex.Codec.Export;
using TelreRex.Codec.Interop;

namespace TelreRex.Export
{
    public class NativeExportTask : ExportTask
    {
        private readonly WatermarkInfo _watermarkInfo;
        private readonly IAppCache _appCache;
        private readonly string _fileName;
        private readonly bool _noLimitMjpegExport;
        private readonly CancellationTokenSource _lifetimeTokenSource = new();
        private readonly float _exportQuality;
        private readonly TelreRex.Codec.Export.RotationMode _rotationMode;
        private bool _noMoreRecords;

        public NativeExportTask(IExportSource videoSource, ExportTaskInfo exportTaskInfo,
            WatermarkInfo watermarkInfo, IAppCache appCache)
            : base(videoSource, exportTaskInfo)
        {
            _watermarkInfo = watermarkInfo ?? throw new ArgumentNullException(nameof(watermarkInfo));
            _appCache = appCache ?? throw new ArgumentNullException(nameof(appCache));
            // The extension follows the same watermark rule ExportWriter uses to choose between
            // AVI and MKV.
            var fileExt = _watermarkInfo.NeedWatermark ? ".avi" : ".mkv";
            _fileName = ExportHelper.GetUniqueFileName(FilePath, GetDefaultFileName(), fileExt);
            _noLimitMjpegExport = exportTaskInfo.NoLimitMjpegExport;
            _exportQuality = GetExportQuality(exportTaskInfo.ExportQuality);
            _rotationMode = exportTaskInfo.RotationMode;
        }

        private static float GetExportQuality(float quality)
        {
            // Zero means unset and gives 0.8. Any other value is clamped to 0.2 through 1, so 1.5
            // becomes 1 and 0.1 becomes 0.2.
            if (Math.Abs(quality) < float.Epsilon)
                return 0.8f;
            
            return Math.Min(Math.Max(0.2f, quality), 1f);
        }

        protected override void Subscription_EndOfRecording(object sender, EventArgs e)
        {
            _noMoreRecords = true;
            base.Subscription_EndOfRecording(sender, e);
        }

        protected override void OnServerDisconnected()
        {
            CancelLifetime();
            base.OnServerDisconnected();
        }

        /// <summary>
        /// ObjectDisposedException is swallowed because Dispose disposes the source right after
        /// cancelling it, and a disconnect can still arrive later.
        /// </summary>
        private void CancelLifetime()
        {
            try
            {
                _lifetimeTokenSource.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        protected override async Task ExecuteAsync(IProgress<double> progress, CancellationToken cancellationToken)
        {
            try
            {
                using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(
                    _lifetimeTokenSource.Token, cancellationToken);

                progress.Report(0);

                linkedCts.Token.ThrowIfCancellationRequested();
                await ProcessData(progress, linkedCts.Token).ConfigureAwait(false);
                    
                linkedCts.Token.ThrowIfCancellationRequested();
                progress.Report(100);

                Result = new SuccessExportTaskResult(new(_fileName));
            }
            catch (OperationCanceledException)
            {
                Result = new CanceledExportTaskResult("Export task was cancelled");
                ExportHelper.DeleteFileSilent(_fileName);
            }
            catch (NoDataException ex)
            {
                // A no-data result leaves the file in place, unlike cancellation and failure.
                Result = new NoDataExportTaskResult(ex.Message);
            }
            catch (ExportException ex)
            {
                Result = new FailedExportTaskResult(ex.Error);
                ExportHelper.DeleteFileSilent(_fileName);
            }
            catch (Exception ex)
            {
                Result = new FailedExportTaskResult(ExportError.Unknown, ex.Message);
                ExportHelper.DeleteFileSilent(_fileName);
            }
            finally
            {
                // Progress reaches 100 on every outcome.
                progress.Report(100);
            }
        }

        private async Task ProcessData(IProgress<double> progress, CancellationToken cancellationToken)
        {
            var firstFrameTimestamp = DateTime.MinValue;

            var lastFrameTimestamp = DateTime.MinValue;
            var lastAudioFrameTimestamp = DateTime.MinValue;
            
            var totalTimeSec = (EndTime - StartTime).TotalSeconds;

            var parameters = new ExportWriterParameters(_fileName, _watermarkInfo, _exportQuality, _noLimitMjpegExport,
                _rotationMode);
            using var exportWriter = new ExportWriter(parameters, 
                totalTimeSec, _appCache);

            try
            {
                var waitToRead = await VideoSource.VideoStream
                    .WaitToReadAsync(cancellationToken).ConfigureAwait(false);
                    
                while (waitToRead)
                {
                    // The next wait is taken before reading, so the loop ends after the message
                    // that is read once the channel completes. After the end of recording nothing
                    // more arrives, so what is buffered is read without waiting.
                    waitToRead = _noMoreRecords || await VideoSource.VideoStream.WaitToReadAsync(cancellationToken)
                        .ConfigureAwait(false);
                        
                    if (!VideoSource.VideoStream.TryRead(out var message))
                    {
                        if (_noMoreRecords)
                            break;
                        continue;
                    }

                    // Only audio and video messages are checked against the range: earlier ones
                    // are skipped, and the first later one ends the loop. Any other message type
                    // falls through both branches below and is ignored.
                    if ((message is IExportVideoMessage or IExportAudioMessage) && message.Timestamp < StartTime)
                        continue;
                        
                    if ((message is IExportVideoMessage or IExportAudioMessage) && message.Timestamp > EndTime)
                        break;

                    if (message is IExportVideoMessage video)
                    {
                        // An out-of-order frame is moved 10 ms after the previous one, so the
                        // writer sees rising timestamps. A frame at 10:00:00.900 that follows one
                        // at 10:00:01.000 becomes 10:00:01.010.
                        if (lastFrameTimestamp > video.Timestamp)
                        {
                            video.Timestamp = lastFrameTimestamp.AddMilliseconds(10);
                        }

                        // Frames before the first keyframe are dropped, so the export starts on a
                        // keyframe.
                        if (firstFrameTimestamp == DateTime.MinValue && !video.IsKeyFrame)
                        {
                            await Task.Delay(1, cancellationToken).ConfigureAwait(false);
                            continue;
                        }

                        if (firstFrameTimestamp == DateTime.MinValue && video.IsKeyFrame)
                            firstFrameTimestamp = video.Timestamp;
                            
                        // With StartTime at 10:00:00 and a 60 s range, a frame at 10:00:30 reports
                        // 50%.
                        progress.Report((video.Timestamp - StartTime).TotalSeconds / totalTimeSec * 100.0);

                        lastFrameTimestamp = video.Timestamp;
                        exportWriter.PushVideo(video);
                    }
                    else if (message is IExportAudioMessage audio)
                    {
                        // Audio gets the same 10 ms reordering. Audio before the first keyframe is
                        // still passed on, and the writer drops whatever precedes its first frame.
                        if (lastAudioFrameTimestamp > audio.Timestamp)
                        {
                            message.Timestamp = lastAudioFrameTimestamp.AddMilliseconds(10);
                        }
                        lastAudioFrameTimestamp = audio.Timestamp;
                        exportWriter.PushAudio(audio);
                    }
                }
            }
            finally
            {
                // The writer is closed only if a keyframe was pushed, and this also happens when
                // an exception is thrown. Without a keyframe, NoDataException is raised after the
                // finally block.
                if (firstFrameTimestamp != DateTime.MinValue)
                    exportWriter.Close();
            }

            if (firstFrameTimestamp == DateTime.MinValue)
                throw new NoDataException("There were no data provided for interval");
        }

        public override void Dispose()
        {
            // The lifetime source is cancelled before it is disposed, so a running export sees
            // cancellation.
            CancelLifetime();
            _lifetimeTokenSource.Dispose();
            base.Dispose();
        }
    }
}
