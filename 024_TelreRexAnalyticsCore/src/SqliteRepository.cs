using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A repository of one kind of entity (alarm codes, code conditions, channel groups, ...) in the
    /// SQLite event store: each entity as JSON under its id. Every change is announced with the
    /// changed entity's description.
    /// </summary>
    public sealed class SqliteRepository<TEntity, TDescription> : IRepository<TEntity, TDescription>
    {
        private static readonly JsonSerializerSettings SerializerSettings = new()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ContractResolver = new ConstructorParametersResolver(),
        };

        private readonly string _connectionString;
        private readonly string _kind;
        private readonly Func<TEntity, Guid> _id;
        private readonly Func<TEntity, TDescription> _describe;

        public SqliteRepository(string connectionString, string kind, Func<TEntity, Guid> id, Func<TEntity, TDescription> describe)
        {
            _connectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
            _kind = kind ?? throw new ArgumentNullException(nameof(kind));
            _id = id ?? throw new ArgumentNullException(nameof(id));
            _describe = describe ?? throw new ArgumentNullException(nameof(describe));
            using var db = Open();
            Command(db, "CREATE TABLE IF NOT EXISTS entities (kind TEXT NOT NULL, id TEXT NOT NULL, json TEXT NOT NULL, PRIMARY KEY (kind, id))")
                .ExecuteNonQuery();
        }

        public event Action<EntityOperation, TDescription> ItemsChanged;

        public async Task<TEntity> CreateAsync(TEntity newItem, CancellationToken cancellationToken)
        {
            await using (var db = Open())
                await Command(db, "INSERT INTO entities (kind, id, json) VALUES ($kind, $id, $json)",
                    ("$id", _id(newItem).ToString()), ("$json", JsonConvert.SerializeObject(newItem, typeof(TEntity), SerializerSettings)))
                    .ExecuteNonQueryAsync(cancellationToken);
            ItemsChanged?.Invoke(EntityOperation.Create, _describe(newItem));
            return newItem;
        }

        public async Task<TEntity> ReadAsync(Guid id, CancellationToken cancellationToken)
        {
            await using var db = Open();
            var json = (string)await Command(db, "SELECT json FROM entities WHERE kind = $kind AND id = $id", ("$id", id.ToString()))
                .ExecuteScalarAsync(cancellationToken);
            return json == null ? default : Read(json);
        }

        public async Task<IReadOnlyList<TDescription>> ReadAllDescriptionsAsync(CancellationToken cancellationToken) =>
            (await ReadAllAsync(cancellationToken)).Select(_describe).ToArray();

        public async Task<IReadOnlyList<TEntity>> ReadAllAsync(CancellationToken cancellationToken)
        {
            var result = new List<TEntity>();
            await using var db = Open();
            await using var reader = await Command(db, "SELECT json FROM entities WHERE kind = $kind ORDER BY rowid")
                .ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
                result.Add(Read(reader.GetString(0)));
            return result;
        }

        public async Task UpdateAsync(Guid id, TEntity item, CancellationToken cancellationToken)
        {
            await using (var db = Open())
                await Command(db, "UPDATE entities SET json = $json WHERE kind = $kind AND id = $id",
                    ("$id", id.ToString()), ("$json", JsonConvert.SerializeObject(item, typeof(TEntity), SerializerSettings)))
                    .ExecuteNonQueryAsync(cancellationToken);
            ItemsChanged?.Invoke(EntityOperation.Update, _describe(item));
        }

        public async Task DeleteAsync(Guid id, CancellationToken cancellationToken)
        {
            var item = await ReadAsync(id, cancellationToken);
            await using (var db = Open())
                await Command(db, "DELETE FROM entities WHERE kind = $kind AND id = $id", ("$id", id.ToString()))
                    .ExecuteNonQueryAsync(cancellationToken);
            if (item != null)
                ItemsChanged?.Invoke(EntityOperation.Delete, _describe(item));
        }

        /// <summary>
        /// A constructor parameter that no property is named after (the settings of a class-counting
        /// condition, which it keeps as its own properties) is read from the entity itself.
        /// </summary>
        private static TEntity Read(string json)
        {
            var entity = JObject.Parse(json);
            var type = entity.Value<string>("$type") is { } name ? Type.GetType(name, throwOnError: true) : typeof(TEntity);
            foreach (var parameter in type.GetConstructors().SelectMany(c => c.GetParameters())
                         .Where(p => p.ParameterType.IsClass && p.ParameterType != typeof(string)
                                     && !entity.Properties().Any(j => j.Name.StartsWith(p.Name, StringComparison.OrdinalIgnoreCase))))
            {
                var settings = (JObject)entity.DeepClone();
                settings.Remove("$type");
                entity[parameter.Name] = settings;
            }
            return entity.ToObject<TEntity>(JsonSerializer.Create(SerializerSettings));
        }

        private SqliteConnection Open()
        {
            var db = new SqliteConnection(_connectionString);
            db.Open();
            return db;
        }

        private SqliteCommand Command(SqliteConnection db, string sql, params (string Name, object Value)[] parameters)
        {
            var command = db.CreateCommand();
            command.CommandText = sql;
            command.Parameters.AddWithValue("$kind", _kind);
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value);
            return command;
        }

        /// <summary>
        /// The entities are immutable and built through their constructor; a parameter named after
        /// the start of its property (expression for ExpressionString) takes that property's value.
        /// </summary>
        private sealed class ConstructorParametersResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateConstructorParameters(ConstructorInfo constructor, JsonPropertyCollection memberProperties)
            {
                var parameters = base.CreateConstructorParameters(constructor, memberProperties);
                foreach (var parameter in parameters.Where(p => p.UnderlyingName != null && memberProperties.GetClosestMatchProperty(p.PropertyName) == null))
                {
                    var property = memberProperties.FirstOrDefault(m =>
                        m.PropertyName.StartsWith(parameter.PropertyName, StringComparison.OrdinalIgnoreCase));
                    if (property != null)
                        parameter.PropertyName = property.PropertyName;
                }
                return parameters;
            }
        }
    }
}
