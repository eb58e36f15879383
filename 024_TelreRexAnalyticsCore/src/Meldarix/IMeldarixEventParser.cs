using System.Xml;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Models.Events.Analytics.Meldarix;

/// <summary>
/// Turns one event element of a Meldarix camera's XML event stream into a detection event.
/// </summary>
public interface IMeldarixEventParser : IMeldarixEventParser<XmlElement>
{
}
