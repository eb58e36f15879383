/*
 * Reads redirected standard input line by line on a background task and passes each line to a
 * lazily resolved ICommandsExecutorManager, which writes to Console.Out. StartListen starts the
 * loop at most once per instance. The outer loop waits one second between passes and reopens
 * standard input after each stream ends. Cancellation through the _lifetime token is the only way
 * the loop ends.
 */
using System.IO;
using Catel.IoC;
using TelreRex.UICommon;

namespace TelreRex.Client.Commands;

internal class StdInCommandsListener : ICommandsListener
{
    public Task ListenTask { get; private set; }
    private readonly Lifetime _lifetime = new ();
    private Lazy<ICommandsExecutorManager> CommandsExecutor { get; }

    public StdInCommandsListener()
    {
        // The manager is resolved on the first line read, not at construction. With
        // PublicationOnly, concurrent first reads may each resolve it, but only one result is
        // kept.
        CommandsExecutor = new Lazy<ICommandsExecutorManager>(() => this.GetDependencyResolver()
            .Resolve<ICommandsExecutorManager>(), LazyThreadSafetyMode.PublicationOnly);
    }
    
    public void StartListen()
    {
        // A repeat call returns early, so a second read loop is never started on the same stream.
        if(ListenTask != null)
            return;
        
        ListenTask = Task.Run(() => ListenAsync(_lifetime.Token), _lifetime.Token);
    }

    private void OnNewLine(string line) 
        => CommandsExecutor.Value.OnNewCommand(line, Console.Out);

    private async Task ListenAsync(CancellationToken cancellationToken)
    {
        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            
            try
            {
                if (Console.IsInputRedirected)
                {
                    using var stream = Console.OpenStandardInput();
                    using var reader = new StreamReader(stream);

                    while (!reader.EndOfStream)
                    {
                        try
                        {
                            // This check runs before every line, so cancellation is noticed
                            // between reads and not only between stream passes.
                            cancellationToken.ThrowIfCancellationRequested();
                            
                            var data = await reader.ReadLineAsync().ConfigureAwait(false);
                            OnNewLine(data);
                        }
                        catch(OperationCanceledException)
                        {
                            // Cancellation is rethrown so the general handler below does not treat
                            // it as a failed line.
                            throw;
                        }
                        catch (Exception)
                        {
                            // A failed read or command waits 100 ms, and then reading goes on
                            // while the stream has not ended.
                            await Task.Delay(100, cancellationToken).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch(OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
            }

            // Reached when input is not redirected, the stream has ended, or opening it failed.
            // The loop tries again after one second.
            await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
        }
    }

    public void Dispose()
    {
        _lifetime.Dispose();
    }
}
