/*
 * Generic over the name type T, it maps a name to a Type through GetEventType and holds a settable
 * VariableName.
 */
using System;

namespace TelreRex.Analytics.SDK.JsonConverters
{
    public interface IEventObjectCreator<T>
    {
        Type GetEventType(T name);
        string VariableName { get; set; }
    }
}
