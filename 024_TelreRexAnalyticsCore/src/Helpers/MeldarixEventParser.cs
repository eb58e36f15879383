/*
 * Turns one XML event element in ONVIF tt:SimpleItem form into an AggregatedEventDTO with a
 * timestamp, an event type, a bounding rectangle and a description, or returns null. Parse copies
 * the element into a fresh document and reads every SimpleItem name and value pair into locals. It
 * then looks up the numeric event type in the injected dictionary, and only a known type produces
 * a result. ParseObjectClass maps the object class text to ObjectClassType.
 */
using System.Drawing;
using System.Globalization;
using TelreRex.Models.Events.Analytics.Meldarix;
using TelreRex.Analytics.Core.Services;
using System;
using System.Xml;


namespace TelreRex.Analytics.Core.Helpers;

public class MeldarixEventParser : IMeldarixEventParser, IMeldarixEventParser<XmlElement>
{
    /// <summary>
    /// Maps numeric EventType values to event types. An id missing from it makes Parse return null.
    /// </summary>
    private readonly IDominationEventsTypeDictionary _eventsDictionary;

    public MeldarixEventParser(IDominationEventsTypeDictionary eventsDictionary)
    {
        _eventsDictionary = eventsDictionary;
    }

    public AggregatedEventDTO? Parse(XmlElement element)
    {
        // Importing into a new document makes the element its root, so the XPath below and
        // DocumentElement see only this element's subtree.
        var doc = new System.Xml.XmlDocument();
        doc.AppendChild(doc.ImportNode(element, true));

        var nsMgr = new System.Xml.XmlNamespaceManager(doc.NameTable);
        // The tt prefix is bound to the ONVIF schema namespace. Items in any other namespace are
        // not matched by the XPath.
        nsMgr.AddNamespace("tt", "http://www.onvif.org/ver10/schema");

        var rootNode = doc.DocumentElement ?? doc.FirstChild;
        var timestampAttr = rootNode?.Attributes["UtcTime"];
        var simpleItems = doc.SelectNodes("//tt:Data/tt:SimpleItem", nsMgr);

        // These defaults stay when an item is absent or fails to parse: coordinates 0, count -1,
        // event type -1 and empty texts.
        float x = 0, y = 0, w = 0, h = 0;
        string objectClass = string.Empty;
        int eventTypeId = -1;
        int count = -1;
        string plate = "";
        string snapshotPath = "";

        if (simpleItems != null)
        {
            foreach (System.Xml.XmlNode item in simpleItems)
            {
                string? itemName = item.Attributes["Name"]?.Value;
                string? itemValue = item.Attributes["Value"]?.Value;

                // A when guard that fails matches no case, so an unparsable value such as X="abc"
                // is ignored. A repeated name overwrites the earlier value.
                switch (itemName)
                {
                    case "X" when float.TryParse(itemValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var xVal):
                        x = xVal;
                        break;
                    case "Y" when float.TryParse(itemValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var yVal):
                        y = yVal;
                        break;
                    case "W" when float.TryParse(itemValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var wVal):
                        w = wVal;
                        break;
                    case "H" when float.TryParse(itemValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var hVal):
                        h = hVal;
                        break;
                    case "ObjectClass":
                        objectClass = itemValue!;
                        break;
                    case "EventType" when int.TryParse(itemValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var typeId):
                        eventTypeId = typeId;
                        break;
                    case "Count" when int.TryParse(itemValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var cnt):
                        count = cnt;
                        break;
                    case "PlateText":
                        if (!string.IsNullOrWhiteSpace(itemValue)) plate = itemValue;
                        break;
                    case "SnapshotPath":
                        if (!string.IsNullOrWhiteSpace(itemValue)) snapshotPath = itemValue;
                        break;
                    // Any item named IsMotion discards the whole event, whatever its value.
                    case "IsMotion":
                        return null;
                }
            }
        }

        if (_eventsDictionary.TryGetValue(eventTypeId, out var eventType))
        {
            // Falls back to the local current time when UtcTime is missing or unparsable.
            // DateTime.TryParse uses the current culture.
            DateTime timestamp = DateTime.Now;
            if (timestampAttr != null && DateTime.TryParse(timestampAttr.Value, out var parsedTime))
                timestamp = parsedTime;

            var objClass = ParseObjectClass(objectClass!);
            return new AggregatedEventDTO(new GeneralData(timestamp, eventType, new RectangleF(x, y, w, h)), new DescriptionData(count, objClass, plate, snapshotPath));
        }

        return null;
    }

    /// <summary>
    /// Lowercases invariantly before matching, so "Car" and "CAR" both give Vehicle. Null, empty or
    /// unknown text gives Unclassified.
    /// </summary>
    private static ObjectClassType ParseObjectClass(string objectClass) =>

        (objectClass ?? string.Empty).ToLowerInvariant() switch
        {
            "human" => ObjectClassType.Human,
            "car" => ObjectClassType.Vehicle,
            "motobike" => ObjectClassType.Motobike,
            "bicycle" => ObjectClassType.Bicycle,
            "bus" => ObjectClassType.Bus,
            "train" => ObjectClassType.Train,
            "pet" => ObjectClassType.Pet,
            "bird" => ObjectClassType.Bird,
            "stock" => ObjectClassType.Stock,
            "airplane" => ObjectClassType.Airplane,
            "weapon" => ObjectClassType.Weapon,
            "plate" => ObjectClassType.Plate,
            "skeleton" => ObjectClassType.Skeleton,
            "skeletonface" => ObjectClassType.SkeletonFace,
            "skeletonhand" => ObjectClassType.SkeletonHand,
            _ => ObjectClassType.Unclassified
        };
}
