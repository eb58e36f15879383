/*
 * Forwards user actions from a server's message stream to subscribers as log messages, and keeps
 * the server-side user-action feed open only while someone listens. Subscriptions work as in the
 * log dispatcher: the first added handler creates one token whose setup attaches to the server
 * event and subscribes notifications, and removing the last handler disposes it. Two kinds of
 * message are forwarded: user-action log entries that the converter accepts, and user messages.
 * Both have the server's time offset added before the event fires.
 */
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Utils;
using System;

namespace TelreRex
{
	internal class TelreRexServerUserActionEventDispatcher : IDisposable
	{
		private DisposableToken<int> _userActionSubscription = null;

		private readonly TelreRexServer _server;
		private readonly SessionMessageDispatcher _messageDispatcher;
		private readonly LogEntriesConverter _logEntriesConverter;
		private readonly UserMessageConverter _userMessageConverter;

		public event Action<TelreRexServer, LogMessage> UserAction
		{
			add
			{
				UserActionInternalEvent += value;

				lock (_syncRoot)
				{
					if (_userActionSubscription is null)
					{
						// Teardown reverses setup: notifications are unsubscribed before the
						// handler leaves the server event.
						_userActionSubscription = new DisposableToken<int>(0,
							_ =>
							{
								_server.NewServerMessage += ServerOnNewServerMessage;

								_messageDispatcher.SubscribeUserActionNotifications();
							},
							_ =>
							{
								_messageDispatcher.UnsubscribeUserActionNotifications();

								_server.NewServerMessage -= ServerOnNewServerMessage;
							});
					}
				}
			}
			remove
			{
				UserActionInternalEvent -= value;

				lock (_syncRoot)
				{
					if (UserActionInternalEvent is null && _userActionSubscription is { })
					{
						_userActionSubscription.Dispose();
						_userActionSubscription = null;
					}
				}
			}
		}

		private event Action<TelreRexServer, LogMessage> UserActionInternalEvent;

		private readonly object _syncRoot = new object();

		public TelreRexServerUserActionEventDispatcher([NotNull] TelreRexServer server, [NotNull] SessionMessageDispatcher messageDispatcher)
		{
			_server = server ?? throw new ArgumentNullException(nameof(server));
			_messageDispatcher = messageDispatcher ?? throw new ArgumentNullException(nameof(messageDispatcher));

			_logEntriesConverter = new LogEntriesConverter(_server.Version);
			_userMessageConverter = new UserMessageConverter();
		}

		private void ServerOnNewServerMessage(object sender, TelreRexMessage msg)
		{
			// A user-action entry that TryConvert rejects falls through to the UserMessage check,
			// and a message that matches neither branch is dropped.
			if (msg is IUserActionLogEntry entry && _logEntriesConverter.TryConvert(entry, _server.CanSetup, out LogMessage message))
			{
				message.Timestamp += _server.TimeOffset;

				UserActionInternalEvent?.Invoke(_server, message);
			}
			else if (msg is UserMessage userMsg)
			{
				// Assigns the variable declared by the TryConvert out argument. This converter is
				// built without the server version or setup flag.
				message = _userMessageConverter.ConvertUserMessage(userMsg);
				message.Timestamp += _server.TimeOffset;

				UserActionInternalEvent?.Invoke(_server, message);
			}
		}

		public void Dispose()
		{
			lock (_syncRoot)
			{
				// Dispose ends the feed but leaves handlers in the backing event, so a later add
				// finds the field null and opens the feed again.
				if (_userActionSubscription is { })
				{
					_userActionSubscription.Dispose();
					_userActionSubscription = null;
				}
			}
		}
	}
}
