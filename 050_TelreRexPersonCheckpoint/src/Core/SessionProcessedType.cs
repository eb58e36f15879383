/*
 * Pairs a checkpoint status with a display name; the name is fixed when the object is constructed.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.PersonCheckpoint.Core;

public class SessionProcessedType : NotifyObject
{
    public SessionProcessedType(PersonCheckpointStatus status)
    {
        Status = status;
        Name = GetName(status);
    }

    public PersonCheckpointStatus Status { get; }
    public string Name { get; }

    /// <summary>
    /// Maps only Processed, NotProcessed and Any; any other value throws
    /// ArgumentOutOfRangeException, so construction fails for it.
    /// </summary>
    private static string GetName(PersonCheckpointStatus status) => status switch
    {
        PersonCheckpointStatus.Processed => "Все обработанные",
        PersonCheckpointStatus.NotProcessed => "Есть необработанные",
        PersonCheckpointStatus.Any => "Любой",
        _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
    };
}
