using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// A group of codes with its member codes.
/// </summary>
public class CodesGroupDetailed : CodesGroup
{
    public IReadOnlyList<AlarmCode> Codes { get; }

    public CodesGroupDetailed(string id, string name, string description, IReadOnlyList<AlarmCode> codes)
        : base(id, name, description)
    {
        Codes = codes;
    }

    /// <summary>
    /// A new group carries the empty Guid as its id.
    /// </summary>
    public static CodesGroupDetailed Create(string name, string description, IReadOnlyList<AlarmCode> codes) =>
        new(Guid.Empty.ToString(), name, description, codes);
}
