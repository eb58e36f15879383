/*
 * Fans frame results out to a fixed set of processors through a TPL Dataflow pipeline. Linked
 * sources feed a bounded inbox, where PopulateAsync wraps each FrameResult in a bus message. The
 * inbox forwards to a broadcast block, which offers each message to one ActionBlock per processor.
 * Every link is kept in a composite disposable, so Dispose detaches them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Core
{
	public class MessageBus : IMessageBus, IDisposable
	{
		public MessageBus(IReadOnlyList<IFrameResultProcessor> consumers, ILogger<IMessageBus> logger)
		{
			if (consumers == null)
				throw new ArgumentNullException(nameof(consumers));
			Logger = logger ?? throw new ArgumentNullException(nameof(logger));
			// Up to 10 frame results can wait here. Several linked sources may offer concurrently,
			// which is why SingleProducerConstrained is false.
			_inbox = new TransformBlock<FrameResult, IBusMessage>(PopulateAsync, new ExecutionDataflowBlockOptions()
			{
				BoundedCapacity = 10,
				SingleProducerConstrained = false
			});
			// The identity clone function hands the same message instance to every consumer rather
			// than a copy.
			_broadcastBlock = new BroadcastBlock<IBusMessage>(x => x, new ExecutionDataflowBlockOptions()
			{
				BoundedCapacity = 1,
				SingleProducerConstrained = true
			});
			// Propagating completion lets the inbox's end flow to the broadcast block and, through
			// the links made in CreateConsumerBlock, on to every consumer block.
			_disposables.Add(
				_inbox.LinkTo(_broadcastBlock, new DataflowLinkOptions {PropagateCompletion = true}));
			_consumers = consumers.ToArray();
			// Consumer block i belongs to processor i; PushMessage and LogFailure rely on this
			// shared index.
			_consumerBlocks = _consumers.Select(CreateConsumerBlock).ToArray();
		}

		protected void PushMessage(IBusMessage message)
		{
			// Bit i is set when consumer i refuses the post, e.g. refusals by consumers 0 and 2
			// give 0b101 = 5.
			var refusals = 0;
			for (var i = 0; i < _consumerBlocks.Length; ++i)
			    if (!_consumerBlocks[i].Post(message))
			        refusals |= 1 << i;
			if (refusals != 0)
				LogFailure(refusals);
		}

		private void LogFailure(int resultVector)
		{
		    // Maps set bits back to processor type names, so a vector of 5 logs the types of
		    // consumers 0 and 2.
		    var consumers = _consumers.Where((c, i) => (resultVector & (1 << i)) != 0)
		        .Select(x => x.GetType().Name);
		    string s = String.Join(", ", consumers);
		    OnWarning($"Message bus dropped message! Consumers: {s}.");
		}

	    protected void OnWarning(string message)
		{
			Logger.LogWarning(message);
		}

		protected void OnError(Exception ex, string message)
		{
			Logger.LogError(ex, message);
		}

		// producer message handlers

		protected virtual Task<IBusMessage> PopulateAsync(FrameResult frameResult)
		{
			// Imaged results become an ImagedBusMessage and any other result a ChannelBusMessage,
			// with the task already completed.
			return Task.FromResult<IBusMessage>(frameResult is ImagedFrameResult imaged
				? new ImagedBusMessage(imaged)
				: new ChannelBusMessage(frameResult));
		}

		// consumer message handlers

		private ITargetBlock<IBusMessage> CreateConsumerBlock(IFrameResultProcessor resultProcessor)
		{
			Action<IBusMessage> processor;
			// Processors that want only processed results get a wrapper that silently skips
			// messages whose IsProcessed is false.
			if (resultProcessor.OnlyProcessedResults)
				processor = m =>
				{
					if (m.IsProcessed)
						resultProcessor.Process(m);
				};
			else
				processor = resultProcessor.Process;

			// Each processor chooses its own queue size through InboundCapacity.
			var block = new ActionBlock<IBusMessage>(
				processor,
				new ExecutionDataflowBlockOptions()
				{
					BoundedCapacity = resultProcessor.InboundCapacity,
					SingleProducerConstrained = true
				});
			_disposables.Add(
				_broadcastBlock.LinkTo(block, new DataflowLinkOptions {PropagateCompletion = true}));
			return block;
		}

		public IDisposable Link(ISourceBlock<FrameResult> sourceBlock)
		{
			// Completion is not propagated, so one source finishing leaves the inbox open for the
			// others.
			return sourceBlock.LinkTo(_inbox, new DataflowLinkOptions {PropagateCompletion = false});
		}

		public Task RunAsync()
		{
			// The task tracks only the inbox, so consumer blocks may still be draining when it
			// ends.
			return _inbox.Completion;
		}

		private ILogger<IMessageBus> Logger { get; }

		private readonly TransformBlock<FrameResult, IBusMessage> _inbox;
		private readonly BroadcastBlock<IBusMessage> _broadcastBlock;
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		private readonly ITargetBlock<IBusMessage>[] _consumerBlocks;
		private readonly IFrameResultProcessor[] _consumers;

		public void Dispose()
		{
			_disposables.Dispose();
		}
	}
}
