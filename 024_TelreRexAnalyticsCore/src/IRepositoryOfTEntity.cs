/*
 * Declares generic async create, read, update and delete for entities keyed by Guid. It reads one,
 * several or all items, and an ItemsChanged event reports an EntityOperation. A JetBrains NotNull
 * mark on every method declares that the returned Task itself is never null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core;

public interface IRepository<TEntity>
{
    event Action<EntityOperation> ItemsChanged;
    
    [NotNull]
    Task<TEntity> CreateAsync(TEntity newItem, CancellationToken cancellationToken);

    [NotNull]
    Task<TEntity> ReadAsync(Guid id, CancellationToken cancellationToken);
    
    /// <summary>
    /// A batch read that takes a list of ids instead of a single one.
    /// </summary>
    [NotNull]
    Task<IReadOnlyList<TEntity>> ReadAsync(IReadOnlyList<Guid> ids, CancellationToken cancellationToken);

    /// <summary>
    /// Only ReadAllAsync also marks its result list as ItemNotNull.
    /// </summary>
    [NotNull]
    [ItemNotNull]
    Task<IReadOnlyList<TEntity>> ReadAllAsync(CancellationToken cancellationToken);
    
    [NotNull]
    Task UpdateAsync(Guid id, TEntity item, CancellationToken cancellationToken);
    
    [NotNull]
    Task DeleteAsync(Guid id, CancellationToken cancellationToken);
}
