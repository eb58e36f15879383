/*
 * Runs queued commands one at a time on a background task. Any number of callers may enqueue into
 * an unbounded channel that has a single reader. StartExecution must be called once, and the loop
 * stops when its token is cancelled. Enqueueing a new command first disposes the Lifetime of the
 * command currently executing, whose token that command received. Exceptions from commands are
 * swallowed, so one failing command does not stop the loop.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using TelreRex.UICommon;

namespace TelreRex.Client.Models;

public class QueueCommandsExecutor
{
    private readonly Channel<IQueueCommand> _commands = Channel.CreateUnbounded<IQueueCommand>(
        new UnboundedChannelOptions
        {
            AllowSynchronousContinuations = false,
            SingleWriter = false,
            SingleReader = true
        });

    private Task? _workTask;
    private Lifetime? _executingCommandLifetime;

    public void StartExecution(CancellationToken cancellationToken)
    {
        // _workTask is never reset, so any second call throws, even after the loop has ended.
        if (_workTask != null)
        {
#pragma warning disable CA2201
            throw new InvalidOperationException("Already running!");
#pragma warning restore CA2201
        }
            
        _workTask = Task.Run(() => ExecutionAsync(cancellationToken), cancellationToken);
    }

    public void EnqueueCommand(IQueueCommand command)
    {
        // Runs before the write, so the running command's Lifetime is disposed before the new
        // command is queued.
        _executingCommandLifetime?.Dispose();
        
        // We won't await a completion of a command
        _commands.Writer.TryWrite(command);
    }
    
    private async Task ExecutionAsync(CancellationToken cancellationToken)
    {
        // Cancellation while waiting for a command ends the loop. Cancellation during a command is
        // caught below, and the check here then ends the loop.
        while (!cancellationToken.IsCancellationRequested)
        {
            IQueueCommand command;

            try
            {
                command = await _commands.Reader.ReadAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Stop the thread
                return;
            }

            try
            {
                // Storing the Lifetime in the field lets EnqueueCommand reach it. The using
                // statement disposes it when the command finishes.
                using var lifetime = _executingCommandLifetime = new Lifetime(cancellationToken);
                
                await command.ExecuteAsync(
                    _executingCommandLifetime.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Continue the thread
            }
            catch (Exception)
            {
                // Continue the thread
            }
        }
    }
}
