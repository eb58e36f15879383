using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// A code with the groups it belongs to.
/// </summary>
public class AlarmCodeDetailed : AlarmCode
{
    public IReadOnlyList<CodesGroup> CodesGroups { get; }

    public AlarmCodeDetailed(string id, string name, string codeValue, string description, IReadOnlyList<CodesGroup> codesGroups)
        : base(id, name, codeValue, description)
    {
        CodesGroups = codesGroups;
    }

    /// <summary>
    /// A new code carries the empty Guid as its id and belongs to no group yet.
    /// </summary>
    public static AlarmCodeDetailed Create(string name, string codeValue, string description) =>
        new(Guid.Empty.ToString(), name, codeValue, description, Array.Empty<CodesGroup>());
}
