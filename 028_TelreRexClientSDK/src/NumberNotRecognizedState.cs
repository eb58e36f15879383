/*
 * Recognition state subclass with an empty body and no overrides of its own.
 */
namespace TelreRex.Client.SDK
{
    public class NumberNotRecognizedState : RecognitionState
    {
    }
}
