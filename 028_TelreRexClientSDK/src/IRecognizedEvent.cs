/*
 * An event with settable recognized text.
 */
namespace TelreRex.Client.SDK;

public interface IRecognizedEvent
{
    string Text { get; set; }
}
