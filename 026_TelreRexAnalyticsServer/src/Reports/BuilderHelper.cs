/*
 * Turns nullable client-side filter values into IncludeExcludeRule objects for analytics report
 * queries, using the shared converter classes to map client SDK enums to analytics SDK enums. Most
 * builders return null when there is nothing to filter on, so the caller can leave that criterion
 * unset. CreateAgeRule is the exception and always yields a rule.
 */
using TelreRex.Client.SDK;
using TelreRex.Analytics.SDK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.AnalyticsServer.Reports;

internal static class BuilderHelper
{
    /// <summary>
    /// A null or empty list yields no rule. Otherwise every entry is included, and null entries are
    /// replaced through ReplaceNull.
    /// </summary>
    public static IncludeExcludeRule<string>? ConvertToRule(IReadOnlyList<string>? list)
    {
        if (list == null || list.Count == 0)
        {
            return null;
        }

        return new IncludeExcludeRule<string>()
        {
            Include = ReplaceNull(list),
        };
    }

    /// <summary>
    /// Each client RecognitionState is mapped by TypeConverters.Convert. Order and duplicates are
    /// kept as given.
    /// </summary>
    public static IncludeExcludeRule<NumberRecognitionState>? CreateStatusRule(IReadOnlyCollection<RecognitionState>? statuses)
    {
        if (statuses is null || statuses.Count == 0)
        {
            return null;
        }

        return new IncludeExcludeRule<NumberRecognitionState>()
        {
            Include = statuses
                                    .Select(TypeConverters.Convert)
                                    .ToList()
        };
    }

    public static IncludeExcludeRule<string>? ConvertToRule(string? filter)
    {
        // Whitespace-only text such as "  " counts as no filter, the same as null.
        if (string.IsNullOrWhiteSpace(filter))
        {
            return null;
        }

        return new IncludeExcludeRule<string>()
        {
            Include = ReplaceNull(new string[] { filter })
        };
    }

    public static IncludeExcludeRule<MovingDirection>? CreateDirectionsRule(IReadOnlyList<MoveDirection>? moveDirections)
    {
        if (moveDirections is null || moveDirections.Count == 0)
        {
            return null;
        }

        // A list holding a single null direction is treated like an empty list. A null mixed in
        // with other values is not caught here and reaches the converter.
        if (moveDirections.Count == 1 && moveDirections[0] == null)
        {
            return null;
        }

        // GetValueOrDefault turns any direction the converter returns as null into the default
        // MovingDirection instead of dropping it.
        return new IncludeExcludeRule<MovingDirection>()
        {
            Include = moveDirections
                .Select(x => DirectionConverters.Convert(x).GetValueOrDefault())
                .ToList()
        };
    }

    /// <summary>
    /// Every bool? element, including null, is converted to a Maybe value by
    /// TypeConverters.Convert.
    /// </summary>
    public static IncludeExcludeRule<TelreRex.Analytics.SDK.Maybe>? CreateHavingMaskRule(IReadOnlyList<bool?>? hasMask)
    {
        if (hasMask == null || hasMask.Count == 0)
        {
            return null;
        }

        return new IncludeExcludeRule<Maybe>()
        {
            Include = hasMask
                .Select(TypeConverters.Convert)
                .ToList()
        };
    }

    public static IncludeExcludeRule<TelreRex.Analytics.SDK.Gender>? CreateGenderRule(IReadOnlyList<TelreRex.Client.SDK.Gender>? genders)
    {
        if (genders == null || genders.Count == 0)
        {
            return null;
        }

        return new IncludeExcludeRule<TelreRex.Analytics.SDK.Gender>()
        {
            Include = genders.Select(x => GenderConverters.Convert(x)).ToList()
        };
    }

    /// <summary>
    /// Null gives no rule. False selects only NotFound, while true selects both Recognized and
    /// NotRecognized.
    /// </summary>
    public static IncludeExcludeRule<CodeRecognitionState>? ConvertToRule(bool? isFound)
    {
        if (isFound != null)
        {
            if (isFound == false)
            {
                return new IncludeExcludeRule<CodeRecognitionState>()
                {
                    Include = new List<CodeRecognitionState>
                    {
                        CodeRecognitionState.NotFound
                    }
                };
            }

            return new IncludeExcludeRule<CodeRecognitionState>()
            {
                Include = new List<CodeRecognitionState>
                {
                    CodeRecognitionState.Recognized,
                    CodeRecognitionState.NotRecognized
                }
            };
        }

        return null;
    }

    public static IncludeExcludeRule<TelreRex.Analytics.SDK.Emotion>? CreateEmotionRule(IReadOnlyList<TelreRex.Client.SDK.Emotion>? emotions)
    {
        if (emotions is null || emotions.Count == 0)
        {
            return null;
        }

        return new IncludeExcludeRule<TelreRex.Analytics.SDK.Emotion>
        {
            Include = emotions
                .Select(x => EmotionConverters.Convert(x))
                .ToList()
        };
    }

    /// <summary>
    /// ageFrom and ageTo are passed through unchecked, so an inverted range such as 40 to 20 is not
    /// corrected here.
    /// </summary>
    public static IncludeExcludeRule<IntInterval> CreateAgeRule(int ageFrom, int ageTo)
    {
        return new IncludeExcludeRule<IntInterval>()
        {
            Include = new List<IntInterval>()
            {
                new IntInterval(ageFrom, ageTo)
            }
        };
    }

    /// <summary>
    /// Copies into a new array, leaving the input unchanged. A null list gives an empty array. Each
    /// null element becomes Guid.Empty formatted with "N", which is 32 hex digits without hyphens.
    /// </summary>
    public static IReadOnlyList<string> ReplaceNull(IReadOnlyList<string>? list)
    {
        if (list == null)
        {
            return Array.Empty<string>();
        }

        var array = new string[list.Count];
        for (int i = 0; i < list.Count; ++i)
        {
            array[i] = list[i] ?? Guid.Empty.ToString("N");
        }
        return array;
    }
}
