using System;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// What the SQLite stores share: a connection, a command whose values are parameters, and times
    /// kept as round-trip UTC text (so that they order as text) and read back as local times.
    /// </summary>
    internal static class SqliteCommands
    {
        public static SqliteConnection Open(string connectionString)
        {
            var db = new SqliteConnection(connectionString);
            db.Open();
            return db;
        }

        public static SqliteCommand Command(SqliteConnection db, string sql, params (string Name, object Value)[] parameters)
        {
            var command = db.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return command;
        }

        public static string Time(DateTime time) => time.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture);

        public static DateTime ReadTime(string time) => DateTime.Parse(time, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
    }
}
