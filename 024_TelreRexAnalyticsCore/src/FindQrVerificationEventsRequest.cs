/*
 * Query for QR verification events by optional time range, channels, sort order and count. It also
 * takes include/exclude rules on recognition states and on string filters. Every filter is
 * nullable and unset after construction.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public class FindQrVerificationEventsRequest : AuthorizedRequest
{
    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public IReadOnlyList<ChannelMarker>? Channels { get; set; }

    public bool? OrderByDescending { get; set; }

    public int? Count { get; set; }

    [CanBeNull]
    public IncludeExcludeRule<CodeRecognitionState>? States { get; set; }

    [CanBeNull]
    public IncludeExcludeRule<string>? Filters { get; set; }

    public FindQrVerificationEventsRequest([NotNull] AuthorizedUser user)
        : base(user)
    {
    }
}
