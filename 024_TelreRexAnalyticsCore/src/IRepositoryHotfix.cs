using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Хотфиксы для корректировки ранее загруженных репозиториев
    /// </summary>
    public interface IRepositoryHotfix
    {
        /// <summary>
        /// Applies channel renames to stored data as pairs of old and new names.
        /// </summary>
        Task ApplyChannelMigrationAsync(IReadOnlyList<(string from, string to)> replacements, CancellationToken cancellationToken);
    }
}
