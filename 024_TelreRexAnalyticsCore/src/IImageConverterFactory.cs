/*
 * A factory whose single method returns an IImageConverter.
 */
namespace TelreRex.Analytics.Core
{
    public interface IImageConverterFactory
    {
        IImageConverter CreateImageConverter();
    }
}
