/*
 * Builds subtitles that show the recording's wall-clock time, one cue per second. Each
 * WriteSubtitle call passes a frame timestamp and the export position. When the rounded second
 * changes, the previous second's text is pushed to the ExportContext for the span since the last
 * cue, and Close pushes the final cue.
 */
using TelreRex.Codec.Export;
using System;

namespace TelreRex.Export
{
    internal class SubtitlesWriter
    {
        public SubtitlesWriter(ExportContext context)
        {
            Context = context;
        }

        public ExportContext Context { get; }

        private DateTime _lastTimestamp = DateTime.MinValue;
        private TimeSpan _previousExportTime = TimeSpan.Zero;

        public void WriteSubtitle(DateTime timestamp, TimeSpan exportTime)
        {
            // Example: calls at 10:00:00 (export 0 s) and 10:00:01 (export 1 s) that round to
            // different seconds push the text for 10:00:00, starting at 0 s and lasting 1 s.
            if (_lastTimestamp == DateTime.MinValue)
            {
                _lastTimestamp = timestamp;
            }
            else if (_lastTimestamp.RoundToSeconds() != timestamp.RoundToSeconds())
            {
                AppendSubtitle(timestamp, exportTime);
            }
        }

        public void Close(DateTime finalTimestamp, TimeSpan exportTime)
        {
            AppendSubtitle(finalTimestamp, exportTime);
        }

        private void AppendSubtitle(DateTime timestamp, TimeSpan exportTime)
        {
            var text = Format(_lastTimestamp);
            var timeDelta = exportTime - _previousExportTime;
            Context.PushSubtitle(text, text.Length, _previousExportTime, timeDelta);
            _lastTimestamp = timestamp;
            _previousExportTime = exportTime;
        }

        static string Format(DateTime timestamp)
        {
            return timestamp.ToString("G");
        }

    }
}
