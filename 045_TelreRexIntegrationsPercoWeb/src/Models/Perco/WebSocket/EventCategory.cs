/*
 * Numbers the categories of WebSocket events from 1 to 9.
 */
namespace TelreRex.Integrations.PercoWeb.Models.Perco.WebSocket;

public enum EventCategory { Device = 1, System = 2, User = 3, Verify = 4, License = 5, Message = 6, Error = 7, Info = 8, Segment = 9 }
