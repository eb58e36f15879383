/*
 * Bridges the SDK server's LogMessage and UserAction events to one LogMessage event, converting
 * each message with LogEntriesConverter and raising it with the DominationServer as sender. The
 * SDK subscription exists only while a handler is attached and Impl is set: handler changes,
 * OnConnect and OnCloseConnection create or drop it under _syncRoot.
 */
using TelreRex.Client.SDK;
using TelreRex.Common;
using TelreRex.Messaging;
using LogMessage = TelreRex.Client.SDK.LogMessage;

namespace TelreRex.IntegrationV1;

internal class DominationServerLogMessageEventDispatcher
{
    private readonly object _syncRoot = new object();
    /// <summary>
    /// Null whenever no SDK subscription is active; it is checked so the dispatcher never
    /// subscribes twice.
    /// </summary>
    private DisposableToken<TelreRexServer> _logMessageSubscription;
    private readonly DominationServer _server;
    private readonly LogEntriesConverter _logEntriesConverter;

    private event EventHandler<LogMessage> LogMessageInternalEvent;

    public event EventHandler<LogMessage> LogMessage
    {
        add
        {
            LogMessageInternalEvent += value;
            lock (_syncRoot)
            {
                CheckLogMessagesSubscriptionIsCreated();
            }
        }
        remove
        {
            LogMessageInternalEvent -= value;
            lock (_syncRoot)
            {
                // The SDK subscription is dropped only when the last handler is removed.
                if (LogMessageInternalEvent == null)
                {
                    CheckLogMessagesSubscriptionIsDisposed();
                }
            }
        }
    }

    public DominationServerLogMessageEventDispatcher(DominationServer server)
    {
        _server = server ?? throw new ArgumentNullException(nameof(server));
        _logEntriesConverter = new LogEntriesConverter(_server.Marker);
    }

    /// <summary>
    /// Called after connecting, to cover handlers that were attached while Impl was still null.
    /// </summary>
    public void OnConnect()
    {
        lock (_syncRoot)
        {
            if (LogMessageInternalEvent != null)
            {
                CheckLogMessagesSubscriptionIsCreated();
            }
        }
    }

    public void OnCloseConnection()
    {
        lock (_syncRoot)
        {
            CheckLogMessagesSubscriptionIsDisposed();
        }
    }

    private void CheckLogMessagesSubscriptionIsCreated()
    {
        var connection = _server.Impl;
        // Does nothing when already subscribed or when there is no connection yet; OnConnect
        // retries later.
        if (_logMessageSubscription != null || connection == null)
        {
            return;
        }

        _logMessageSubscription = new DisposableToken<TelreRexServer>(connection,
            token =>
            {
                token.Instance.LogMessage += TelreRexServer_LogMessage;
                token.Instance.UserAction += TelreRexServer_LogMessage;
            },
            token =>
            {
                token.Instance.LogMessage -= TelreRexServer_LogMessage;
                token.Instance.UserAction -= TelreRexServer_LogMessage;
            });
    }

    private void CheckLogMessagesSubscriptionIsDisposed()
    {
        if (_logMessageSubscription != null)
        {
            _logMessageSubscription.Dispose();
            _logMessageSubscription = null;
        }
    }

    /// <summary>
    /// Both SDK events arrive here; nothing is raised when no handler is attached.
    /// </summary>
    private void TelreRexServer_LogMessage(object sender, TelreRex.Messaging.LogMessage msg)
    {
        LogMessageInternalEvent?.Invoke(_server, _logEntriesConverter.Convert(msg));
    }
}
