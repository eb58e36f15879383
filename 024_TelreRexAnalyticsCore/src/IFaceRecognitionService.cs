using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>Представляет механизм распознавания лиц.</summary>
    public interface IFaceRecognitionService : IPersonManagementService, IPersonGroupManagementService
    {
        /// <summary>Распознает человека по дескриптору лица.</summary>
        /// <param name="identification">Входной объект, содержащий вычисленные параметры лиц для распознавания.</param>
        ///
        /// <returns>Постоянный список совпадений, отсортированных по степени сходства.</returns>
        FaceRecognitionResult Recognize(FaceIdentificationProperties identification);

        /// <summary>Получает сохраненные параметры идентификации лица.</summary>
        ///
        /// <returns>
        /// Постоянный список дескрипторов лица и соответствующих GUID's.
        /// </returns>
        Task<IReadOnlyList<Guid>> FindTracesAsync(FindFacesRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Loads face traces, usually by ids from FindTracesAsync.
        /// </summary>
        Task<IReadOnlyList<ObjectAppearance>> GetTracesAsync(GetFaceTracesRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the appearance history for the request.
        /// </summary>
        Task<IReadOnlyList<HistoryAppearance>> GetHistoryAsync(HistoryRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the latest face events.
        /// </summary>
        Task<IReadOnlyList<ObjectAppearance>> GetRecentFaceEventsAsync(RecentEventsRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Searches for similar persons by an existing trace; the overload below searches by photo.
        /// </summary>
        Task<IReadOnlyList<Guid>> FindSimilarPersonsAsync(SearchByTraceRequest request, CancellationToken cancellationToken);

        /// <summary>Поиск похожего человека по указанным кадрам по фото.</summary>
        ///
        /// <returns>
        /// Постоянный список совпавших распознаваний лиц.
        /// </returns>
        Task<IReadOnlyList<Guid>> FindSimilarPersonsAsync(SearchByPhotoRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Identifies a person from a photo.
        /// </summary>
        Task<IdentifiedFace> IdentPersonAsync(SearchByPhotoRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Changes a recognition in a stored appearance.
        /// </summary>
        Task EditRecognitionAsync(ModifyAppearanceRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Changes the face attributes of a stored appearance.
        /// </summary>
        Task EditFaceAttributesAsync(ModifyAttributesRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes one trace by its identifier.
        /// </summary>
        Task DeleteTraceAsync(Guid traceID, CancellationToken cancellationToken);

        /// <summary>
        /// Проверяет то, сколько раз человек появлялся в разных камерах за разное время
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <param name="cancellationToken">Токен отмены запроса.</param>
        /// <returns>Информация по трейсам для человека.</returns>
        Task<IReadOnlyList<TraceInfo>> ReportUniquePersonAsync(UniquePersonRequest request, CancellationToken cancellationToken);
    }
}
