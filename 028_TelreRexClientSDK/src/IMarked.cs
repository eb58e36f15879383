/*
 * Base for types identified by a Marker, such as channels and GPIO sensors.
 */
namespace TelreRex.Client.SDK;

public interface IMarked
{
    Marker Marker { get; }
}
