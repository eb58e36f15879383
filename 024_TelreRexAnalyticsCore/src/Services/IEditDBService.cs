/*
 * Exposes an EditDb event that carries lists of edit events, and a method that creates such an
 * event.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Services;

public interface IEditDBService
{
    event EventHandler<IReadOnlyList<EditDbEvent>> EditDb;
    void CreateEditDBEvent();
}
