/*
 * Pause gate for async callers: after Suspend, WaitAsync returns one shared pending task until
 * Resume or Dispose completes it. When not suspended, it returns a completed task.
 */
namespace TelreRex.Client.Models;

public class AcceptWaiting:IDisposable
{
    private TaskCompletionSource< bool > _wait = new( TaskCreationOptions.RunContinuationsAsynchronously );
    private bool _isPaused = false;

    private Task WaitingTask => _wait.Task;

    public void Resume()
    {
        _isPaused = false;
        if( _wait.TrySetResult( false ))
        {
            // A fresh source is needed because a completed task cannot be reset.
            _wait = new TaskCompletionSource<bool>( TaskCreationOptions.RunContinuationsAsynchronously );
        }
    }

    public void Suspend()
    {
        _isPaused = true;
    }

    public Task WaitAsync()
    {
        if( !_isPaused )
        {
            return Task.CompletedTask;
        }

        return WaitingTask;
    }

    public void Dispose()
    {
        _wait.TrySetResult( false );
    }
}
