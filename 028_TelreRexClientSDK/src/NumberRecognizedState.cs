/*
 * Recognition state subclass that inherits everything from RecognitionState and declares nothing.
 */
namespace TelreRex.Client.SDK
{
    public class NumberRecognizedState : RecognitionState
    {
    }
}
