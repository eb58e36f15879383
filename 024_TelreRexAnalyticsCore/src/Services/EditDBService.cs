/*
 * Each call to CreateEditDBEvent through the interface raises EditDb with one event stamped with
 * local time; with no subscribers, nothing happens.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Services
{
    public class EditDBService : IEditDBService
    {
        public event EventHandler<IReadOnlyList<EditDbEvent>> EditDb;

        void IEditDBService.CreateEditDBEvent()
        {
            EditDb?.Invoke(this, new[] { new EditDbEvent { Timestamp = DateTime.Now } });
        }
    }
}
