/*
 * Adds an extension that loads code alarm events in two round trips on the same recognizer. The
 * find request yields IDs, and those IDs are then fetched as full events, whose Appearances list
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed.ViewModels;

public static class CodeEventsAssist
{
    /// <summary>
    /// Both calls share the token, so cancellation can stop either step.
    /// </summary>
    public static async Task<IReadOnlyList<CodeAlarmEvent>> GetAlarmEventsAsync(this ICodeRecognition codeRecognition, FindCodeAlarmEventsRequest request, CancellationToken cancellationToken)
    {
        var response = await codeRecognition.FindAlarmEventsAsync(request, cancellationToken);
        var eventRequest = new GetCodeAlarmEventsRequest(response.Ids);
        var eventResponse = await codeRecognition.GetAlarmEventsAsync(eventRequest, cancellationToken);
        return eventResponse.Appearances;
    }
}
