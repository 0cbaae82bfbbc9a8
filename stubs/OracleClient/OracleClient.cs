// Stand-in for System.Data.OracleClient, the Oracle client that .NET no longer ships and that does
// nothing without an Oracle server, which can't be had here. It keeps the members OracleHelper
// calls and runs their SQL on a SQLite file ("Data Source=nature.db"), with Oracle's meaning for
// the forms OracleHelper writes: :name parameters, SYSDATE, FROM DUAL and ||.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Stubs.Common;

namespace System.Data.OracleClient
{
    /// <summary>The Oracle types OracleHelper names for its parameters.</summary>
    public enum OracleType
    {
        Blob,
        Byte,
        DateTime,
        Double,
        Int32,
        Number,
        VarChar
    }

    /// <summary>
    /// DbProviderFactory's Create methods are not overridden, so they return null here, unlike the
    /// real factory, which creates the Oracle classes.
    /// </summary>
    public sealed class OracleClientFactory : DbProviderFactory
    {
        public static readonly OracleClientFactory Instance = new OracleClientFactory();

        private OracleClientFactory() { }
    }

    public sealed class OracleConnection : BridgeConnection
    {
        public OracleConnection() { }

        public new OracleTransaction BeginTransaction()
        {
            return (OracleTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted);
        }

        protected override BridgeTransaction MakeTransaction()
        {
            return new OracleTransaction(this);
        }

        protected override void OnOpened(SqliteConnection inner)
        {
            Exec(inner, "CREATE TEMP VIEW IF NOT EXISTS dual AS SELECT 'X' AS dummy");
        }

        protected internal override Exception Error(string message, int number)
        {
            // The number is dropped: this exception has only a message, while the real
            // OracleException also reports Oracle's error code.
            return new OracleException(message);
        }
    }

    public sealed class OracleTransaction : BridgeTransaction
    {
        internal OracleTransaction(OracleConnection connection) : base(connection) { }
    }

    public sealed class OracleParameter : BridgeParameter
    {
        public OracleParameter() { }

        public OracleParameter(string name, OracleType oracleType)
        {
            ParameterName = name;
            OracleType = oracleType;
        }

        public OracleParameter(string name, OracleType oracleType, int size) : this(name, oracleType)
        {
            Size = size;
        }

        public OracleType OracleType { get; set; } = OracleType.VarChar;

        internal override string BindName { get { return ":" + BridgeParameterCollection.Bare(ParameterName); } }
    }

    public sealed class OracleCommand : BridgeCommand
    {
        private static readonly Regex Words = new Regex(@"'(?:[^']|'')*'|:(\w+)|\bSYSDATE\b", RegexOptions.IgnoreCase);

        public OracleCommand() { }

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public new OracleDataReader ExecuteReader(CommandBehavior behavior)
        {
            return (OracleDataReader)ExecuteDbDataReader(behavior);
        }

        protected override BridgeDataReader MakeReader(Batch batch, BridgeConnection closeOnClose)
        {
            return new OracleDataReader(batch, closeOnClose);
        }

        protected override Batch Run(SqliteConnection connection, BridgeTransaction transaction)
        {
            // A stored procedure call is refused here, which the real client can make.
            if (CommandType != CommandType.Text) throw new OracleException("The stand-in runs SQL text only.");
            // Parameter names are matched without case, as Oracle does; SYSDATE is the server clock.
            string sql = Words.Replace(CommandText, m => m.Value.StartsWith("'") ? m.Value
                : m.Groups[1].Success ? ":" + m.Groups[1].Value.ToLowerInvariant() : "getdate()");
            var batch = new Batch();
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                bool reads = sql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase);
                command.Transaction = transaction == null ? null : reads ? transaction.Started : transaction.ForWrite();
                // Each parameter is bound by its value only, so output and return parameters get
                // nothing back, unlike in the real client.
                foreach (BridgeParameter parameter in Parameters)
                {
                    command.Parameters.AddWithValue(parameter.BindName, ResultSet.ToSqlite(parameter.Value));
                }
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount > 0) batch.Sets.Add(ResultSet.Read(reader));
                    else if (reader.RecordsAffected >= 0) batch.Affected(reader.RecordsAffected);
                }
            }
            return batch;
        }
    }

    public sealed class OracleDataReader : BridgeDataReader
    {
        internal OracleDataReader(Batch batch, BridgeConnection closeOnClose) : base(batch, closeOnClose) { }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter() { }

        public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
        {
            SelectCommand = new OracleCommand(selectCommandText, selectConnection);
        }

        public new OracleCommand SelectCommand
        {
            get { return (OracleCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }

    public sealed class OracleException : DbException
    {
        internal OracleException(string message) : base(message) { }
    }
}
