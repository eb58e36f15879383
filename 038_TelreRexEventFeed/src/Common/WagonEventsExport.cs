/*
 * Exports wagon-number events: the supplied async function is handed to the base EventsExport, and
 * output goes through a WagonNumberVisitor created here over the export stream.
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
    public class WagonEventsExport : EventsExport<WagonNumberEventViewModel, WagonNumberVisitor>
    {
        public WagonEventsExport(Func<CancellationToken, Task<IReadOnlyList<WagonNumberEventViewModel>>> getEventsFunc)
            : base(getEventsFunc)
        {}

        protected override WagonNumberVisitor InitializeVisitor(StreamWriter stream)
        {
            var result = new WagonNumberVisitor(stream);
            // The header is written while the visitor is created, so it is already on the stream
            // before the base class gets the visitor.
            result.WriteHeader();
            return result;
        }
    }
}
