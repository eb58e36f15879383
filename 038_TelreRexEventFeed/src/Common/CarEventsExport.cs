/*
 * Exports car-number events: the supplied async function is handed to the base EventsExport, and
 * output goes through a CarNumberVisitor created here over the export stream.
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
    public class CarEventsExport: EventsExport<CarNumberEventViewModel, CarNumberVisitor>
    {
        public CarEventsExport(Func<CancellationToken, Task<IReadOnlyList<CarNumberEventViewModel>>> getEventsFunc)
            : base(getEventsFunc)
        { }

        protected override CarNumberVisitor InitializeVisitor(StreamWriter stream)
        {
            var result = new CarNumberVisitor(stream);
            // The header is written while the visitor is created, so it is already on the stream
            // before the base class gets the visitor.
            result.WriteHeader();
            return result;
        }
    }
}
