/*
 * Says where an event originates, with a display description per member; JSON is read and written
 * through TolerantEnumConverter.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum EventSourceType
{
    [Description("Сервер аналитики")] 
    None = 0,
    [Description("Камера")] 
    Camera = 1,
    [Description("Видеосервер")] 
    VideoServer = 2,
}
