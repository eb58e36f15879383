/*
 * TInput is contravariant, so a processor of a base type can serve a derived one.
 */
namespace TelreRex.Analytics.Core
{
    public interface IMessageProcessor<in TInput>
    {
        void Process(TInput message);
    }
}
