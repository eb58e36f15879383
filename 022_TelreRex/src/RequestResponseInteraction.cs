/*
 * Bridges server messages to awaitable results without matching requests to responses: each call
 * queues a request and sends its command, and ProcessServerResponse completes every request
 * pending at that moment with one result built by the supplied function. If that function throws,
 * the same exception faults all of those requests instead. Cancellation removes only the canceled
 * request and cancels its task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Messaging;

namespace TelreRex
{
	internal partial class RequestResponseInteraction<TServerResponse, TResult> : IDisposable
	{
		private readonly TelreRexServer _server;
		private readonly Func<TServerResponse, TResult> _createResult;

		private readonly object _syncRoot = new();
		private readonly List<Request> _requests = new();

		public RequestResponseInteraction([NotNull] TelreRexServer server, [NotNull] Func<TServerResponse, TResult> createResult)
		{
			// Both arguments are required; null throws ArgumentNullException before the server
			// subscription is made.
			_server = server ?? throw new ArgumentNullException(nameof(server));
			_createResult = createResult ?? throw new ArgumentNullException(nameof(createResult));

			_server.NewServerMessage += ServerOnNewServerMessage;
		}

		public void Dispose()
		{
			_server.NewServerMessage -= ServerOnNewServerMessage;
		}

		public Task<TResult> SendRequestAsync(ISerializableCommand command, CancellationToken cancellationToken)
		{
			var request = new Request { TaskCompletionSource = new () };

			lock (_syncRoot)
			{
				_requests.Add(request);
				// When the token is already canceled, the callback runs at once inside this lock,
				// which it can re-enter.
				request.CancellationTokenRegistration = cancellationToken.Register(arg =>
				{
					var typedArg = (Request) arg!;

					lock (_syncRoot)
						_requests.Remove(typedArg);

					typedArg.CancellationTokenRegistration.Dispose();
					typedArg.TaskCompletionSource.TrySetCanceled();
				}, request);
			}

			_server.SendRequest(command);

			return request.TaskCompletionSource.Task;
		}

		private void ProcessServerResponse(TServerResponse response)
		{
			Request[] requests;
			lock (_syncRoot)
			{
                // Snapshot and clear under the lock, so a request added after this point waits for
                // the following response.
                requests = _requests.ToArray();
				_requests.Clear();
			}

            TResult result;
            try
            {
                // The result is built once and shared by all the waiting requests.
                result = _createResult(response);
            }
            catch (Exception ex)
            {
                foreach (var request in requests)
                {
                    request.TaskCompletionSource.TrySetException(ex);
                    request.CancellationTokenRegistration.Dispose();
                }

                return;
            }

            foreach (var request in requests)
            {
                request.TaskCompletionSource.TrySetResult(result);
                request.CancellationTokenRegistration.Dispose();
            }
		}

		private class Request
		{
			public TaskCompletionSource<TResult> TaskCompletionSource { get; set; } = null!;
			public CancellationTokenRegistration CancellationTokenRegistration { get; set; }
		}
	}
}
