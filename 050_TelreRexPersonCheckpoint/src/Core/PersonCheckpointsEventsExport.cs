/*
 * An export specialization that pairs session view models with the semicolon-separated session
 * visitor. The event-loading function is passed straight to the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client;
using TelreRex.Client.ViewModels;

namespace TelreRex.PersonCheckpoint.Core;

public class PersonCheckpointsEventsExport : EventsExport<PersonCheckpointSessionViewModel, PersonCheckpointSessionVisitor>
{
    public PersonCheckpointsEventsExport(Func<CancellationToken, Task<IReadOnlyList<PersonCheckpointSessionViewModel>>> getEventsFunc) : base(getEventsFunc)
    {
    }

    protected override PersonCheckpointSessionVisitor InitializeVisitor(StreamWriter stream)
    {
        var visitor = new PersonCheckpointSessionVisitor(stream);
        // The header is written as soon as the visitor exists, so it comes before any session rows
        // this visitor writes.
        visitor.WriteHeader();

        return visitor;
    }
}
