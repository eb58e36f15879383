/*
 * Forwards plain log entries from a server's message stream to subscribers as converted log
 * messages, and keeps the server-side log feed open only while someone listens. The public event's
 * accessors manage a private backing event and, under a lock, one subscription token that the
 * first handler creates and the last removal disposes. ServerOnNewServerMessage skips user-action
 * entries, converts the rest, shifts their timestamps and raises the event.
 */
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Utils;
using System;

namespace TelreRex
{
	internal class TelreRexServerLogMessageEventDispatcher : IDisposable
	{
		private DisposableToken<int> _logMessagesSubscription = null;

		private readonly TelreRexServer _server;
		private readonly SessionMessageDispatcher _messageDispatcher;
		private readonly LogEntriesConverter _logEntriesConverter;

		public event Action<TelreRexServer, LogMessage> LogMessage
		{
			add
			{
				// The handler joins the backing event before the lock is taken, so it is already
				// in place when the feed opens.
				LogMessageInternalEvent += value;

				lock (_syncRoot)
				{
					if (_logMessagesSubscription is null)
					{
						// Teardown reverses setup: notifications are unsubscribed before the
						// handler leaves the server event.
						_logMessagesSubscription = new DisposableToken<int>(0,
							_ =>
							{
								_server.NewServerMessage += ServerOnNewServerMessage;

								_messageDispatcher.SubscribeLogNotifications();
							},
							_ =>
							{
								_messageDispatcher.UnsubscribeLogNotifications();

								_server.NewServerMessage -= ServerOnNewServerMessage;
							});
					}
				}
			}
			remove
			{
				LogMessageInternalEvent -= value;

				lock (_syncRoot)
				{
					// Only a removal that leaves no handlers ends the feed, and clearing the field
					// lets a later add build a new token.
					if (LogMessageInternalEvent is null && _logMessagesSubscription is {})
					{
						_logMessagesSubscription.Dispose();
						_logMessagesSubscription = null;
					}
				}
			}
		}

		private event Action<TelreRexServer, LogMessage> LogMessageInternalEvent;

		private readonly object _syncRoot = new object();

		public TelreRexServerLogMessageEventDispatcher([NotNull] TelreRexServer server, [NotNull] SessionMessageDispatcher messageDispatcher)
		{
			_server = server ?? throw new ArgumentNullException(nameof(server));
			_messageDispatcher = messageDispatcher ?? throw new ArgumentNullException(nameof(messageDispatcher));

			_logEntriesConverter = new LogEntriesConverter(_server.Version);
		}

		private void ServerOnNewServerMessage(object sender, TelreRexMessage msg)
		{
			if (msg is LogEntry entry && entry is not IUserActionLogEntry)
			{
				LogMessage logMessage = _logEntriesConverter.Convert(entry, _server.CanSetup);
				// The server offset is added to the stamp, so an offset of two hours moves 10:00
				// to 12:00.
				logMessage.Timestamp += _server.TimeOffset;

				LogMessageInternalEvent?.Invoke(_server, logMessage);
			}
		}

		public void Dispose()
		{
			lock (_syncRoot)
			{
				if (_logMessagesSubscription is {})
				{
					_logMessagesSubscription.Dispose();
					_logMessagesSubscription = null;
				}
			}
		}
	}
}
