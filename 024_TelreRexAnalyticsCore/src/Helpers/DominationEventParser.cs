/*
 * Converts a DominationEventDTO into an AggregatedEventDTO and returns null for motion events. The
 * description string is parsed as semicolon-separated key=value pairs into a count, an object
 * class, plate text and a snapshot path. ExtraData supplies the bounding box.
 */
using TelreRex.Analytics.Core.Services;
using System.Drawing;

namespace TelreRex.Analytics.Core.Helpers;
public class DominationEventParser : IDominationEventParser
{
    public AggregatedEventDTO? Parse(DominationEventDTO dto)
    {
        // Exact Type comparison, so a subtype of MotionDetectedEvent is still parsed.
        if (dto.EventType == typeof(MotionDetectedEvent))
            return null;

        var descriptionData = ParseDescription(dto.Description);
        var boundingBox = ParseBoundingBox(dto.ExtraData);
        var generalData = new GeneralData(dto.Timestamp, dto.EventType, boundingBox);

        return new AggregatedEventDTO(generalData, descriptionData);
    }

    private static DescriptionData ParseDescription(string description)
    {
        // Keys are lower-cased, and each value keeps everything after the first '=', so
        // "PlateText=A=B" gives "platetext" → "A=B". A segment with no '=' maps to an empty value.
        // Repeated keys, including ones differing only in case, make ToDictionary throw.
        var entries = description
            .Split(';')
            .ToDictionary(
                r => r.Split('=').FirstOrDefault()?.ToLower() ?? string.Empty,
                r =>
                {
                    var pair = r.Split('=');
                    if (pair.Length == 1)
                        return string.Empty;

                    var value = pair.Skip(1);
                    return string.Join("=", value);
                });

        var peopleCount = 0;
        var objectClass = ObjectClassType.Unclassified;
        // A missing or non-numeric count leaves 0.
        if (entries.TryGetValue("count", out var str) && int.TryParse(str, out var n))
            peopleCount = n;
        entries.TryGetValue("platetext", out var result);
        entries.TryGetValue("snapshotpath", out var snapshotPath);
        if (entries.TryGetValue("objectclass", out var className))
        {
            // Values are not lower-cased, so "Car" falls through to Unclassified.
            objectClass = className switch
            {
                "car" => ObjectClassType.Vehicle,
                "human" => ObjectClassType.Human,
                _ => ObjectClassType.Unclassified,
            };
        }
        // Plate text is upper-cased and becomes "" when absent. The snapshot path stays null when
        // absent.
        return new DescriptionData(peopleCount, objectClass, result?.ToUpper() ?? "", snapshotPath);
    }

    private static RectangleF ParseBoundingBox(object? bb)
    {
        // Anything other than a boxed RectangleF, including null, yields an empty rectangle.
        return bb is RectangleF r ? r : new RectangleF();
    }
}
