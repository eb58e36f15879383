/*
 * Base for request/response exchanges whose results are fetched by polling: a request is queued,
 * its command is sent, and while any request is pending a timer resends GetResultCommand at the
 * check interval. Subclasses decide which responses count, which pending request a response
 * belongs to and how the result is built. Requests leave the list through a matching response,
 * through cancellation, or all at once on Dispose or a failed poll; the timer is stopped whenever
 * the list becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;

namespace TelreRex
{
	internal abstract partial class PollBasedRequestResponseInteractionBase<TRequest, TServerResponse, TResult> : IDisposable
		where TRequest : PollBasedRequestResponseInteractionBase<TRequest, TServerResponse, TResult>.IRequest
	{
		public interface IRequest
		{
			TaskCompletionSource<TResult> TaskCompletionSource { get; }
			CancellationTokenRegistration CancellationTokenRegistration { get; set; }
		}
		private readonly object _syncRoot = new ();
		private readonly List<TRequest> _requests = new ();
		protected readonly TelreRexServer _server;
		private readonly TimeSpan _checkInterval;
		private System.Threading.Timer? _timer;

		protected abstract ISerializableCommand GetResultCommand { get; }
		protected abstract bool IsResponseValid(TServerResponse response);
		protected abstract TRequest? FindRequestFor(TServerResponse response, IReadOnlyList<TRequest> requests);
		protected abstract TResult CreateResult(TServerResponse response);

		protected PollBasedRequestResponseInteractionBase(TelreRexServer server, TimeSpan checkInterval)
		{
			_server = server;
			_checkInterval = checkInterval;

			_server.NewServerMessage += ServerOnNewServerMessage;
		}

		public void Dispose()
		{
			_server.NewServerMessage -= ServerOnNewServerMessage;
			DiscardAllRequests(new ObjectDisposedException(GetType().Name));
		}

		protected Task<TResult> SendRequestAsync(TRequest request, ISerializableCommand command, CancellationToken cancellationToken)
		{
			lock (_syncRoot)
			{
				_requests.Add(request);
				// If the token is already canceled, Register runs this callback at once on this
				// thread; the nested lock succeeds because Monitor locks are reentrant.
				request.CancellationTokenRegistration = cancellationToken.Register(arg =>
				{
					var typedArg = (TRequest) arg!;

					lock (_syncRoot)
					{
						_requests.Remove(typedArg);
						CheckTimer();
					}

					typedArg.CancellationTokenRegistration.Dispose();
					typedArg.TaskCompletionSource.TrySetCanceled();
				}, request);

				CheckTimer();
			}

			// The command is sent only after the request is queued, so a fast response can already
			// find it.
			_server.SendRequest(command);

			return request.TaskCompletionSource.Task;
		}

		/// <summary>
		/// Caller must hold _syncRoot; a timer is created only when none exists and disposed once
		/// the list is empty.
		/// </summary>
		private void CheckTimer()
		{
			if (_requests.Count > 0 && _timer == null)
			{
				_timer = new System.Threading.Timer(_ =>
				{
					try
					{
						_server.SendRequest(GetResultCommand);
					}
					catch (Exception ex)
					{
						// A failed poll fails every pending request and stops the timer.
						DiscardAllRequests(ex);
					}
				}, null, _checkInterval, _checkInterval);
			}
			else if (_requests.Count == 0 && _timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}

        private void DiscardAllRequests(Exception ex)
        {
            List<TRequest> requests;
            lock (_syncRoot)
            {
                _timer?.Dispose();
                _timer = null;
                requests = new List<TRequest>(_requests);
                _requests.Clear();
            }

            // Tasks are completed outside the lock, after the list has been emptied;
            // TrySetException leaves tasks that were already canceled as they are.
            foreach (var request in requests)
            {
                request.TaskCompletionSource.TrySetException(ex);
                request.CancellationTokenRegistration.Dispose();
            }
        }

        private void ProcessServerResponse(TServerResponse response)
		{
			if (!IsResponseValid(response))
				return;

			TRequest? request;
			lock (_syncRoot)
			{
				// At most one request is matched per response, and it is removed from the list
				// before its task completes.
				request = FindRequestFor(response, _requests);
				if (request != null)
				{
					_requests.Remove(request);
					CheckTimer();
				}
			}

			if (request != null)
			{
				request.TaskCompletionSource.TrySetResult(CreateResult(response));
				request.CancellationTokenRegistration.Dispose();
			}
		}
	}
}
