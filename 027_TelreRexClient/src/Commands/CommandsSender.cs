/*
 * Client end of the command pipe. Create builds a pipe client on the same name
 * PipeCommandsListener listens on. TryConnect waits up to the given milliseconds and returns a
 * writer over the pipe, and Dispose closes the pipe.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Pipes;

namespace TelreRex.Client.Commands;

public class CommandsSender : IDisposable
{
    private readonly NamedPipeClientStream _pipeClient;

    private CommandsSender(string pipeName)
    {
        _pipeClient = new NamedPipeClientStream(pipeName);
    }

    public bool TryConnect(int connectTimeoutMs, [NotNullWhen(true)] out StreamWriter? streamWriter)
    {
        try
        {
            _pipeClient.Connect(connectTimeoutMs);
            streamWriter = new StreamWriter(_pipeClient);
            return true;
        }
        catch (TimeoutException)
        {
            // Only a timeout becomes false; any other connect failure propagates to the caller.
            streamWriter = null;
            return false;
        }
    }

    public static CommandsSender Create()
    {
        var pipeName = PipeCommandsListener.GetPipeName();
        return new CommandsSender(pipeName);
    }

    public void Dispose()
    {
        _pipeClient.Dispose();
    }
}
