/*
 * Job states; Queued is declared first, so it is the default value.
 */
namespace TelreRex.Exporter.Models;

public enum JobStatus
{
    Queued,
    Running,
    Completed,
    Failed,
    Canceled
}
