/*
 * Exports face events found by a similar-person search. The base is given the function that loads
 * the events, and this override prepares the SimilarFaceDetectedVisitor that writes to the stream,
 * with the searched person named in its header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed
{
    public class SimilarSearchExport : EventsExport<FaceDetectedEventViewModel, SimilarFaceDetectedVisitor> 
    {
        private PersonInfoViewModel Person { get; }
        
        public SimilarSearchExport(PersonInfoViewModel personInfoViewModel, 
            Func<CancellationToken, Task<IReadOnlyList<FaceDetectedEventViewModel>>> getEventsFunc) : 
                base(getEventsFunc)
        {
            Person = personInfoViewModel;
        }

        protected override SimilarFaceDetectedVisitor InitializeVisitor(StreamWriter stream)
        {
            SimilarFaceDetectedVisitor visitor = new SimilarFaceDetectedVisitor(stream);
            // Falls back to Global.Language.UnknownPeople when no person is given or its Readable
            // text is empty or whitespace.
            string person = Person != null && !string.IsNullOrWhiteSpace(Person.Readable)
                                         ? Person.Readable
                                         : Global.Language.UnknownPeople;
            // The header order is a fixed label, the person, an empty separator line, and then the
            // parameterless WriteHeader.
            visitor.WriteHeader("Поиск по персоне:");
            visitor.WriteHeader(person);
            visitor.WriteHeader("");
            visitor.WriteHeader();
            return visitor;
        }
    }
}
