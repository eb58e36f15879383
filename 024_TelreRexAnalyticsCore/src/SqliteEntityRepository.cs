using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A repository of one kind of entity in the SQLite event store that announces only the kind
    /// of each change (the person-checkpoint schedules, say).
    /// </summary>
    public sealed class SqliteEntityRepository<TEntity> : IRepository<TEntity>
    {
        private readonly SqliteRepository<TEntity, TEntity> _entities;
        private readonly Func<TEntity, Guid> _id;

        public SqliteEntityRepository(string connectionString, string kind, Func<TEntity, Guid> id)
        {
            _id = id ?? throw new ArgumentNullException(nameof(id));
            _entities = new SqliteRepository<TEntity, TEntity>(connectionString, kind, id, e => e);
            _entities.ItemsChanged += (operation, _) => ItemsChanged?.Invoke(operation);
        }

        public event Action<EntityOperation> ItemsChanged;

        public Task<TEntity> CreateAsync(TEntity newItem, CancellationToken cancellationToken) => _entities.CreateAsync(newItem, cancellationToken);

        public Task<TEntity> ReadAsync(Guid id, CancellationToken cancellationToken) => _entities.ReadAsync(id, cancellationToken);

        public async Task<IReadOnlyList<TEntity>> ReadAsync(IReadOnlyList<Guid> ids, CancellationToken cancellationToken) =>
            (await _entities.ReadAllAsync(cancellationToken)).Where(e => ids.Contains(_id(e))).ToArray();

        public Task<IReadOnlyList<TEntity>> ReadAllAsync(CancellationToken cancellationToken) => _entities.ReadAllAsync(cancellationToken);

        public Task UpdateAsync(Guid id, TEntity item, CancellationToken cancellationToken) => _entities.UpdateAsync(id, item, cancellationToken);

        public Task DeleteAsync(Guid id, CancellationToken cancellationToken) => _entities.DeleteAsync(id, cancellationToken);
    }
}
