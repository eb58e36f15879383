/*
 * Lists the active compound-event recognizers and signals when server state changes.
 */
namespace TelreRex.Client.SDK;

using System;
using System.Collections.Generic;

public interface ICompoundEventService
{
    IEnumerable<ICompoundEvents> GetAllActiveRecognizers();

    event EventHandler ServerStateChanged;
}
