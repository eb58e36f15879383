using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Сервис управления группами машин.
    /// </summary>
    public interface IAutoGroupManagementService
    {
        /// <summary>
        /// Добавляет группу машин.
        /// </summary>
        Task<CarGroup> AddCarGroupAsync(CarGroupRequest request,
            CancellationToken cancellationToken);

        /// <summary>
        /// Редактирует группу машин.
        /// </summary>
        Task<CarGroup> EditCarGroupAsync(CarGroupRequest request,
            CancellationToken cancellationToken);

        /// <summary>
        /// Удаляет группу машин.
        /// </summary>
        Task DeleteCarGroupAsync(DeleteRequest request,
            CancellationToken cancellationToken);

        /// <summary>
        /// Возвращает группы машин.
        /// </summary>
        Task<IReadOnlyList<CarGroup>> GetAllCarGroupsAsync(CancellationToken cancellationToken);
    }
}
