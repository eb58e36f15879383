using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// The event store on SQLite (the connection string of the storage settings): scene images by
    /// id with their time, removed once older than the storage depth.
    /// </summary>
    public sealed class SqliteStorageService : IStorageService, IImagesRepository
    {
        private const int JpegImageType = 0;

        private readonly string _connectionString;

        public SqliteStorageService(StorageConnectionConfiguration connection)
        {
            _connectionString = connection?.ConnectionString ?? throw new ArgumentNullException(nameof(connection));
            using var db = Open(_connectionString);
            Execute(db, "CREATE TABLE IF NOT EXISTS images (id TEXT PRIMARY KEY, image BLOB NOT NULL, image_type INTEGER NOT NULL, time TEXT NOT NULL)");
            Execute(db, "CREATE INDEX IF NOT EXISTS images_time ON images (time)");
        }

        public async Task CheckConnectionAsync(StorageConnectionConfiguration config, CancellationToken cancellationToken)
        {
            await using var db = Open(config.ConnectionString);
            await Command(db, "SELECT 1").ExecuteScalarAsync(cancellationToken);
        }

        public async Task CollectOutDateRecordsAsync(TimeSpan depth, CancellationToken cancellationToken)
        {
            await using var db = Open(_connectionString);
            await Command(db, "DELETE FROM images WHERE time < $before", ("$before", Time(DateTime.UtcNow - depth)))
                .ExecuteNonQueryAsync(cancellationToken);
        }

        public Task<ImageData> GetImageAsync(string imageId, CancellationToken cancellationToken) =>
            Guid.TryParse(imageId, out var id) ? GetImageAsync(id, cancellationToken) : Task.FromResult<ImageData>(null);

        public async Task<ImageData> GetImageAsync(Guid imageId, CancellationToken cancellationToken)
        {
            var images = await GetImagesAsync(new[] { imageId }, cancellationToken);
            return images.TryGetValue(imageId, out var image) ? image : null;
        }

        public async Task<IReadOnlyDictionary<Guid, ImageData>> GetImagesAsync(IReadOnlyList<Guid> imageIds, CancellationToken cancellationToken)
        {
            var result = new Dictionary<Guid, ImageData>();
            await using var db = Open(_connectionString);
            foreach (var id in imageIds.Distinct())
            {
                await using var reader = await Command(db, "SELECT image, image_type, time FROM images WHERE id = $id", ("$id", id.ToString()))
                    .ExecuteReaderAsync(cancellationToken);
                if (await reader.ReadAsync(cancellationToken))
                    result[id] = new ImageData((byte[])reader[0], reader.GetInt32(1),
                        DateTime.Parse(reader.GetString(2), null, System.Globalization.DateTimeStyles.RoundtripKind));
            }
            return result;
        }

        public async Task<bool> SaveImage(AnalyticsImageData image, CancellationToken cancellationToken)
        {
            await using var db = Open(_connectionString);
            var saved = await Command(db, "INSERT OR IGNORE INTO images (id, image, image_type, time) VALUES ($id, $image, $type, $time)",
                    ("$id", image.Image.Id.ToString()), ("$image", image.Image.Image.Value.GetJpeg()), ("$type", JpegImageType),
                    ("$time", Time(image.Image.Timestamp)))
                .ExecuteNonQueryAsync(cancellationToken);
            return saved > 0;
        }

        public async Task<bool> RemoveImage(IReadOnlyList<Guid> imagesIds, CancellationToken cancellationToken)
        {
            await using var db = Open(_connectionString);
            var removed = 0;
            foreach (var id in imagesIds)
                removed += await Command(db, "DELETE FROM images WHERE id = $id", ("$id", id.ToString())).ExecuteNonQueryAsync(cancellationToken);
            return removed > 0;
        }

        private static string Time(DateTime time) => time.ToUniversalTime().ToString("O");

        private static SqliteConnection Open(string connectionString)
        {
            var db = new SqliteConnection(connectionString);
            db.Open();
            return db;
        }

        private static SqliteCommand Command(SqliteConnection db, string sql, params (string Name, object Value)[] parameters)
        {
            var command = db.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value);
            return command;
        }

        private static void Execute(SqliteConnection db, string sql) => Command(db, sql).ExecuteNonQuery();
    }
}
