/*
 * Disposable pipeline that is started with RunAsync and stopped with an awaitable ShutdownAsync.
 */
namespace TelreRex.Analytics.Core;

public interface IPipeline : IDisposable
{
    Task RunAsync();
    Task ShutdownAsync();
}
