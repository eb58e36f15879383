/*
 * A disposable bus: Link takes FrameResult source blocks, and RunAsync returns a Task.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace TelreRex.Analytics.Core
{
    public interface IMessageBus : IDisposable
    {
        IDisposable Link(ISourceBlock<FrameResult> sourceBlock);

        Task RunAsync();
    }
}
