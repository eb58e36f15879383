using TelreRex.Analytics.SDK;

namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// An alarm rule's expression as the analytics server parses it: "&amp;", then how the event's
/// objects (codes, cars) relate to the rule's groups, then how its channel relates to the rule's
/// channel groups, e.g. "&amp; intersect !intersect".
/// </summary>
public static class AlarmConditionExpressionBuilder
{
    private const string And = "&";

    private static readonly Dictionary<ObjectsToGroupRelationType, string> Tokens = new()
    {
        [ObjectsToGroupRelationType.ObjectInAnySets] = "intersect",
        [ObjectsToGroupRelationType.ObjectInAllSets] = "ev_inc_cond",
        [ObjectsToGroupRelationType.ObjectNotInAllSets] = "cond_except_ev",
        [ObjectsToGroupRelationType.ObjectNotInAnySets] = "!intersect"
    };

    public static string ToString(ItemRule itemRule, ItemRule channelRule)
        => $"{And} {Tokens[itemRule.Type]} {Tokens[channelRule.Type]}";

    /// <summary>
    /// The rules come back with their relation only; the dialog shows the rule of its own list that
    /// has that relation.
    /// </summary>
    public static bool TryParse(string? expression, out ItemRule itemRule, out ItemRule channelRule)
    {
        itemRule = channelRule = null!;
        var tokens = expression?.Split(' ') ?? [];
        if (tokens.Length < 3 || tokens[0] != And
            || !TryGetType(tokens[1], out var itemType) || !TryGetType(tokens[2], out var channelType))
            return false;

        itemRule = new ItemRule(string.Empty, itemType);
        channelRule = new ItemRule(string.Empty, channelType);
        return true;
    }

    private static bool TryGetType(string token, out ObjectsToGroupRelationType type)
    {
        type = Tokens.FirstOrDefault(t => t.Value == token).Key;
        return Tokens.ContainsValue(token);
    }
}
