// Stand-in for SQL Server Compact (System.Data.SqlServerCe): SqlCeEngine hands the work to SQLite,
// creating the database file as an SQLite database through Mono.Data.Sqlite. LINQ to SQL's
// CreateDatabase calls it by reflection, with the connection string re-serialised by
// DbConnectionStringBuilder.
using System;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        public SqlCeEngine() { }

        public SqlCeEngine(string connectionString) { LocalConnectionString = connectionString; }

        public string LocalConnectionString { get; set; }

        public void CreateDatabase()
        {
            string path = GetDataSource(LocalConnectionString);
            if (File.Exists(path)) throw new IOException("The database file already exists. [ Data Source = " + path + " ]");
            using (var connection = new SqliteConnection(ToSqliteConnectionString(LocalConnectionString, path, false)))
            using (var command = new SqliteCommand("PRAGMA user_version = 1", connection))
            {
                connection.Open(); // writes a real SQLite header, not an empty file
                command.ExecuteNonQuery();
            }
        }

        public void Dispose() { }

        // Both the plug-in's "Data Source = {path}; File Mode = 'Read Write'; ..." form and
        // DbConnectionStringBuilder's re-serialised form parse the same way here.
        internal static string GetDataSource(string connectionString)
        {
            object value;
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
            if (!builder.TryGetValue("Data Source", out value) || string.IsNullOrWhiteSpace(value as string))
                throw new ArgumentException("The connection string has no Data Source.");
            return Path.GetFullPath(((string)value).Trim());
        }

        internal static string ToSqliteConnectionString(string connectionString, string path, bool failIfMissing)
        {
            object value;
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
            int timeoutSeconds = 30;
            if (builder.TryGetValue("SSCE:Default Lock Timeout", out value))
                timeoutSeconds = Math.Max(1, Convert.ToInt32(value) / 1000);
            return new SqliteConnectionStringBuilder
            {
                DataSource = path,
                Version = 3,
                FailIfMissing = failIfMissing,
                BinaryGUID = true,   // Guids are stored and compared as 16-byte blobs
                Pooling = false,     // closing must release the file
                DefaultTimeout = timeoutSeconds,
            }.ToString();
        }
    }
}
