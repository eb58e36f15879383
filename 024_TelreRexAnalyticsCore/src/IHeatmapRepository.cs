using System.Threading;

namespace TelreRex.Analytics.Core
{
    /// <summary>Представляет хранилище событий Heatmap-анализа.</summary>
    public interface IHeatmapRepository
    {
        /// <summary>
        /// Получает все события Heatmap-анализа за указанный интервал.
        /// </summary>
        /// <param name="request">Параметр запроса.</param>
        /// <param name="cancellationToken">Сигнал об отмене.</param>
        /// <returns>Некоторый кол-во кадров, распределенный по шкале.</returns>
        StorageResult<StoredHeatMapEvent> GetHeatMapEvents(IntervalReportRequest request, CancellationToken cancellationToken);
    }
}
