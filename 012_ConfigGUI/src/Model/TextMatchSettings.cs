/*
 * Defines the choices a text-match trigger can take: contains wildcard, does-not-contain wildcard,
 * regular expression, and a code-not-found option that has no pattern. Each class fixes a Russian
 * Description and a PatternTypeDescription for display, and JsonIgnore keeps both out of JSON.
 * Pattern and Index are the serialized data.
 */
using System;
using ConfigGUI.Services;
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public abstract class TextMatchSettings(string pattern) : IAnalyticsEventTriggerSettings
{
    [JsonIgnore]
    public abstract string Description { get; }

    [JsonIgnore]
    public abstract string PatternTypeDescription { get; }

    public string Pattern { get; set; } = pattern;

    [JsonProperty]
    public int Index { get; }
}

public class ContainsWildcardSettings(string pattern) : TextMatchSettings(pattern)
{
    [JsonIgnore]
    public override string Description { get; } = "cодержит текст";

    [JsonIgnore]
    public override string PatternTypeDescription { get; } = "wildcard";

    /// <summary>
    /// The parameterless constructor starts with an empty pattern, so a blank choice can be built
    /// without arguments.
    /// </summary>
    public ContainsWildcardSettings() : this(string.Empty)
    {
    }
}

public class NotContainsWildcardSettings(string pattern) : TextMatchSettings(pattern)
{
    [JsonIgnore]
    public override string Description { get; } = "не cодержит текст";

    [JsonIgnore]
    public override string PatternTypeDescription { get; } = "wildcard";

    public NotContainsWildcardSettings() : this(string.Empty)
    {
    }
}

public class RegexSettings(string pattern) : TextMatchSettings(pattern)
{
    [JsonIgnore]
    public override string Description { get; } = "соответсвует выражению";

    [JsonIgnore]
    public override string PatternTypeDescription { get; } = "regular expression";

    public RegexSettings() : this(string.Empty)
    {
    }
}

/// <summary>
/// Carries no pattern, only its display text and Index.
/// </summary>
public class NotFoundSettings() : IAnalyticsEventTriggerSettings
{
    [JsonProperty]
    public int Index { get; }

    [JsonIgnore]
    public string Description { get; } = "отсутствует код";
}
