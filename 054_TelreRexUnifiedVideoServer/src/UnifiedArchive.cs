/*
 * Gives a server an archive object that offers nothing to read. Log access is off, and the archive
 * subscription receives only the server marker. Both event receivers are stubs that report
 * themselves as ended and yield no events and no days. The system and analytics receivers share
 * one generic base, so they behave identically.
 */
using TelreRex.Client.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.UnifiedVideoServer
{
    public class UnifiedArchive : NotifyObject, IServerArchive
    {
        /// <summary>
        /// Предоставляет доступ к активному серверу
        /// </summary>
        public UnifiedVideoServer Server { get; }

        /// <summary>
        /// Разрешает просмотр информации о сохранённых файлах
        /// </summary>
        public bool HasLogAccess
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Получает маркер сервера
        /// </summary>
        public Marker ServerMarker
        {
            get
            {
                // The marker is read through the server on every call, so it follows the server's
                // current marker rather than a copy taken at construction.
                return Server.Marker;
            }
        }

        public UnifiedArchive(UnifiedVideoServer server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
        }

        public IArchiveInteraction CreateSubscription(IBackupChannelService backupChannelService,
            IServerProvider serverProvider, bool isExport)
        {
            // The backup service, server provider and export flag are not passed on. Only the
            // marker reaches the interaction, so export and normal viewing get the same kind of
            // object.
            return new UnifiedArchiveInteraction(ServerMarker);
        }

        public IArchiveEventsReceiver<LogMessage> CreateSystemEventsReceiver()
        {
            return new StubSystemReceiver();
        }

        public IArchiveEventsReceiver<AnalyticsEvent> CreateAnalyticsEventsReceiver()
        {
            return new StubAnalyticsReceiver();
        }

        #region Nested Types

        private class StubAnalyticsReceiver : StubArchiveEventsReceiver<AnalyticsEvent>
        {
        }

        private class StubSystemReceiver : StubArchiveEventsReceiver<LogMessage>
        {
        }

        /// <summary>
        /// Holds no state and no resources, so Pause, Resume and Dispose have nothing to do.
        /// </summary>
        private class StubArchiveEventsReceiver<T> : IArchiveEventsReceiver<T>
        {
            #region Implementation of IArchiveSession

            public bool IsEnded
            {
                get
                {
                    // The session counts as ended from the start, so there is nothing left to wait
                    // for.
                    return true;
                }
            }

            #endregion
            #region Implementation of IArchiveEventsReceiver<T>

            public IAsyncEnumerable<T> GetEventsAsync(LogQuery logQuery, IArchiveEventsReceiverReporter reporter,
                CancellationToken cancellationToken)
            {
                // The log query is ignored, and the returned sequence completes without items for
                // any range.
                return AsyncEnumerable.Empty<T>();
            }

            public Task<IReadOnlyList<DateTime>> GetAvailableDaysAsync(LogQuery logQuery,
                IArchiveEventsReceiverReporter reporter, CancellationToken cancellationToken)
            {
                // The log query is ignored, and the empty array means no day has data for the
                // calendar.
                return Task.FromResult<IReadOnlyList<DateTime>>(new DateTime[0]);
            }

            /// <summary>
            /// Асинхронно возвращает список дней, за которые есть данные на сервере для всех камер.
            /// Требуется для отображения в календаре.
            /// </summary>
            /// <param name="cancellationToken"></param>
            /// <returns></returns>
            public Task<IReadOnlyList<DateTime>> GetAvailableDaysAsync(CancellationToken cancellationToken)
            {
                // Like the overload above, this returns no days regardless of the camera set.
                return Task.FromResult<IReadOnlyList<DateTime>>(new DateTime[0]);
            }

            public void Pause()
            {
            }

            public void Resume()
            {
            }

            #endregion
            #region Implementation of IDisposable

            public void Dispose()
            {
            }

            #endregion
        }

        #endregion
    }
}
