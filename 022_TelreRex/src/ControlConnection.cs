/*
 * Defines a control connection that starts keep-alive once connected. It also defines a secondary
 * connection that gets its transport from a caller-supplied factory and raises received messages
 * as an event. The rest are exception and event-argument types for connection limits and
 * disconnects.
 */
using System.Net;
using JetBrains.Annotations;

namespace TelreRex;

public abstract class ControlConnection : ConnectionBase
{
    protected ControlConnection()
    { 
    }

    public override async Task ConnectAsync(CancellationToken cancellationToken)
    {
        await base.ConnectAsync(cancellationToken).ConfigureAwait(false);
        // Keep-alive starts only after the base connect completes without throwing; if
        // base.ConnectAsync fails or is cancelled, DoKeepAlive is never reached.
        DoKeepAlive();
    }
}

internal class SecondaryControlConnection : ControlConnection
{
    /// <summary>
    /// Factory called with this instance each time CreateTransport runs, so it can read Host and
    /// Port when building the transport.
    /// </summary>
    private readonly Func<SecondaryControlConnection, ITransport> _createTransport;

    public string Host
    {
        get;
    }

    public ushort Port
    {
        get;
    }

    private NetworkCredential Credential
    {
        get;
    }
    
    /// <summary>
    /// Host and credential are checked for null here, but createTransport is stored as given.
    /// </summary>
    public SecondaryControlConnection([NotNull] string host, ushort port, [NotNull] NetworkCredential credential, Func<SecondaryControlConnection, ITransport> createTransport)
    {
        Host = host ?? throw new System.ArgumentNullException(nameof(host));
        Port = port;
        Credential = credential ?? throw new System.ArgumentNullException(nameof(credential));

        _createTransport = createTransport;
    }

    internal override ITransport CreateTransport()
    {
        return _createTransport(this);
    }

    internal override NetworkCredential GetCredential()
    {
        return Credential;
    }

    internal override void OnNewMessage(TelreRexMessage message)
    {
        // Handlers run synchronously on the calling thread; with no subscribers the message is
        // simply not delivered anywhere.
        NewMessage?.Invoke(this, message);
    }

    public event EventHandler<TelreRexMessage> NewMessage;
}

[Serializable]
public class ConnectionLimitException : Exception
{
    /// <summary>
    /// Chains to the message constructor with a fixed default text.
    /// </summary>
    public ConnectionLimitException()
        : this("No more connection slots!")
    {
    }

    public ConnectionLimitException(string message)
        : base(message)
    {
    }

    public ConnectionLimitException(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected ConnectionLimitException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}

public class DisconnectedEventArgs : EventArgs
{
    public CloseReason Reason { get; }

    [CanBeNull]
    public Exception Exception { get; }

    /// <summary>
    /// For a close with a known reason and no exception attached.
    /// </summary>
    public DisconnectedEventArgs(CloseReason reason)
    {
        Reason = reason;
        Exception = null;
    }

    /// <summary>
    /// Every exception-based disconnect is reported as CloseReason.InternalError, whatever the
    /// exception type.
    /// </summary>
    public DisconnectedEventArgs([NotNull] Exception ex)
    {
        Reason = CloseReason.InternalError;
        Exception = ex;
    }
}

public class EnterpriseUnavailableException : Exception
{
    public EnterpriseUnavailableException()
    { 
    }
}
