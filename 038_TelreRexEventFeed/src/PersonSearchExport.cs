/*
 * Exports face-detection events through the EventsExport base. The constructor hands the
 * event-loading function to the base and stores the person. InitializeVisitor wraps the given
 * StreamWriter in a FaceDetectedVisitor.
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
    public class PersonSearchExport : EventsExport<FaceDetectedEventViewModel, FaceDetectedVisitor>
    {
        private PersonInfoViewModel Person { get; }

        public PersonSearchExport(PersonInfoViewModel personInfoViewModel, 
            Func<CancellationToken, Task<IReadOnlyList<FaceDetectedEventViewModel>>> getEventsFunc) : 
            base(getEventsFunc)
        {
            Person = personInfoViewModel;
        }

        protected override FaceDetectedVisitor InitializeVisitor(StreamWriter stream)
        {
            FaceDetectedVisitor visitor = new FaceDetectedVisitor(stream);
            // The header is written before the visitor is returned, so it comes before anything
            // written through the visitor later.
            visitor.WriteHeader();
            return visitor;
        }                
    }
}
