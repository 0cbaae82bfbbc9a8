using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Nature.DAL.Util
{
    /// <summary>
    /// The helper for SQL Server, counterpart of OracleHelper. Each call opens the connection when
    /// it is closed and closes it afterwards, except inside a transaction, which keeps it open
    /// until CommitTransaction or RollbackTransaction. One instance should not be shared across
    /// threads.
    /// </summary>
    public class SqlHelper : DBUtil, IDBHelper
    {
        public SqlConnection connection;
        public SqlTransaction transaction;

        public SqlHelper(string connectionString)
        {
            connection = new SqlConnection(connectionString);
        }

        public bool InTransaction
        {
            get { return transaction != null; }
        }

        public string GetDBNow()
        {
            return " getdate() ";
        }

        public string GetDBDateTime()
        {
            return ExecuteScalar(" SELECT " + GetDBNow()).ToString();
        }

        public string GetParameter(string parameter)
        {
            return " @" + parameter + " ";
        }

        /// <summary>Joins the values with SQL Server's + operator: ("a","b") gives "a + b".</summary>
        public string PlusSign(params string[] values)
        {
            return string.Join(" + ", values);
        }

        /// <summary>
        /// A parameter named @targetFiled holding targetValue; null gives no parameter, so a
        /// statement that names it fails.
        /// </summary>
        public DbParameter MakeInParam(string targetFiled, object targetValue)
        {
            if (targetValue == null) return null;
            return new SqlParameter("@" + targetFiled, targetValue);
        }

        public DbParameter[] MakeParameters(string targetFiled, object targetValue)
        {
            if (targetFiled == null || targetValue == null) return null;
            return new DbParameter[] { MakeInParam(targetFiled, targetValue) };
        }

        public DbParameter[] MakeParameters(string[] targetFileds, object[] targetValues)
        {
            DbParameter[] targetParameters = new DbParameter[0];
            if (targetFileds != null && targetValues != null)
            {
                targetParameters = new DbParameter[targetFileds.Length];
                for (int i = 0; i < targetFileds.Length; i++)
                {
                    targetParameters[i] = MakeInParam(targetFileds[i], targetValues[i]);
                }
            }
            return targetParameters;
        }

        public IDbConnection Open()
        {
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }
            return connection;
        }

        /// <summary>
        /// Runs work on a new command that holds the parameters. Afterwards the command lets go of
        /// them, since a parameter belongs to one command at a time, and the connection is closed
        /// unless a transaction holds it or, with keepOpen, the work has handed out a reader that
        /// closes it.
        /// </summary>
        private T Run<T>(CommandType myCommandType, string sqlQuery, DbParameter[] dbParameters, Func<SqlCommand, T> work, bool keepOpen = false)
        {
            SqlCommand command = new SqlCommand(sqlQuery, connection);
            bool handedOut = false;
            try
            {
                Open();
                command.CommandType = myCommandType;
                command.Transaction = transaction;
                if (dbParameters != null)
                {
                    foreach (DbParameter parameter in dbParameters)
                    {
                        if (parameter != null)
                        {
                            command.Parameters.Add(parameter);
                        }
                    }
                }
                T result = work(command);
                handedOut = keepOpen;
                return result;
            }
            finally
            {
                command.Parameters.Clear();
                if (!InTransaction && !handedOut)
                {
                    connection.Close();
                }
            }
        }

        public IDataReader ExecuteReader(string sqlQuery, params DbParameter[] dbParameters)
        {
            return ExecuteReader(CommandType.Text, sqlQuery, dbParameters);
        }

        /// <summary>Closing the reader closes the connection, unless a transaction holds it.</summary>
        public IDataReader ExecuteReader(CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            return Run(myCommandType, sqlQuery, dbParameters, command => (IDataReader)command.ExecuteReader(InTransaction ? CommandBehavior.Default : CommandBehavior.CloseConnection), true);
        }

        public int ExecuteNonQuery(string sqlQuery, params DbParameter[] dbParameters)
        {
            return ExecuteNonQuery(CommandType.Text, sqlQuery, dbParameters);
        }

        public int ExecuteNonQuery(CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            return Run(myCommandType, sqlQuery, dbParameters, command => command.ExecuteNonQuery());
        }

        public object ExecuteScalar(string sqlQuery, params DbParameter[] dbParameters)
        {
            return ExecuteScalar(CommandType.Text, sqlQuery, dbParameters);
        }

        public object ExecuteScalar(CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            return Run(myCommandType, sqlQuery, dbParameters, command => command.ExecuteScalar());
        }

        public DataTable Fill(DataTable dataTable, string sqlQuery, params DbParameter[] dbParameters)
        {
            return Fill(dataTable, CommandType.Text, sqlQuery, dbParameters);
        }

        public DataTable Fill(DataTable dataTable, CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            Run(myCommandType, sqlQuery, dbParameters, command => new SqlDataAdapter(command).Fill(dataTable));
            return dataTable;
        }

        public DataSet Fill(DataSet dataSet, string sqlQuery, string tableName, params DbParameter[] dbParameters)
        {
            Run(CommandType.Text, sqlQuery, dbParameters, command => new SqlDataAdapter(command).Fill(dataSet, tableName));
            return dataSet;
        }

        public int ExecuteProcedure(string procedureName, params DbParameter[] dbParameters)
        {
            return ExecuteNonQuery(CommandType.StoredProcedure, procedureName, dbParameters);
        }

        /// <summary>Opens the connection and starts a transaction; a second call returns the open one.</summary>
        public IDbTransaction BeginTransaction()
        {
            if (!InTransaction)
            {
                Open();
                transaction = connection.BeginTransaction();
            }
            return transaction;
        }

        public void CommitTransaction()
        {
            if (InTransaction)
            {
                transaction.Commit();
                transaction = null;
                connection.Close();
            }
        }

        public void RollbackTransaction()
        {
            if (InTransaction)
            {
                transaction.Rollback();
                transaction = null;
                connection.Close();
            }
        }

        public void Close()
        {
            connection.Close();
        }
    }
}
