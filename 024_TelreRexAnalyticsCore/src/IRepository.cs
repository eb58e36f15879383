/*
 * Declares a generic asynchronous store of entities addressed by Guid, with create, read one, read
 * all, update and delete, each cancellable. TDescription is the summary form that
 * ReadAllDescriptionsAsync returns and that ItemsChanged passes along with an operation kind.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core;

public interface IRepository<TEntity, TDescription>
{
    event Action<EntityOperation, TDescription> ItemsChanged;

    Task<TEntity> CreateAsync(TEntity newItem, CancellationToken cancellationToken);
    Task<TEntity> ReadAsync(Guid id, CancellationToken cancellationToken);
    Task<IReadOnlyList<TDescription>> ReadAllDescriptionsAsync(CancellationToken cancellationToken);
    Task<IReadOnlyList<TEntity>> ReadAllAsync(CancellationToken cancellationToken);
    Task UpdateAsync(Guid id, TEntity item, CancellationToken cancellationToken);

    Task DeleteAsync(Guid id, CancellationToken cancellationToken);
}
