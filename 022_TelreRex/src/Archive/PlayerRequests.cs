/*
 * Collects binary commands in the order they are added and exposes them as a read-only list.
 * AddDirectionRequest turns each PlayDirection value into one matching direction command. The Stop
 * value goes through TryAddStop, which adds a stop command only when none is queued yet.
 * AddRequest adds without any check, and RemoveFirstStopCommand drops the earliest queued stop so
 * a later Stop can be queued again.
 */
using System.Collections;
using TelreRex.Messaging;

namespace TelreRex.Archive;

internal class PlayerRequests : IReadOnlyList<BinaryCommand>
{
    private readonly List<BinaryCommand> _requests = [];
    public int Count => _requests.Count;
    public BinaryCommand this[int index] => _requests[index];

    public bool HasStopCommand()
    {
        // Matching is by runtime type, so any command deriving from SetStopDirectionCommand also
        // counts as a stop.
        return _requests.OfType<SetStopDirectionCommand>().Any();
    }

    public bool HasRewindCommand()
    {
        return _requests.OfType<RewindArchiveCommand>().Any();
    }

    /// <summary>
    /// Returns false and adds nothing when a stop is already queued. For example, two Stop
    /// directions in a row produce a single stop command.
    /// </summary>
    public bool TryAddStop()
    {
        if (HasStopCommand())
        {
            return false;
        }

        AddRequest(new SetStopDirectionCommand());
        return true;
    }

    public void AddRequest(BinaryCommand request)
    {
        _requests.Add(request);
    }

    public IEnumerator<BinaryCommand> GetEnumerator()
    {
        return _requests.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void AddDirectionRequest(PlayDirection playDirection)
    {
        switch (playDirection)
        {
            case PlayDirection.BackwardContinuous:
                AddRequest(new SetPlayBackwardDirectionCommand());
                break;
            case PlayDirection.ForwardContinuous:
                AddRequest(new SetPlayDirectionCommand());
                break;
            case PlayDirection.Stop:
                // The result of TryAddStop is ignored here, so a repeated Stop is silently
                // skipped.
                TryAddStop();
                break;
            case PlayDirection.ForwardOneFrame:
                AddRequest(new SetForwardOneFrameDirectionCommand());
                break;
            case PlayDirection.BackwardOneFrame:
                AddRequest(new SetBackwardOneFrameDirectionCommand());
                break;
            case PlayDirection.ForwardJump:
                AddRequest(new SetForwardJumpPlayDirectionCommand());
                break;
            case PlayDirection.BackwardJump:
                AddRequest(new SetBackwardJumpPlayDirectionCommand());
                break;
            default:
                // Any value outside the seven handled members, such as an integer cast to
                // PlayDirection, throws.
                throw new ArgumentOutOfRangeException(nameof(playDirection), playDirection, null);
        }
    }

    /// <summary>
    /// Removes only the earliest stop command and leaves any others. When no stop is queued, the
    /// list is unchanged.
    /// </summary>
    public void RemoveFirstStopCommand()
    {
        var stopCommand = _requests.OfType<SetStopDirectionCommand>().FirstOrDefault();
        if (stopCommand != null)
        {
            _requests.Remove(stopCommand);
        }
    }
}
