using System.Collections.Generic;
using TelreRex.Client.SDK;
using TelreRex.MobileApp.Shared;
using Xunit;

namespace TelreRex.MobileApp.Tests;

public class FramesQueueTests
{
	private sealed class Frame : ChannelMessage
	{
	}

	[Fact]
	public void PastFiftyTheOldestFrameIsDropped()
	{
		using var queue = new FramesQueue("camera");
		var frames = new List<Frame>();
		for (var i = 0; i < 51; i++)
		{
			frames.Add(new Frame());
			queue.PushFrame(frames[i]);
		}

		var read = new List<object>();
		while (queue.Frames.TryRead(out var item))
			read.Add(item);

		Assert.Equal(frames.GetRange(1, 50), read);
		Assert.Same(frames[50], queue.LastMessage);
	}
}
