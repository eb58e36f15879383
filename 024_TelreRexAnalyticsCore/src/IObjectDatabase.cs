using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface IObjectDatabase : IRecognizerDatabase
    {
        /// <summary>Получает по GUID запрошенной сущности дескриптор лица и связанного индивидуума.</summary>
        /// <param name="personID">Идентификатор, представляющий субъект.</param>
        /// <param name="cancellationToken">Сигнал об отмене.</param>
        ///
        /// <returns>Экземпляр <see cref="T:System.Threading.Tasks.Task" />. Он возвращает постоянный список дескрипторов и связанных с ними идентификаторов.</returns>
        Task<FaceClassProperties> GetPersonAsync(Guid personID, CancellationToken cancellationToken);

        /// <summary>Добавляет новое описание лица в базу лиц.</summary>
        /// <param name="request">Дескриптор лица.</param>
        /// <param name="cancellationToken">Сигнал об отмене.</param>
        ///
        /// <returns>
        /// Как код состояния <see cref="T:System.Guid" />, он присваивает GUID добавленной записи. Нулевой GUID (Guid.Empty) обозначает недействительный аргумент.
        /// </returns>
        Task<Guid> AddPersonAsync(IdentifiedPersonAddRequest request, CancellationToken cancellationToken);

        /// <summary>Удаляет дескриптор из базы данных с заданным GUID.</summary>
        /// <param name="request">Запрос.</param>
        /// <param name="cancellationToken">Сигнал об отмене.</param>
        ///
        /// <returns>Экземпляр <see cref="T:System.Threading.Tasks.Task" />.</returns>
        Task DeletePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Removes the deleted mark from a person, reversing DeletePersonAsync.
        /// </summary>
        Task RestorePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken);

        /// <summary>Обновляет существующее описание лица в базе дескрипторов.</summary>
        /// <param name="request">Запрос.</param>
        /// <param name="cancellationToken">Сигнал об отмене.</param>
        ///
        /// <returns>Экземпляр <see cref="T:System.Threading.Tasks.Task" />.</returns>
        Task EditPersonAsync(EditPersonRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Changes a recognition in a stored appearance.
        /// </summary>
        Task EditRecognitionAsync(ModifyAppearanceRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Changes face attributes in a stored appearance.
        /// </summary>
        Task EditFaceAttributesAsync(ModifyAttributesRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Changes the state of the groups given in the request.
        /// </summary>
        Task UpdateGroupListAsync(UpdateGroupsRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Returns trace ids only; traces are loaded with GetFaceTracesAsync.
        /// </summary>
        Task<IReadOnlyList<Guid>> FindFaceTracesAsync(FindFacesRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Loads face traces for the request.
        /// </summary>
        Task<IReadOnlyList<ObjectAppearance>> GetFaceTracesAsync(GetFaceTracesRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the appearance history for the request.
        /// </summary>
        Task<IReadOnlyList<HistoryAppearance>> GetHistoryAsync(HistoryRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the match properties stored for one trace.
        /// </summary>
        Task<IReadOnlyList<MatchProperties>> GetMatchPropertiesAsync(Guid traceID, CancellationToken cancellationToken);
        /// <summary>
        /// Synchronous query for identifications between start and end.
        /// </summary>
        StorageResult<IdentifiedObject> GetIdentifications(DateTime start, DateTime end);
        /// <summary>
        /// Returns all person groups.
        /// </summary>
        Task<IReadOnlyList<PersonGroup>> GetAllGroupsAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Returns all persons for the request.
        /// </summary>
        Task<IReadOnlyList<FaceClassProperties>> GetAllPersonsAsync(GetAllPersonsRequest request, CancellationToken cancellationToken);
        /// <summary>
        /// Returns the latest face events.
        /// </summary>
        Task<IReadOnlyList<ObjectAppearance>> GetRecentFaceEventsAsync(RecentEventsRequest request, CancellationToken cancellationToken);
        /// <summary>
        /// Clears all stored face data; this cannot be undone through this interface.
        /// </summary>
        Task ClearFaceDataAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Returns persons selected by the request metadata.
        /// </summary>
        Task<IReadOnlyList<FaceClassProperties>> GetPersonsAsync(GetPersonsRequest request, CancellationToken cancellationToken);
        /// <summary>
        /// Deletes one trace by its identifier.
        /// </summary>
        Task DeleteTraceAsync(Guid traceID, CancellationToken cancellationToken);
        /// <summary>
        /// Returns trace information for one person, for the unique person report.
        /// </summary>
        Task<IReadOnlyList<TraceInfo>> GetEventInfosAsync(UniquePersonRequest request, CancellationToken cancellationToken);
    }
}
