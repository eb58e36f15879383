using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Сервисный интерфейс по управлению персонами.
    /// </summary>
    public interface IPersonManagementService
    {
        /// <summary>Получает персону по GUID.</summary>
        ///
        /// <param name="personID">Идентификатор лица.</param>
        /// <param name="cancellationToken">Токен отмены запроса.</param>
        /// <returns>
        ///  Объект свойств лица и индивидуума, связанного с идентификатором <paramref name="personID"/>.
        ///  В исключительных случаях объект не существует и возвращается пустая ссылка.
        /// </returns>
        Task<FaceClassProperties> GetPersonAsync(Guid personID, CancellationToken cancellationToken);

        /// <summary>
        /// Получает всех персон из репозитория.
        /// </summary>
        /// <param name="request">Параметры запроса.</param>
        /// <param name="cancellationToken">Токен отмены запроса.</param>
        /// <returns>
        ///  Список объектов свойств лица и индивидуумов.
        /// </returns>
        Task<IReadOnlyList<FaceClassProperties>> GetAllPersonsAsync(GetAllPersonsRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Получает первые <paramref name="request"/>.Count по метаданным.
        /// </summary>
        /// <param name="request">Параметры запроса.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <returns>Информация по персонам.</returns>
        Task<IReadOnlyList<FaceClassProperties>> GetPersonsAsync(GetPersonsRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Добавляет персону в базу данных.
        /// </summary>
        /// <param name="request">Параметры запроса.</param>
        /// <param name="cancellationToken">Токен отмены запроса.</param>
        /// <returns>GUID добавленного лица.</returns>
        Task<Guid> AddPersonAsync(PersonAddRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Изменяет информацию по лицу в базе данных.
        /// </summary>
        /// <param name="request">Параметры запроса на изменение персоны.</param>
        /// <param name="cancellationToken">Токен отмены запроса.</param>
        Task EditPersonAsync(EditPersonRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет лицо из базы данных (помечается как удаленный).
        /// </summary>
        /// <param name="request">Запрос на удаление лица.</param>
        /// <param name="cancellationToken">Токен отмены запроса.</param>
        Task DeletePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет атрибут "Удалено" с персоны.
        /// </summary>
        /// <param name="request">Запрос на удаление лица.</param>
        /// <param name="cancellationToken">Токен отмены запроса.</param>
        Task RestorePersonAsync(ModifyObjectRequest request, CancellationToken cancellationToken);
    }
}
