// Stand-in for SQL Server Compact (System.Data.SqlServerCe): SqlCeConnection hands the work to
// SQLite through Mono.Data.Sqlite. LINQ to SQL switches to its SQL CE mode by this type's full name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString = string.Empty;
        private SqliteConnection _inner;
        // Every SqliteCommand still alive on this connection; each holds prepared statements
        // that keep the file open, so Close disposes whatever a caller left undisposed.
        private readonly List<SqliteCommand> _live = new List<SqliteCommand>();

        public SqlCeConnection() { }

        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                if (_inner != null) throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
                _connectionString = value ?? string.Empty;
            }
        }

        public override string Database { get { return DataSource; } }
        public override string DataSource { get { return SqlCeEngine.GetDataSource(_connectionString); } }
        public override string ServerVersion { get { return "4.0.8876.1"; } }
        public override ConnectionState State { get { return _inner == null ? ConnectionState.Closed : ConnectionState.Open; } }

        internal SqliteConnection Inner
        {
            get
            {
                if (_inner == null) throw new InvalidOperationException("The connection is not open.");
                return _inner;
            }
        }

        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

        public override void Open()
        {
            if (_inner != null) throw new InvalidOperationException("The connection is already open.");
            string path = DataSource;
            // SQL CE does not create a missing file on open; SQLite would, so check first.
            if (!File.Exists(path))
                throw new FileNotFoundException("The database file cannot be found. Check the path to the database. [ Data Source = " + path + " ]", path);
            var inner = new SqliteConnection(SqlCeEngine.ToSqliteConnectionString(_connectionString, path, true));
            inner.Open();
            _inner = inner;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (_inner == null) return;
            foreach (var command in _live.ToArray()) command.Dispose();
            _live.Clear();
            _inner.Close();
            _inner.Dispose();
            _inner = null;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        public new SqlCeTransaction BeginTransaction() { return (SqlCeTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // BEGIN IMMEDIATE: take the write lock at once (waiting up to the lock timeout)
            // rather than failing when a read lock cannot be upgraded.
            return new SqlCeTransaction(this, Inner.BeginTransaction(IsolationLevel.Serializable));
        }

        public new SqlCeCommand CreateCommand() { return new SqlCeCommand(null, this); }

        protected override DbCommand CreateDbCommand() { return CreateCommand(); }

        internal SqliteCommand NewCommand(string sql)
        {
            var command = new SqliteCommand(sql, Inner);
            _live.Add(command);
            return command;
        }

        internal void Release(SqliteCommand command)
        {
            _live.Remove(command);
            command.Dispose();
        }
    }
}
