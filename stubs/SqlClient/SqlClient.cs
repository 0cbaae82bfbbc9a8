// Stand-in for System.Data.SqlClient, the client of Microsoft SQL Server, which can't be had here.
// It keeps the classes the project calls and runs their T-SQL on a SQLite file
// ("Data Source=nature.db") through TSqlEngine, with SQL Server's meaning.
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Stubs.Common;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : BridgeConnection
    {
        /// <summary>
        /// Only the constructor taking a connection string is kept; the real SqlConnection also has
        /// a parameterless one.
        /// </summary>
        public SqlConnection(string connectionString) : base(connectionString) { }

        public new SqlTransaction BeginTransaction()
        {
            return (SqlTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted);
        }

        protected override BridgeTransaction MakeTransaction()
        {
            return new SqlTransaction(this);
        }

        protected override void OnOpened(SqliteConnection inner)
        {
            TSqlEngine.Prepare(inner);
        }

        protected internal override Exception Error(string message, int number)
        {
            return new SqlException(message, number);
        }
    }

    public sealed class SqlTransaction : BridgeTransaction
    {
        internal SqlTransaction(SqlConnection connection) : base(connection) { }
    }

    public sealed class SqlParameter : BridgeParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        internal override string BindName { get { return "@" + BridgeParameterCollection.Bare(ParameterName); } }
    }

    public sealed class SqlCommand : BridgeCommand
    {
        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        protected override BridgeDataReader MakeReader(Batch batch, BridgeConnection closeOnClose)
        {
            return new SqlDataReader(batch, closeOnClose);
        }

        protected override Batch Run(SqliteConnection connection, BridgeTransaction transaction)
        {
            return new TSqlEngine(connection, transaction).Execute(CommandText, CommandType, Parameters);
        }
    }

    public sealed class SqlDataReader : BridgeDataReader
    {
        internal SqlDataReader(Batch batch, BridgeConnection closeOnClose) : base(batch, closeOnClose) { }
    }

    public sealed class SqlDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Only the constructor taking a command is kept; the real SqlDataAdapter also has ones
        /// taking text and a connection.
        /// </summary>
        public SqlDataAdapter(SqlCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }

    /// <summary>An error SQL Server would report; Number is SQL Server's number where one is known.</summary>
    public sealed class SqlException : DbException
    {
        internal SqlException(string message, int number) : base(message)
        {
            Number = number;
        }

        public int Number { get; private set; }
    }
}
