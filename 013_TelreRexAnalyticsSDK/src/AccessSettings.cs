/*
 * Holds four named groups of string-to-string entries; each map starts empty, so callers can add
 * entries without a null check.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

public class AccessSettings
{
    public Dictionary<string, string> Admins { get; set; } = new();
    public Dictionary<string, string> OperatorsDb { get; set; } = new();
    public Dictionary<string, string> Operators { get; set; } = new();
    public Dictionary<string, string> Users { get; set; } = new();
}
