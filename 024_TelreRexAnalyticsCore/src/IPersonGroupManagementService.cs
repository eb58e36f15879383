using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Сервисный интерфейс управления группами.
    /// </summary>
    public interface IPersonGroupManagementService
    {
        /// <summary>
        /// Получает список всех групп и их состояние параметров.
        /// </summary>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Список групп.</returns>
        Task<IReadOnlyList<PersonGroup>> GetAllGroupsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Изменяет состояние групп.
        /// </summary>
        /// <param name="request">Список групп для изменения.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        Task UpdateGroupListAsync(UpdateGroupsRequest request, CancellationToken cancellationToken);
    }
}
