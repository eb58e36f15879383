/*
 * Exports code events: the supplied async function is handed to the base EventsExport, and output
 * goes through a CodeVisitor created here over the export stream.
 */
using TelreRex.Client;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.Common
{
    public class CodeEventsExport: EventsExport<CodeEventViewModel, CodeVisitor>
    {
        public CodeEventsExport(Func<CancellationToken, Task<IReadOnlyList<CodeEventViewModel>>> getEventsFunc)
            : base(getEventsFunc)
        { }

        protected override CodeVisitor InitializeVisitor(StreamWriter stream)
        {
            var result = new CodeVisitor(stream);
            // The header is written while the visitor is created, so it is already on the stream
            // before the base class gets the visitor.
            result.WriteHeader();
            return result;
        }
    }
}
