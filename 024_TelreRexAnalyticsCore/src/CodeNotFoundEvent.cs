/*
 * Marker event type for a code that was not found; it adds nothing.
 */
using System.Xml.Serialization;

namespace TelreRex.Analytics.Core
{
    #region Service

    public class CodeNotFoundEvent : CodeRecognitionEvent
    {
    }

    #endregion
}
