/*
 * Lets channels whose peeked frame is Control or Preview through at once. Any other frame is
 * released only after SetForward or SetBackward has armed a one-shot selector. That selector is
 * then used for a single call. OnNextFrame runs whenever a channel is returned or the armed
 * selector is used.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models;

internal class PauseNextChannelSelector(Action onNextFrame) : NextChannelSelector
{
    private INextChannelSelector? _currentSelector;

    private Action OnNextFrame { get; } = onNextFrame ?? throw new ArgumentNullException(nameof(onNextFrame));
    
    public override Task<ArchiveProcessing?> GetNextAsync(
        IReadOnlyList<ArchiveProcessing> channels,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        var frameSub = channels.FirstOrDefault(
            c =>
            {
                var type = c.TryPeekFrame()?.MessageType;
                return IsControlOrPreview(type);
            });

        if (frameSub != null)
        {
            OnNextFrame();
            return Task.FromResult<ArchiveProcessing?>(frameSub);
        }

        // Taking the selector and clearing it in one atomic step means each SetForward or
        // SetBackward call allows at most one delegated selection.
        var selector = Interlocked.Exchange(ref _currentSelector, null);
        
        if (selector == null)
        {
            // With nothing to deliver, every channel is peeked and null is returned.
            Touch(channels);
            return Task.FromResult<ArchiveProcessing?>(null);
        }

        OnNextFrame();
        
        return selector.GetNextAsync(channels, timeout, cancellationToken);
    }

    public void SetForward()
    {
        Interlocked.Exchange(ref _currentSelector, Forward);
    }

    public void SetBackward()
    {
        Interlocked.Exchange(ref _currentSelector, Backward);
    }

    private static bool IsControlOrPreview(ChannelMessageType? type)
    {
        return type == ChannelMessageType.Control || type == ChannelMessageType.Preview;
    }
}
