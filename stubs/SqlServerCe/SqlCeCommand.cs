// Stand-in for SQL Server Compact (System.Data.SqlServerCe): SqlCeCommand hands the work to SQLite
// through Mono.Data.Sqlite, rewriting the SQL CE dialect that SQLite rejects (TOP (n)).
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private static readonly Regex Top = new Regex(@"\GTOP\s*\(\s*(\d+|@\w+)\s*\)\s*", RegexOptions.IgnoreCase);

        // Holds the parameters only; it never gets a connection, so it never holds the file.
        private readonly SqliteCommand _parameters = new SqliteCommand();
        private SqlCeConnection _connection;

        public SqlCeCommand() { }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            _connection = connection;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return _parameters.Parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { }
        public override void Prepare() { }

        protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }

        public override int ExecuteNonQuery()
        {
            var command = Build();
            try { return command.ExecuteNonQuery(); }
            finally { _connection.Release(command); }
        }

        public override object ExecuteScalar()
        {
            var command = Build();
            try { return command.ExecuteScalar(); }
            finally { _connection.Release(command); }
        }

        public new SqlCeDataReader ExecuteReader() { return (SqlCeDataReader)ExecuteDbDataReader(CommandBehavior.Default); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var command = Build();
            try
            {
                var reader = command.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
                return new SqlCeDataReader(reader, command, _connection, (behavior & CommandBehavior.CloseConnection) != 0);
            }
            catch
            {
                _connection.Release(command);
                throw;
            }
        }

        // A fresh SqliteCommand per execution, released with its reader: a reused one keeps
        // prepared statements alive and closing the connection would leave the file open.
        private SqliteCommand Build()
        {
            if (_connection == null) throw new InvalidOperationException("The command has no connection.");
            if (CommandType != CommandType.Text) throw new NotSupportedException("Only text commands are supported.");
            var command = _connection.NewCommand(RewriteTop(CommandText));
            var transaction = DbTransaction as SqlCeTransaction;
            if (transaction != null) command.Transaction = transaction.Inner;
            foreach (SqliteParameter parameter in _parameters.Parameters)
                command.Parameters.Add((SqliteParameter)parameter.Clone());
            return command;
        }

        // "SELECT TOP (n) ..." becomes "SELECT ... LIMIT n", the LIMIT going at the end of the
        // bracket level the TOP stands in (before the ")" closing a sub-query, or at the end).
        internal static string RewriteTop(string sql)
        {
            if (sql == null || sql.IndexOf("TOP", StringComparison.OrdinalIgnoreCase) < 0) return sql;
            for (;;)
            {
                Match top = null;
                for (int i = 0; i < sql.Length && top == null; i = SkipQuoted(sql, i) + 1)
                {
                    if ((sql[i] == 'T' || sql[i] == 't') && (i == 0 || !(char.IsLetterOrDigit(sql[i - 1]) || sql[i - 1] == '_')))
                    {
                        var match = Top.Match(sql, i);
                        if (match.Success) top = match;
                    }
                }
                if (top == null) return sql;
                int start = top.Index + top.Length, end = sql.Length, depth = 0;
                for (int i = start; i < sql.Length; i = SkipQuoted(sql, i) + 1)
                {
                    if (sql[i] == '(') depth++;
                    else if (sql[i] == ')' && depth-- == 0) { end = i; break; }
                }
                sql = sql.Substring(0, top.Index) + sql.Substring(start, end - start).TrimEnd()
                    + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
            }
        }

        // Returns the index of the character closing a [name], 'text' or "name" that starts at i
        // (or i itself); '' inside text is read as two adjacent literals, which is harmless here.
        private static int SkipQuoted(string sql, int i)
        {
            char close = sql[i] == '[' ? ']' : sql[i] == '\'' ? '\'' : sql[i] == '"' ? '"' : '\0';
            if (close == '\0') return i;
            int end = sql.IndexOf(close, i + 1);
            return end < 0 ? sql.Length - 1 : end;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _parameters.Dispose();
            base.Dispose(disposing);
        }
    }
}
