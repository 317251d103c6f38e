// Stand-in for the Windows-only OLE DB providers (System.Data.OleDb with Jet, ACE and SQLOLEDB).
// The Data Source of the connection string is an SQLite file that takes the place of the .mdb file
// or the workbook; its tables are the database's tables or the workbook's sheets (e.g. [Sheet1$]).
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        /// <summary>
        /// This is a new random Guid on each run, unlike the fixed value of the library field;
        /// GetOleDbSchemaTable here ignores it anyway.
        /// </summary>
        public static readonly Guid Tables = Guid.NewGuid();
    }

    public class OleDbConnection : IDisposable
    {
        private string connectionString = "";
        internal SqliteConnection Sqlite;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                // a string that is not a connection string throws ArgumentException here
                var parsed = new DbConnectionStringBuilder { ConnectionString = value };
                parsed.TryGetValue("Data Source", out object file);
                Sqlite?.Dispose();
                Sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Convert.ToString(file) }.ToString());
                connectionString = value;
            }
        }

        public ConnectionState State => Sqlite?.State ?? ConnectionState.Closed;

        public void Open() => Sqlite.Open();

        public void Close() => Sqlite?.Close();

        public void Dispose() => Sqlite?.Dispose();

        /// <summary>
        /// The collection name is ignored in this stub, and only a TABLE_NAME column of user tables
        /// comes back, whereas the library's schema tables hold more columns.
        /// </summary>
        public DataTable GetSchema(string collectionName) => Tables();

        /// <summary>
        /// Schema and restrictions are ignored in this stub; the library filters its result by
        /// them.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions) => Tables();

        private DataTable Tables()
        {
            var table = new DataTable();
            using var cmd = new SqliteCommand("SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'", Sqlite);
            using var reader = cmd.ExecuteReader();
            table.Load(reader);
            return table;
        }

        public OleDbTransaction BeginTransaction() => new OleDbTransaction(Sqlite.BeginTransaction());
    }

    public class OleDbTransaction : IDisposable
    {
        internal readonly SqliteTransaction Sqlite;

        internal OleDbTransaction(SqliteTransaction sqlite)
        {
            Sqlite = sqlite;
        }

        public void Commit() => Sqlite.Commit();

        public void Dispose() => Sqlite.Dispose();
    }

    public class OleDbParameter
    {
        // OLE DB binds parameters by position: the name is not used
        internal readonly object Value;

        public OleDbParameter(string name, object value)
        {
            Value = value;
        }
    }

    public class OleDbCommand : IDisposable
    {
        internal readonly OleDbConnection Connection;
        private readonly OleDbTransaction transaction;

        public OleDbCommand(string cmdText, OleDbConnection connection) : this(cmdText, connection, null)
        {
        }

        public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
        {
            CommandText = cmdText;
            Connection = connection;
            this.transaction = transaction;
        }

        public string CommandText { get; set; }

        public List<OleDbParameter> Parameters { get; } = new List<OleDbParameter>();

        public int ExecuteNonQuery()
        {
            using var cmd = ToSqlite();
            return cmd.ExecuteNonQuery();
        }

        public void Dispose()
        {
        }

        // The ? placeholders outside quotes become ?1, ?2, ... and take the parameters in their order
        internal SqliteCommand ToSqlite()
        {
            var sql = new StringBuilder();
            bool quoted = false;
            int n = 0;
            foreach (char c in CommandText)
            {
                if (c == '\'')
                    quoted = !quoted;
                if (c == '?' && !quoted)
                    sql.Append('?').Append(++n);
                else
                    sql.Append(c);
            }
            var cmd = new SqliteCommand(sql.ToString(), Connection.Sqlite, transaction?.Sqlite);
            for (int i = 0; i < Parameters.Count; i++)
                cmd.Parameters.AddWithValue("?" + (i + 1), Parameters[i].Value ?? DBNull.Value);
            return cmd;
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        private readonly OleDbCommand command;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            command = selectCommand;
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection) : this(new OleDbCommand(selectCommandText, selectConnection))
        {
        }

        // Returns the rows added; a closed connection is opened for the fill and closed again
        public int Fill(DataTable dataTable)
        {
            bool closed = command.Connection.State != ConnectionState.Open;
            if (closed)
                command.Connection.Open();
            try
            {
                int before = dataTable.Rows.Count;
                using var cmd = command.ToSqlite();
                using var reader = cmd.ExecuteReader();
                dataTable.Load(reader);
                return dataTable.Rows.Count - before;
            }
            finally
            {
                if (closed)
                    command.Connection.Close();
            }
        }

        public void Dispose()
        {
        }
    }
}
