using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// An alarm on recognised codes: the expression over the code groups and channel groups it names.
/// </summary>
public class CodeAlarmCondition : AlarmCondition
{
    public IReadOnlyList<CodesGroup> Codes { get; }

    public CodeAlarmCondition(string id, string name, string description, string expressionString,
        IReadOnlyList<CodesGroup> codes, IReadOnlyList<ChannelsGroup> channels)
        : base(id, name, description, expressionString, channels)
    {
        Codes = codes ?? throw new ArgumentNullException(nameof(codes));
    }

    /// <summary>
    /// A condition the server has not stored yet carries the empty Guid as its id.
    /// </summary>
    public static CodeAlarmCondition Create(string name, string description, string expressionString,
        IReadOnlyList<CodesGroup> codes, IReadOnlyList<ChannelsGroup> channels) =>
        new(Guid.Empty.ToString(), name, description, expressionString, codes, channels);
}
