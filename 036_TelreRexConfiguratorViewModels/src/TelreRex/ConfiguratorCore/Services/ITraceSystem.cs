/*
 * Collects trace messages into a read-only observable collection that can be cleared.
 */
using System.Collections.ObjectModel;

namespace TelreRex.ConfiguratorCore.Services;

public interface ITraceSystem
{
    void Trace(string message);
    ReadOnlyObservableCollection<string> Messages { get; }

    void Clear();
}
