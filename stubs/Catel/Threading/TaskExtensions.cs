// Stands in for Catel's Catel.Threading.TaskExtensions.
using System.Threading.Tasks;
namespace Catel.Threading;

public static class TaskExtensions
{
    /// <summary>
    /// Blocks until the task ends and throws its own exception, not an AggregateException.
    /// </summary>
    public static void WaitAndUnwrapException(this Task task) => task.GetAwaiter().GetResult();
}
