/*
 * Fetches the automation user events (macros) of a server, in a blocking form and in an awaitable
 * form. Both return an empty list instead of failing when the server or its Automation is null or
 * when the request throws.
 */
namespace TelreRex.ClientCore.Helpers;

using TelreRex.Client.SDK;
using System.Threading;

public static class AutomationHelper
{
    /// <summary>
    /// Blocks the calling thread for up to 10 seconds. A timeout cancels the token, and that
    /// exception falls into the catch, so a slow server yields an empty list rather than hanging.
    /// </summary>
    public static IReadOnlyList<IAutomationUserEvent> GetMacrosListSafeAndWithUIThreadBlocking(this IServer server)
    {
        var automation = server?.Automation;
        if (automation == null)
        {
            return Array.Empty<IAutomationUserEvent>();
        }
        using var loadMacrosCancel = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        try
        {
            // Note: Straight async/await here cause stack overflow.
            return automation.GetAllUserEventsAsync(loadMacrosCancel.Token).GetAwaiter().GetResult();
        }
        catch (Exception)
        {
            return Array.Empty<IAutomationUserEvent>();
        }
    }

    /// <summary>
    /// Uses the caller's token instead of a fixed timeout, so cancellation also ends in an empty
    /// list.
    /// </summary>
    public static async Task<IReadOnlyList<IAutomationUserEvent>> GetMacrosListSafeAndWithUIThreadBlockingAsync(this IServer server, CancellationToken cancellationToken)
    {
        var automation = server?.Automation;
        if (automation == null)
        {
            return await Task.FromResult(Array.Empty<IAutomationUserEvent>());
        }
        try
        {
            return await automation.GetAllUserEventsAsync(cancellationToken);
        }
        catch (Exception)
        {
            return Array.Empty<IAutomationUserEvent>();
        }
    }
}
