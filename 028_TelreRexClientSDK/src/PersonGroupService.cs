using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.UICommon;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Сервис для работы с группами из разных серверов. Параметры взятые с одного сервера будут включать в себя объекты со всех серверов
	/// </summary>
	public class PersonGroupService : IPersonGroupService, IDisposable
	{
		/// <summary>
		/// Признак происходящего запроса. Предтоставляет возможность начать ожидание заново (выполняет аннулирование actuation и создания нового)
		/// </summary>
		private Lazy<Task<IReadOnlyList<GroupList>>> _lazy;

		/// <summary>
		/// Сервис распознования
		/// </summary>
		private IFaceRecognitionService FaceRecognitionService { get; }

		private readonly Lifetime _lifetime = new Lifetime();

		private readonly Stopwatch _lastRequest = new Stopwatch();

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="faceRecognitionService">Сервис распознавания</param>
		public PersonGroupService(IFaceRecognitionService faceRecognitionService)
		{
			FaceRecognitionService = faceRecognitionService ?? throw new ArgumentNullException(nameof(faceRecognitionService));
		}

		/// <summary>
		/// The parameter is ignored, and the fetch is tied to the service lifetime so one caller
		/// cannot cancel the shared cached task.
		/// </summary>
		private void ResetLazy(CancellationToken cancellationToken)
		{
			_lazy = new Lazy<Task<IReadOnlyList<GroupList>>>(() => GetAllGroupsInternalAsync(_lifetime.Token));
		}

		private async Task<IReadOnlyList<GroupList>> GetAllGroupsInternalAsync(CancellationToken cancellationToken)
		{
			var recognitions = FaceRecognitionService.GetActiveRecognizers();
			var allGroups = new List<GroupList>();
			// Results are awaited in completion order, so group order follows which server
			// answered first and can differ between calls.
			foreach (var task in recognitions.Select(x => x.GetGroupListAsync(cancellationToken)).InCompletionOrder())
			{
				try
				{
					var groupListResponce = await task.ConfigureAwait(false);
					if (groupListResponce?.Groups != null) allGroups.AddRange(groupListResponce.Groups);
				}
				catch (Exception)
				{
					continue;
				}
			}

			return allGroups;
		}

		/// <summary>
		/// Получить список GroupList со всех серверов
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns>Коллекция групп со всех серверов</returns>
		public Task<IReadOnlyList<GroupList>> GetAllGroupsAsync(CancellationToken cancellationToken)
		{
			try
			{
				// The stopwatch starts on the first call and then measures the age of the cached
				// request.
				if (!_lastRequest.IsRunning) _lastRequest.Start();
				// The shared task is reused for 10 seconds, so a call at 9 s gets the old result
				// and one at 11 s starts a new query to every server.
				if (_lazy == null || _lastRequest.Elapsed > TimeSpan.FromSeconds(10))
				{
					ResetLazy(cancellationToken);
					_lastRequest.Restart();
				}

				// Lazy runs the fetch once, and all callers inside the window share one task,
				// including a task that has already finished.
				return _lazy.Value;
			}
			catch (Exception)
			{
				// On any failure an empty list is returned instead of an exception.
				return Task.FromResult((IReadOnlyList<GroupList>) Array.Empty<GroupList>());
			}
		}

		/// <inheritdoc />
		public void Dispose()
		{
			_lifetime.Dispose();
		}
	}
}
