// Stand-in for SQL Server Compact 3.5 (System.Data.SqlServerCe), which cannot run here.
// It holds only the members that LINQ to SQL calls and hands the real work to SQLite
// through Mono.Data.Sqlite: a .sdf data source is an SQLite file.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>Registered in the program's config under "System.Data.SqlServerCe.3.5".</summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() { return new SqlCeConnection(); }
        public override DbCommand CreateCommand() { return new SqlCeCommand(); }
        /// <summary>
        /// This stub returns a SqliteParameter, unlike SQL Server Compact, which returns a
        /// SqlCeParameter.
        /// </summary>
        public override DbParameter CreateParameter() { return new SqliteParameter(); }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new DbConnectionStringBuilder(); }
    }

    public sealed class SqlCeConnection : DbConnection
    {
        private string connectionString = "";
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        /// <summary>The file named by "Data Source", relative to the working directory.</summary>
        internal static string DataSourceOf(string connectionString)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object ds;
            if (!b.TryGetValue("Data Source", out ds)) throw new ArgumentException("The connection string names no Data Source.");
            // A |DataDirectory| prefix is not expanded in this stub, unlike SQL Server Compact,
            // which replaces it with the application's data directory.
            return Path.GetFullPath((string)ds);
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? "";
                if (connectionString.Length > 0)
                    Inner.ConnectionString = "Data Source=" + DataSourceOf(connectionString) + ";Version=3;";
            }
        }

        public override string Database { get { return ""; } }
        public override string DataSource { get { return DataSourceOf(connectionString); } }
        public override string ServerVersion { get { return "3.5.0"; } }
        public override ConnectionState State { get { return Inner.State; } }

        /// <summary>A missing file fails as with the real engine: only SqlCeEngine creates one.</summary>
        public override void Open()
        {
            string file = DataSourceOf(connectionString);
            if (!File.Exists(file)) throw new SqlCeException("The database file cannot be found. [ Data Source = " + file + " ]");
            Inner.Open();
        }

        public override void Close() { Inner.Close(); }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, Inner.BeginTransaction());
        }

        protected override DbCommand CreateDbCommand() { return new SqlCeCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection;
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection { get { return connection; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        public override void Commit() { Inner.Commit(); }
        public override void Rollback() { Inner.Rollback(); }
    }

    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;
        private static readonly Regex Top = new Regex(@"^SELECT TOP \((\d+)\) ", RegexOptions.Singleline);
        private static readonly Regex AddForeignKey = new Regex(@"^ALTER TABLE .* ADD CONSTRAINT .* FOREIGN KEY", RegexOptions.Singleline);

        public override string CommandText { get; set; }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (SqlCeConnection)value; inner.Connection = connection == null ? null : connection.Inner; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set { transaction = (SqlCeTransaction)value; inner.Transaction = transaction == null ? null : transaction.Inner; }
        }

        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }

        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }

        /// <summary>
        /// Turns the two T-SQL forms that SQLite lacks into its own: "SELECT TOP (n) …" ends in
        /// "LIMIT n"; a foreign key added to an existing table is left out (SQLite cannot add one).
        /// </summary>
        private bool Translate()
        {
            string sql = CommandText.Trim();
            // Unlike SQL Server Compact, which creates the constraint, this stub runs nothing for
            // such a statement, and ExecuteNonQuery reports 0 rows.
            if (AddForeignKey.IsMatch(sql)) return false;
            Match m = Top.Match(sql);
            // This stub rewrites the T-SQL that SQL Server Compact accepts as is: "SELECT TOP (1)
            // [t0].[ID] FROM …" becomes "SELECT [t0].[ID] FROM … LIMIT 1".
            if (m.Success) sql = "SELECT " + sql.Substring(m.Length) + " LIMIT " + m.Groups[1].Value;
            inner.CommandText = sql;
            return true;
        }

        public override int ExecuteNonQuery() { return Translate() ? inner.ExecuteNonQuery() : 0; }
        public override object ExecuteScalar() { return Translate() ? inner.ExecuteScalar() : null; }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Translate();
            return new SqlCeDataReader(inner.ExecuteReader(behavior));
        }

        public override void Cancel() { inner.Cancel(); }
        /// <summary>
        /// The body is empty in this stub, unlike SQL Server Compact, where Prepare prepares the
        /// command on the server side.
        /// </summary>
        public override void Prepare() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>The reader type LINQ to SQL compiles its materializer against.</summary>
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteDataReader inner) { this.inner = inner; }

        public override int Depth { get { return inner.Depth; } }
        public override int FieldCount { get { return inner.FieldCount; } }
        public override bool HasRows { get { return inner.HasRows; } }
        public override bool IsClosed { get { return inner.IsClosed; } }
        public override int RecordsAffected { get { return inner.RecordsAffected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool GetBoolean(int ordinal) { return inner.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return inner.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return inner.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int ordinal) { return inner.GetDataTypeName(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return inner.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(inner.GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return inner.GetDouble(ordinal); }
        public override Type GetFieldType(int ordinal) { return inner.GetFieldType(ordinal); }
        public override float GetFloat(int ordinal) { return inner.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return inner.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return inner.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return inner.GetInt64(ordinal); }
        public override string GetName(int ordinal) { return inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return inner.GetOrdinal(name); }
        public override string GetString(int ordinal) { return inner.GetString(ordinal); }
        public override object GetValue(int ordinal) { return inner.GetValue(ordinal); }
        public override int GetValues(object[] values) { return inner.GetValues(values); }
        public override bool IsDBNull(int ordinal) { return inner.IsDBNull(ordinal); }
        public override bool NextResult() { return inner.NextResult(); }
        public override bool Read() { return inner.Read(); }
        public override System.Collections.IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override DataTable GetSchemaTable() { return inner.GetSchemaTable(); }
        public override void Close() { inner.Close(); }
    }

    /// <summary>Creates the database file; LINQ to SQL then creates the tables in it.</summary>
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString) { this.connectionString = connectionString; }

        public void CreateDatabase()
        {
            string file = SqlCeConnection.DataSourceOf(connectionString);
            if (File.Exists(file)) throw new SqlCeException("The database file already exists. [ Data Source = " + file + " ]");
            SqliteConnection.CreateFile(file);
        }

        public void Dispose() { }
    }

    public sealed class SqlCeException : DbException
    {
        /// <summary>
        /// This stub carries only a message, unlike SQL Server Compact, whose exception also has an
        /// Errors collection and native error numbers.
        /// </summary>
        public SqlCeException(string message) : base(message) { }
    }
}
