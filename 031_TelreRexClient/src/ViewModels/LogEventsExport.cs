using System.IO;
using TelreRex.Client.Localization;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The found log messages as a CSV report: time, source, user and the message's text.
    /// </summary>
    public class LogEventsExport : EventsExport<LogMessageData, LogMessageVisitor>
    {
        public LogEventsExport(Func<CancellationToken, Task<IReadOnlyList<LogMessageData>>> getEventsFunc)
            : base(getEventsFunc)
        {
        }

        protected override LogMessageVisitor InitializeVisitor(StreamWriter stream)
        {
            var result = new LogMessageVisitor(stream);
            result.WriteHeader();
            return result;
        }
    }

    public class LogMessageVisitor : IEventVisitor<LogMessageData>
    {
        private readonly StreamWriter _streamWriter;
        private readonly IEventVisitor _visitor;

        public LogMessageVisitor(StreamWriter streamWriter)
        {
            _streamWriter = streamWriter ?? throw new ArgumentNullException(nameof(streamWriter));
            _visitor = new EventVisitor(this);
        }

        public void WriteHeader()
        {
            // The text's column has no name of its own in the client's strings.
            _streamWriter.WriteLine($"{Global.Language.DateAndTime};{Global.Language.Source};{Global.Language.UserName};");
        }

        public IEventVisitor AsVisitor() => _visitor;

        public void Visit(LogMessageData ev)
        {
            _streamWriter.WriteLine($"{ev.Timestamp};{ev.SourceName};{ev.UserName};{ev.Description}");
        }
    }
}
