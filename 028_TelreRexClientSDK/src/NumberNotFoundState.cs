/*
 * Recognition state subclass that declares no members and adds no behaviour.
 */
namespace TelreRex.Client.SDK
{
    public class NumberNotFoundState : RecognitionState
    {
    }
}
