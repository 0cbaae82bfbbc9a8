// Stand-in plumbing shared by the System.Data.SqlClient and System.Data.OracleClient stand-ins:
// a connection, command, parameter list, transaction and buffered reader that hand on to SQLite
// through Microsoft.Data.Sqlite. Neither database server can be had here; each stand-in turns its
// own SQL dialect into SQLite's and reads values back typed as that server gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Stubs.Common
{
    /// <summary>A connection to a SQLite file, named by "Data Source=file".</summary>
    public abstract class BridgeConnection : DbConnection
    {
        private string connectionString = string.Empty;
        internal SqliteConnection Inner;
        internal BridgeTransaction Current;

        protected BridgeConnection() { }
        protected BridgeConnection(string connectionString) { this.connectionString = connectionString; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? string.Empty; }
        }
        /// <summary>
        /// Always empty in this stub, unlike SqlConnection, which gives the current database's
        /// name.
        /// </summary>
        public override string Database { get { return string.Empty; } }
        public override string DataSource { get { return Inner != null ? Inner.DataSource : string.Empty; } }
        /// <summary>
        /// Reports the SQLite library version, even while closed, where SqlConnection reports the
        /// server's version and throws when closed.
        /// </summary>
        public override string ServerVersion { get { return "SQLite " + SqliteVersion; } }
        public override ConnectionState State { get { return Inner == null ? ConnectionState.Closed : ConnectionState.Open; } }
        /// <summary>
        /// Does nothing in this stub, while SqlConnection switches to the named database.
        /// </summary>
        public override void ChangeDatabase(string databaseName) { }

        private static string SqliteVersion { get { return SQLitePCL.raw.sqlite3_libversion().utf8_to_string(); } }

        public override void Open()
        {
            if (Inner != null) throw new InvalidOperationException("The connection is already open.");
            var builder = new SqliteConnectionStringBuilder(connectionString) { Pooling = false };
            var inner = new SqliteConnection(builder.ToString());
            try
            {
                inner.Open();
                Exec(inner, "PRAGMA journal_mode=WAL");
                Functions.Register(inner);
                OnOpened(inner);
            }
            catch (SqliteException ex)
            {
                inner.Dispose();
                throw Error(ex.Message, ex.SqliteErrorCode);
            }
            Inner = inner;
        }

        public override void Close()
        {
            if (Inner == null) return;
            if (Current != null) Current.Discard();
            Inner.Dispose();
            Inner = null;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (Inner == null) throw new InvalidOperationException("BeginTransaction requires an open connection.");
            // Ignores isolationLevel and replaces Current without checking for an open
            // transaction, unlike SqlConnection, which honors the level and throws when a
            // transaction is already pending.
            Current = MakeTransaction();
            return Current;
        }

        protected abstract BridgeTransaction MakeTransaction();

        /// <summary>
        /// Throws in this stub, while SqlConnection.CreateCommand returns a command bound to the
        /// connection.
        /// </summary>
        protected override DbCommand CreateDbCommand() { throw new NotSupportedException(); }

        /// <summary>Sets up what the dialect needs on each new SQLite connection.</summary>
        protected virtual void OnOpened(SqliteConnection inner) { }

        /// <summary>The dialect's exception for an error the database reports.</summary>
        protected internal abstract Exception Error(string message, int number);

        internal static void Exec(SqliteConnection connection, string sql)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// A transaction that takes SQLite's write lock at its first write, as a server's transaction
    /// takes its locks: reads before then see what others have committed, and other connections
    /// may write in the meantime.
    /// </summary>
    public class BridgeTransaction : DbTransaction
    {
        private readonly BridgeConnection connection;
        private SqliteTransaction inner;
        private bool completed;

        protected internal BridgeTransaction(BridgeConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>The SQLite transaction, once a write has begun it.</summary>
        internal SqliteTransaction Started { get { return inner; } }

        internal SqliteTransaction ForWrite()
        {
            if (inner == null) inner = connection.Inner.BeginTransaction();
            return inner;
        }

        protected override DbConnection DbConnection { get { return connection; } }
        /// <summary>
        /// Always ReadCommitted here, whatever level BeginTransaction was asked for.
        /// </summary>
        public override IsolationLevel IsolationLevel { get { return IsolationLevel.ReadCommitted; } }

        public override void Commit() { Finish(true); }
        public override void Rollback() { Finish(false); }

        private void Finish(bool commit)
        {
            if (completed) throw new InvalidOperationException("This transaction has completed; it is no longer usable.");
            if (inner != null)
            {
                if (commit) inner.Commit(); else inner.Rollback();
            }
            Discard();
        }

        internal void Discard()
        {
            if (inner != null) inner.Dispose();
            inner = null;
            completed = true;
            if (connection.Current == this) connection.Current = null;
        }
    }

    public abstract class BridgeParameter : DbParameter
    {
        private string name = string.Empty;
        private ParameterDirection direction = ParameterDirection.Input;

        /// <summary>
        /// Stays String whatever Value holds, where SqlParameter infers its type from the value.
        /// </summary>
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get { return direction; } set { direction = value; } }
        public override bool IsNullable { get; set; } = true;
        public override string ParameterName { get { return name; } set { name = value ?? string.Empty; } }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = string.Empty;
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }

        /// <summary>The name the parameter is bound under in the SQLite statement.</summary>
        internal abstract string BindName { get; }

        /// <summary>The collection that holds the parameter; as with the real clients, one at a time.</summary>
        internal BridgeParameterCollection Owner;
    }

    /// <summary>
    /// A command's parameters. As in the real clients, a parameter belongs to one collection at a
    /// time: adding one that a collection holds throws until Clear or Remove frees it.
    /// </summary>
    public class BridgeParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> items = new List<DbParameter>();

        public override int Count { get { return items.Count; } }
        public override object SyncRoot { get { return items; } }

        public override int Add(object value) { items.Add(Claim(value)); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object value in values) Add(value); }
        public override void Clear() { items.ForEach(Free); items.Clear(); }
        public override bool Contains(object value) { return items.Contains((DbParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf((DbParameter)value); }
        public override int IndexOf(string parameterName)
        {
            return items.FindIndex(p => Bare(p.ParameterName) == Bare(parameterName));
        }
        public override void Insert(int index, object value) { items.Insert(index, Claim(value)); }
        public override void Remove(object value) { if (items.Remove((DbParameter)value)) Free((DbParameter)value); }
        public override void RemoveAt(int index) { Free(items[index]); items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { DbParameter old = items[index]; items[index] = Claim(value); Free(old); }
        protected override void SetParameter(string parameterName, DbParameter value) { SetParameter(IndexOf(parameterName), value); }

        private DbParameter Claim(object value)
        {
            var parameter = (BridgeParameter)value;
            if (parameter.Owner != null)
                throw new ArgumentException("The " + value.GetType().Name + " is already contained by another " + value.GetType().Name + "Collection.");
            parameter.Owner = this;
            return parameter;
        }

        private static void Free(DbParameter parameter) { ((BridgeParameter)parameter).Owner = null; }

        /// <summary>A parameter name without its prefix, in lower case.</summary>
        internal static string Bare(string name)
        {
            return (name ?? string.Empty).TrimStart('@', ':').ToLowerInvariant();
        }
    }

    /// <summary>A command whose dialect turns its text into SQLite statements and runs them.</summary>
    public abstract class BridgeCommand : DbCommand
    {
        private readonly BridgeParameterCollection parameters = new BridgeParameterCollection();
        private string commandText = string.Empty;

        public override string CommandText { get { return commandText; } set { commandText = value ?? string.Empty; } }
        /// <summary>
        /// Kept but never applied to the SQLite work, unlike SqlCommand, which fails a command that
        /// runs longer than this.
        /// </summary>
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Cancel and Prepare do nothing here, while SqlCommand's Cancel tries to stop a running
        /// command.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        /// <summary>
        /// Throws here, while SqlCommand.CreateParameter returns a new parameter.
        /// </summary>
        protected override DbParameter CreateDbParameter() { throw new NotSupportedException(); }

        public override int ExecuteNonQuery() { return Execute().RecordsAffected; }

        public override object ExecuteScalar()
        {
            Batch batch = Execute();
            ResultSet first = batch.Sets.FirstOrDefault();
            if (first == null || first.Rows.Count == 0) return null;
            return first.Rows[0][0];
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // Only the CloseConnection flag is honored; other CommandBehavior flags such as
            // SingleRow or SchemaOnly are ignored, unlike SqlCommand. Every result set is also
            // read whole before the reader is returned.
            return MakeReader(Execute(), (behavior & CommandBehavior.CloseConnection) != 0 ? (BridgeConnection)DbConnection : null);
        }

        protected abstract BridgeDataReader MakeReader(Batch batch, BridgeConnection closeOnClose);

        /// <summary>Runs the command text on SQLite and collects its result sets.</summary>
        protected abstract Batch Run(SqliteConnection connection, BridgeTransaction transaction);

        private Batch Execute()
        {
            var connection = DbConnection as BridgeConnection;
            if (connection == null || connection.Inner == null)
                throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            try
            {
                return Run(connection.Inner, connection.Current);
            }
            catch (SqliteException ex)
            {
                throw connection.Error(ex.Message, ex.SqliteErrorCode);
            }
        }
    }

    /// <summary>What a batch gave: its result sets and the rows its statements changed.</summary>
    public class Batch
    {
        public readonly List<ResultSet> Sets = new List<ResultSet>();
        public int RecordsAffected = -1;

        public void Affected(int rows) { RecordsAffected = Math.Max(RecordsAffected, 0) + rows; }
    }

    /// <summary>One result set, read whole, with each column typed as the server would give it.</summary>
    public class ResultSet
    {
        public string[] Names;
        public Type[] Types;
        public string[] TypeNames;
        public readonly List<object[]> Rows = new List<object[]>();

        private static readonly Regex DateShape = new Regex(@"^\d{4}-\d{2}-\d{2}[ T]\d{2}:\d{2}:\d{2}(\.\d+)?$");
        private static readonly string[] Affinities = { "INTEGER", "REAL", "TEXT", "BLOB" };

        public static ResultSet Read(SqliteDataReader reader)
        {
            var set = new ResultSet();
            int count = reader.FieldCount;
            set.Names = new string[count];
            set.Types = new Type[count];
            set.TypeNames = new string[count];
            var declared = new string[count];
            for (int i = 0; i < count; i++)
            {
                set.Names[i] = reader.GetName(i);
            }
            while (reader.Read())
            {
                var row = new object[count];
                for (int i = 0; i < count; i++)
                {
                    row[i] = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                    if (declared[i] == null)
                    {
                        string name = reader.GetDataTypeName(i);
                        if (!Affinities.Contains(name)) declared[i] = name;
                    }
                }
                set.Rows.Add(row);
            }
            for (int i = 0; i < count; i++)
            {
                if (declared[i] == null && set.Rows.Count == 0)
                {
                    string name = reader.GetDataTypeName(i);
                    if (!Affinities.Contains(name)) declared[i] = name;
                }
                Type type = declared[i] != null ? Declared(declared[i]) : null;
                if (type == null) type = Inferred(set.Rows.Select(r => r[i]));
                set.Types[i] = type;
                set.TypeNames[i] = declared[i] ?? TypeName(type);
                foreach (object[] row in set.Rows)
                {
                    row[i] = Convert(row[i], type);
                }
            }
            return set;
        }

        /// <summary>The .NET type of a declared column type, in SQL Server's or Oracle's names.</summary>
        private static Type Declared(string declared)
        {
            string name = declared.ToLowerInvariant();
            int paren = name.IndexOf('(');
            if (paren >= 0) name = name.Substring(0, paren);
            switch (name.Trim())
            {
                case "int": return typeof(int);
                case "bigint": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "float": return typeof(double);
                case "real": return typeof(float);
                case "decimal": case "numeric": case "money": case "smallmoney": case "number": return typeof(decimal);
                case "datetime": case "smalldatetime": case "datetime2": case "date": return typeof(DateTime);
                case "image": case "varbinary": case "binary": case "blob": return typeof(byte[]);
                case "uniqueidentifier": return typeof(Guid);
                case "char": case "nchar": case "varchar": case "nvarchar": case "text": case "ntext":
                case "varchar2": case "nvarchar2": case "clob": case "xml": return typeof(string);
                default: return null;
            }
        }

        /// <summary>The type of a computed column, from the values it holds.</summary>
        private static Type Inferred(IEnumerable<object> values)
        {
            var seen = values.Where(v => !(v is DBNull)).ToList();
            if (seen.Count == 0) return typeof(object);
            if (seen.All(v => v is long)) return seen.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? typeof(int) : typeof(long);
            if (seen.All(v => v is long || v is double)) return typeof(double);
            if (seen.All(v => v is byte[])) return typeof(byte[]);
            if (seen.All(v => v is string && DateShape.IsMatch((string)v))) return typeof(DateTime);
            return typeof(string);
        }

        private static string TypeName(Type type)
        {
            if (type == typeof(int)) return "int";
            if (type == typeof(long)) return "bigint";
            if (type == typeof(double)) return "float";
            if (type == typeof(DateTime)) return "datetime";
            if (type == typeof(byte[])) return "varbinary";
            return "nvarchar";
        }

        private static object Convert(object value, Type type)
        {
            if (value is DBNull || type == typeof(object) || value.GetType() == type) return value;
            try
            {
                if (type == typeof(bool))
                {
                    if (value is string) return (string)value == "1" || bool.Parse((string)value);
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                }
                if (type == typeof(DateTime)) return DateTime.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                if (type == typeof(Guid)) return Guid.Parse(value.ToString());
                if (type == typeof(string) && value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return value;
            }
        }

        /// <summary>A .NET value in the form SQLite stores it: dates as sortable text, flags as 1 or 0.</summary>
        public static object ToSqlite(object value)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            if (value is bool) return (bool)value ? 1L : 0L;
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (value is decimal || value is float) return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (value is Guid || value is char) return value.ToString();
            if (value is Enum) return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint)
                return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            return value;
        }
    }

    /// <summary>A reader over result sets already read whole, so the connection is free while it is open.</summary>
    public class BridgeDataReader : DbDataReader
    {
        private readonly Batch batch;
        private readonly BridgeConnection closeOnClose;
        private int setIndex;
        private int rowIndex = -1;
        private bool closed;

        protected BridgeDataReader(Batch batch, BridgeConnection closeOnClose)
        {
            this.batch = batch;
            this.closeOnClose = closeOnClose;
        }

        private ResultSet Set { get { return setIndex < batch.Sets.Count ? batch.Sets[setIndex] : null; } }
        private object[] Row
        {
            get
            {
                if (Set == null || rowIndex < 0 || rowIndex >= Set.Rows.Count) throw new InvalidOperationException("Invalid attempt to read when no data is present.");
                return Set.Rows[rowIndex];
            }
        }

        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return Set == null ? 0 : Set.Names.Length; } }
        public override bool HasRows { get { return Set != null && Set.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return batch.RecordsAffected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read()
        {
            if (Set == null || rowIndex >= Set.Rows.Count) return false;
            rowIndex++;
            return rowIndex < Set.Rows.Count;
        }

        public override bool NextResult()
        {
            setIndex++;
            rowIndex = -1;
            return Set != null;
        }

        public override void Close()
        {
            if (closed) return;
            closed = true;
            if (closeOnClose != null) closeOnClose.Close();
        }

        public override string GetName(int ordinal) { return Set.Names[ordinal]; }
        public override int GetOrdinal(string name)
        {
            int index = Array.FindIndex(Set.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0) throw new IndexOutOfRangeException(name);
            return index;
        }
        public override string GetDataTypeName(int ordinal) { return Set.TypeNames[ordinal]; }
        public override Type GetFieldType(int ordinal) { return Set.Types[ordinal]; }
        public override object GetValue(int ordinal) { return Row[ordinal]; }
        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            Array.Copy(Row, values, count);
            return count;
        }
        public override bool IsDBNull(int ordinal) { return Row[ordinal] is DBNull; }
        public override bool GetBoolean(int ordinal) { return (bool)GetValue(ordinal); }
        public override byte GetByte(int ordinal) { return (byte)GetValue(ordinal); }
        /// <summary>
        /// Casts the stored value, where SqlDataReader.GetChar throws NotSupportedException.
        /// </summary>
        public override char GetChar(int ordinal) { return (char)GetValue(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }
        public override decimal GetDecimal(int ordinal) { return (decimal)GetValue(ordinal); }
        public override double GetDouble(int ordinal) { return (double)GetValue(ordinal); }
        public override float GetFloat(int ordinal) { return (float)GetValue(ordinal); }
        public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }
        public override short GetInt16(int ordinal) { return (short)GetValue(ordinal); }
        public override int GetInt32(int ordinal) { return (int)GetValue(ordinal); }
        public override long GetInt64(int ordinal) { return (long)GetValue(ordinal); }
        public override string GetString(int ordinal) { return (string)GetValue(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var bytes = (byte[])GetValue(ordinal);
            if (buffer == null) return bytes.Length;
            int count = (int)Math.Max(0, Math.Min(length, bytes.Length - dataOffset));
            Array.Copy(bytes, dataOffset, buffer, bufferOffset, count);
            return count;
        }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string text = GetString(ordinal);
            if (buffer == null) return text.Length;
            int count = (int)Math.Max(0, Math.Min(length, text.Length - dataOffset));
            text.CopyTo((int)dataOffset, buffer, bufferOffset, count);
            return count;
        }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
    }

    /// <summary>Functions both dialects' translations call, added to each SQLite connection.</summary>
    internal static class Functions
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        internal const string DateCollation = "TSQL_DATETIME";

        public static void Register(SqliteConnection connection)
        {
            connection.CreateFunction("getdate", () => DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture), false);
            connection.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            connection.CreateFunction<string, object>("len", s => s == null ? (object)null : (long)s.TrimEnd(' ').Length, true);
            connection.CreateFunction<object, object, object>("tsql_add", Add, true);
            connection.CreateFunction<string, object, object, object>("dateadd", DateAdd, true);
            connection.CreateCollation(DateCollation, CompareDates);
            connection.CreateFunction<object, long>("isnumeric", v => v is long || v is double || (v is string && double.TryParse((string)v, NumberStyles.Any, CultureInfo.InvariantCulture, out _)) ? 1 : 0, true);
        }

        /// <summary>SQL Server's +: joins two strings, otherwise adds numbers; NULL gives NULL.</summary>
        private static object Add(object left, object right)
        {
            if (left == null || right == null) return null;
            if (left is string && right is string) return (string)left + (string)right;
            long a, b;
            if (long.TryParse(System.Convert.ToString(left, CultureInfo.InvariantCulture), out a)
                && long.TryParse(System.Convert.ToString(right, CultureInfo.InvariantCulture), out b)) return a + b;
            return ToNumber(left) + ToNumber(right);
        }

        /// <summary>
        /// SQL Server reads text compared with a datetime as a date, month before day as in
        /// us_english: stored dates and text such as "2024-03-31", "03/31/2024 00:00:00" or
        /// "2024-03-31T09:30:00" compare by the moment they name.
        /// </summary>
        private static int CompareDates(string left, string right)
        {
            DateTime a, b;
            if (DateTime.TryParse(left, CultureInfo.InvariantCulture, DateTimeStyles.None, out a)
                && DateTime.TryParse(right, CultureInfo.InvariantCulture, DateTimeStyles.None, out b)) return a.CompareTo(b);
            return string.CompareOrdinal(left, right);
        }

        private static double ToNumber(object value)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static object DateAdd(string part, object number, object date)
        {
            if (number == null || date == null) return null;
            DateTime start = DateTime.Parse(System.Convert.ToString(date, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            double n = ToNumber(number);
            DateTime result;
            switch (part.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": result = start.AddYears((int)n); break;
                case "month": case "mm": case "m": result = start.AddMonths((int)n); break;
                case "day": case "dd": case "d": result = start.AddDays((int)n); break;
                case "hour": case "hh": result = start.AddHours((int)n); break;
                case "minute": case "mi": case "n": result = start.AddMinutes((int)n); break;
                case "second": case "ss": case "s": result = start.AddSeconds((int)n); break;
                // Date parts such as week, quarter or millisecond throw here, though SQL Server's
                // DATEADD accepts them.
                default: throw new ArgumentException("Unknown date part " + part);
            }
            return result.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
