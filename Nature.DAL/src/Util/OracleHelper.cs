/*
 * Puts System.Data.OracleClient behind the IDBHelper interface. Each instance holds one
 * OracleConnection, a current OracleCommand and an OracleDataAdapter. Every execute or fill call
 * opens the connection on demand, builds or reuses a command, binds the given parameters and
 * clears them afterward. Outside a transaction, the scalar, non-query and DataTable fill calls
 * close the connection when done, and readers close it when they are closed. Inside a transaction
 * from BeginTransaction, the connection stays open and commands are enlisted until commit or
 * rollback. Calls on one instance replace this shared state, so they should not overlap.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Data.Common;
using System.Configuration;

namespace Nature.DAL.Util
{
    public class OracleHelper : DBUtil, IDBHelper
    {
        /// <summary>
        /// BeginTransaction sets this field, and it keeps the last transaction after commit or
        /// rollback. Callers can read it through GetDbTransaction.
        /// </summary>
        public OracleTransaction transaction;

        /// <summary>
        /// Returns the OracleClient provider factory, for code that builds provider-neutral objects
        /// through DbProviderFactory.
        /// </summary>
        public DbProviderFactory Instance()
        {
            return OracleClientFactory.Instance;
        }

        /// <summary>
        /// True between BeginTransaction and CommitTransaction or RollbackTransaction. While it is
        /// true, the execute and fill methods leave the connection open and enlist their commands
        /// in the transaction.
        /// </summary>
        private bool inTransaction;
        public OracleConnection connection = new OracleConnection();
        public OracleCommand command = new OracleCommand();
        public OracleDataAdapter dataAdapter = new OracleDataAdapter();
        public string FileName = "OracleHelper.txt";

        #region 构造

        /// <summary>
        /// Binds the command and the adapter's SelectCommand to this instance's connection, with
        /// empty command text. The connection string is left empty, so the first Open reads it from
        /// configuration.
        /// </summary>
        public OracleHelper()
        {
            command = new OracleCommand(string.Empty, connection);
            dataAdapter = new OracleDataAdapter(string.Empty, connection);
        }

        /// <summary>
        /// Setting the connection string before any Open means the configuration entry is never
        /// read for this instance.
        /// </summary>
        public OracleHelper(string connectionString)
            : this()
        {
            connection.ConnectionString = connectionString;
        }

        #endregion

        #region IDBHelper 成员

        /// <summary>
        /// Returns Oracle's current-date keyword, padded with spaces so it can be spliced straight
        /// into SQL text.
        /// </summary>
        public string GetDBNow()
        {
            return " SYSDATE ";
        }

        /// <summary>
        /// Selects SYSDATE from DUAL and returns the value's ToString form, so the text follows the
        /// current culture's date format.
        /// </summary>
        public string GetDBDateTime()
        {
            string strSql = " SELECT " + this.GetDBNow() + " FROM DUAL ";
            Open();
            string now = this.ExecuteScalar(CommandType.Text, strSql, null).ToString();
            if (!this.inTransaction)
            {
                connection.Close();
            }
            return now;
        }

        #endregion


        #region 数据属性和方法

        /// <summary>
        /// Setting this property changes only the flag, not the transaction. The execute methods
        /// read it to decide whether to enlist and whether to close the connection.
        /// </summary>
        public bool InTransaction
        {
            get { return inTransaction; }
            set { inTransaction = value; }
        }

        public IDbConnection GetDbConnection()
        {
            return connection;
        }

        public IDbTransaction GetDbTransaction()
        {
            return transaction;
        }

        /// <summary>
        /// Each execute call replaces the command field, so the object returned here can change
        /// from one call to the next.
        /// </summary>
        public IDbCommand GetDbCommand()
        {
            return command;
        }
        #endregion
        
        #region 数据库连接

        /// <summary>
        /// 打开一个连接
        /// </summary>
        /// <returns></returns>
        public IDbConnection Open()
        {
            int beginTime = Environment.TickCount;
            // With no connection string yet, it is read from the "Nature" entry under
            // connectionStrings, and Open is called again, which then takes the else branch. If
            // that entry is missing, the indexer returns null and reading ConnectionString throws.
            if (string.IsNullOrEmpty(connection.ConnectionString))
            {
                connection.ConnectionString = ConfigurationManager.ConnectionStrings["Nature"].ConnectionString;
                Open();
            }
            else
            {
                // Only a closed connection is opened. An already open connection is returned as it
                // is, so repeated Open calls inside a transaction have no effect.
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
            }
            return connection;
        }

        /// <summary>
        /// Only a closed connection takes the new string; if it is already open, the argument is
        /// ignored. On opening, the command and adapter are rebuilt, so any transaction set on the
        /// old ones no longer applies to them.
        /// </summary>
        public IDbConnection Open(string connectionString)
        {
            if (connection.State == ConnectionState.Closed)
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                command = new OracleCommand(string.Empty, connection);
                dataAdapter = new OracleDataAdapter(string.Empty, connection);
            }
            return connection;
        }

        #endregion
        #region SQL安全

        /// <summary>
        /// 将SQL字串进行安全转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string SqlSafe(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal. For
            // example it's becomes it''s. A null value throws.
            value = value.Replace("'", "''");

            return value;
        }

        #endregion

        #region 带参数的SQL辅助方法

        /// <summary>
        /// 将输入值转成OracleParameter
        /// </summary>
        /// <param name="targetFiled"></param>
        /// <param name="targetValue"></param>
        /// <returns></returns>
        public DbParameter MakeInParam(string targetFiled, object targetValue)
        {
            // A null value is sent as database NULL.
            OracleParameter targetParameter = null;
            if (targetValue == null) targetValue = DBNull.Value;
            // The OracleType comes from the runtime type of the value. Strings and unrecognised
            // types go as VarChar, bool as Byte, int as Int32, long as Number, double as Double
            // and byte[] as Blob. DBNull, from a null input, also falls to VarChar.
            if (targetValue is string)
            {
                // The name gets a leading colon, so "userid" becomes ":userid", which is the form
                // GetParameter writes into SQL.
                targetParameter = new OracleParameter(":" + targetFiled, OracleType.VarChar);
            }
            else if (targetValue is bool)
            {
                targetParameter = new OracleParameter(":" + targetFiled, OracleType.Byte);
            }
            else if (targetValue is DateTime)
            {
                targetParameter = new OracleParameter(":" + targetFiled, OracleType.DateTime);
            }
            else if (targetValue is int)
            {
                targetParameter = new OracleParameter(":" + targetFiled, OracleType.Int32);
            }
            else if (targetValue is long)
            {
                targetParameter = new OracleParameter(":" + targetFiled, OracleType.Number);
            }
            else if (targetValue is double)
            {
                targetParameter = new OracleParameter(":" + targetFiled, OracleType.Double);
            }
            else if (targetValue is byte[])
            {
                targetParameter = new OracleParameter(":" + targetFiled, OracleType.Blob);
            }
            else
            {
                targetParameter = new OracleParameter(":" + targetFiled, OracleType.VarChar);
            }
            targetParameter.Value = targetValue;
            return targetParameter;
        }

        /// <summary>
        /// 将输入值转成OracleParameter
        /// </summary>
        /// <param name="targetFiled"></param>
        /// <param name="targetValue"></param>
        /// <returns></returns>
        public DbParameter[] MakeParameters(string targetFiled, object targetValue)
        {
            // Returns null rather than an empty array when the name or the value is null. The
            // execute methods accept a null array and bind nothing.
            DbParameter[] targetParameters = null;
            if (targetFiled != null && targetValue != null)
            {
                targetParameters = new DbParameter[1];
                targetParameters[0] = this.MakeInParam(targetFiled, targetValue);
            }
            return targetParameters;
        }

        /// <summary>
        /// 将输入值转成OracleParameter
        /// </summary>
        /// <param name="targetFileds"></param>
        /// <param name="targetValues"></param>
        /// <returns></returns>
        public DbParameter[] MakeParameters(string[] targetFileds, object[] targetValues)
        {
            // Pairs names and values by index and sizes the result from the names array. A shorter
            // values array throws IndexOutOfRangeException, and extra values are ignored. If
            // either array is null, the result is empty rather than null.
            DbParameter[] targetParameters = new DbParameter[0];
            if (targetFileds != null && targetValues != null)
            {
                targetParameters = new DbParameter[targetFileds.Length];
                for (int i = 0; i < targetFileds.Length; i++)
                {
                    targetParameters[i] = this.MakeInParam(targetFileds[i], targetValues[i]);
                }
            }
            return targetParameters;
        }
        /// <summary>
        /// 添加到SQL
        /// </summary>
        /// <param name="commandParameters">SQL参数数组</param>
        public void AttachParameters(IDbCommand myTargetDbCommand, IDataParameter[] commandParameters)
        {
            ((OracleCommand)myTargetDbCommand).Parameters.AddRange(commandParameters);
        }

        /// <summary>
        /// 添加到DataAdapter
        /// </summary>
        /// <param name="commandParameters">SQL参数数组</param>
        public void AttachAdapterParameters(IDataParameter[] commandParameters)
        {
            // The next DataTable Fill that gets no parameter array uses these parameters, and its
            // finally then clears them. The DataSet Fill overloads build a new adapter, so
            // parameters attached here do not reach them.
            this.AttachParameters(this.dataAdapter.SelectCommand, commandParameters);
        }

        /// <summary>
        /// 执行输出输入参数过程oracle
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="dbType"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public DbParameter MakeOutParam(string paramName, DbType DbType, int Size)
        {
            // The name is used exactly as given, with no colon added. The value stays unset
            // because MakeParam skips assignment for an output parameter with a null value.
            return MakeParam(paramName, DbType, Size, ParameterDirection.Output, null);
        }

        public DbParameter MakeInParam(string paramName, DbType DbType, int Size, object Value)
        {
            // Unlike the two-argument MakeInParam, the name gets no colon prefix, and the type
            // comes from the DbType argument instead of from the value.
            return MakeParam(paramName, DbType, Size, ParameterDirection.Input, Value);
        }

        /// <summary>
        /// 执行输入输出参数过程oracle
        /// </summary>
        /// <param name="paramName"></param>
        /// <param name="DbType"></param>
        /// <param name="Size"></param>
        /// <param name="Direction"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public DbParameter MakeParam(string paramName, DbType DbType, int Size, ParameterDirection Direction, object Value)
        {
            OracleParameter param = new OracleParameter();
            param.ParameterName = paramName;
            // Setting DbType gives the parameter the OracleType that matches it.
            param.DbType = DbType;
            // A Size of zero or less leaves the provider's default size.
            if (Size > 0)
            {
                param.Size = Size;
            }
            param.Direction = Direction;
            // Only an output parameter with a null value skips this assignment. Every other case
            // assigns Value as given, including null.
            if ((!(Direction == ParameterDirection.Output && Value == null)))
                param.Value = Value;

            return param;
        }

        /// <summary>
        /// SQL参数
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public string GetParameter(string parameter)
        {
            // Builds the placeholder for a named parameter. For example "userid" gives " :userid
            // ", which matches the name the two-argument MakeInParam produces.
            return " :" + parameter + " ";
        }

        /// <summary>
        /// SQL拼接用符号
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public string PlusSign(params string[] values)
        {
            // Joins the given expressions with Oracle's || operator. For example ("a", "b") builds
            // "a || b || " and then drops the last four characters to leave "a || b". With no
            // arguments it returns " || " alone.
            string returnString = string.Empty;
            for (int i = 0; i < values.Length; i++)
            {
                returnString = returnString + values[i] + " || ";
            }
            if (!string.IsNullOrEmpty(returnString))
            {
                returnString = returnString.Substring(0, returnString.Length - 4);
            }
            else
            {
                returnString = " || ";
            }
            return returnString;
        }

        #endregion

        /// <summary>
        /// 运行SQL语句
        /// </summary>
        /// <param name="sqlQuery">查询语句</param>
        /// <returns>返回读取器</returns>
        public IDataReader ExecuteReader(string sqlQuery)
        {
            // Reuses the current command and changes only its type and text, unlike the overloads
            // that build a fresh command.
            Open();
            command.CommandType = CommandType.Text;
            command.CommandText = sqlQuery;
            if (InTransaction)
            {
                command.Transaction = transaction;
            }
            // Outside a transaction, closing the reader closes the connection; inside one, the
            // connection stays open for the transaction.
            OracleDataReader returnReader = command.ExecuteReader(InTransaction ? CommandBehavior.Default : CommandBehavior.CloseConnection);
            WriteLog(sqlQuery);
            return returnReader;
        }

        /// <summary>
        /// 运行SQL语句
        /// </summary>
        /// <param name="sqlQuery">查询语句</param>
        /// <param name="dbParameters">参数对象</param>
        /// <returns>返回读取器</returns>
        public IDataReader ExecuteReader(string sqlQuery, params DbParameter[] dbParameters)
        {
            return ExecuteReader(CommandType.Text, sqlQuery, dbParameters);
        }

        /// <summary>
        /// 运行SQL语句
        /// </summary>
        /// <param name="myCommandType">SQL类型</param>
        /// <param name="sqlQuery">查询语句</param>
        /// <param name="dbParameters">参数对象</param>
        /// <returns></returns>
        public IDataReader ExecuteReader(CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            // Opens the connection if it is closed. The reader must be closed before other calls
            // reuse the connection.
            Open();
            // A new command replaces the field on each call, so GetDbCommand afterward returns
            // this one.
            command = new OracleCommand(sqlQuery, connection);
            command.CommandType = myCommandType;
            if (transaction != null)
            {
                command.Transaction = transaction;
            }
            if (dbParameters != null)
            {
                command.Parameters.Clear();
                for (int i = 0; i < dbParameters.Length; i++)
                {
                    if (dbParameters[i] != null)
                    {
                        command.Parameters.Add(dbParameters[i]);
                    }
                }
            }
            OracleDataReader returnReader = command.ExecuteReader(InTransaction ? CommandBehavior.Default : CommandBehavior.CloseConnection);
            command.Parameters.Clear();
            WriteLog(sqlQuery);
            return returnReader;
        }


        /// <summary>
        /// 运行不带参数的SQL语句
        /// </summary>
        /// <param name="sqlQuery">SQL语句</param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sqlQuery)
        {
            // The null argument becomes a null parameter array, so no parameters are bound.
            return ExecuteNonQuery(CommandType.Text, sqlQuery, null);
        }
        public int ExecuteNonQuery(string sqlQuery,params DbParameter[] dbParameters)
        {
            return ExecuteNonQuery(CommandType.Text,sqlQuery,dbParameters);
        }
        /// <summary>
        /// 带参数的SQL
        /// </summary>
        /// <param name="myCommandType">sql类型</param>
        /// <param name="sqlQuery">sql语句</param>
        /// <param name="dbParameters">sql参数</param>
        /// <returns></returns>
        public int ExecuteNonQuery(System.Data.CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            // This local hides the field of the same name. It stays null outside a transaction, so
            // the command is not enlisted.
            OracleTransaction transaction = null;
            if (InTransaction)
            {
                transaction = this.transaction;
            }
            return ExecuteNonQuery(transaction, myCommandType, sqlQuery, dbParameters);
        }

        /// <summary>
        /// The core non-query path. It opens the connection if needed, builds a fresh command on
        /// the shared connection, enlists the given transaction and binds the non-null parameters.
        /// The count it returns is the rows affected by INSERT, UPDATE or DELETE, and -1 for other
        /// statements.
        /// </summary>
        public int ExecuteNonQuery(IDbTransaction myOleDbTransaction, CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            Open();
            command = new OracleCommand(sqlQuery, connection);
            command.CommandType = myCommandType;
            if (myOleDbTransaction != null)
            {
                // The cast means the transaction must be an OracleTransaction, such as the one
                // BeginTransaction returns.
                command.Transaction = (OracleTransaction)myOleDbTransaction;
            }
            if (dbParameters != null)
            {
                command.Parameters.Clear();
                for (int i = 0; i < dbParameters.Length; i++)
                {
                    // Null entries are skipped, so a params array with gaps still binds the rest.
                    if (dbParameters[i] != null)
                    {
                        command.Parameters.Add(dbParameters[i]);
                    }
                }
            }
            int rowsAffected;
            try
            {
                rowsAffected = command.ExecuteNonQuery();
            }
            finally
            {
                // Even when the statement throws, the parameters are cleared and, outside a
                // transaction, the connection is closed. Clearing frees the same parameter objects
                // to be added to another command. WriteLog below runs only when the statement
                // succeeds.
                command.Parameters.Clear();
                if (!this.inTransaction)
                {
                    connection.Close();
                }
            }
            WriteLog(sqlQuery);
            return rowsAffected;
        }

        #region ExecuteScalar方法
        /// <summary>
        /// 运行不带参数的SQL语句
        /// </summary>
        /// <param name="sqlQuery">SQL语句</param>
        /// <returns></returns>
        public object ExecuteScalar(string sqlQuery)
        {
            return ExecuteScalar(CommandType.Text, sqlQuery, null);
        }
        public object ExecuteScalar(string sqlQuery, params DbParameter[] dbParameters)
        {
            return ExecuteScalar(CommandType.Text, sqlQuery, dbParameters);
        }

        public object ExecuteScalar(System.Data.CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            OracleTransaction transaction = null;
            if (InTransaction)
            {
                transaction = this.transaction;
            }
            return ExecuteScalar(transaction, myCommandType, sqlQuery, dbParameters);
        }

        /// <summary>
        /// Follows the same steps as the non-query path but returns the first column of the first
        /// row. It returns null when there is no row and DBNull when the value is NULL, and
        /// Convert.ToString turns both into an empty string.
        /// </summary>
        public object ExecuteScalar(IDbTransaction myOleDbTransaction, CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            Open();
            command = new OracleCommand(sqlQuery, connection);
            command.CommandType = myCommandType;
            if (myOleDbTransaction != null)
            {
                command.Transaction = (OracleTransaction)myOleDbTransaction;
            }
            if (dbParameters != null)
            {
                command.Parameters.Clear();
                for (int i = 0; i < dbParameters.Length; i++)
                {
                    if (dbParameters[i] != null)
                    {
                        command.Parameters.Add(dbParameters[i]);
                    }
                }
            }

            object returnValue;
            try
            {
                returnValue = command.ExecuteScalar();
            }
            finally
            {
                command.Parameters.Clear();
                if (!this.inTransaction)
                {
                    connection.Close();
                }
            }
            WriteLog(sqlQuery);
            return returnValue;
        }
        #endregion

        #region Fill方法
        public DataTable Fill(DataTable dataTable, string sqlQuery)
        {
            return Fill(dataTable, CommandType.Text, sqlQuery, null);
        }

        public DataTable Fill(DataTable dataTable, string sqlQuery, params DbParameter[] dbParameters)
        {
            return Fill(dataTable, CommandType.Text, sqlQuery, dbParameters);
        }

        public DataTable Fill(DataTable dataTable, CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters)
        {
            Open();
            // Reuses the adapter's SelectCommand, changing only its text and type. Fill adds rows
            // to the given table and creates any columns it lacks. Because Open runs first, the
            // connection is already open when Fill starts, so Fill leaves it open; the finally
            // then closes it outside a transaction.
            dataAdapter.SelectCommand.CommandText = sqlQuery;
            dataAdapter.SelectCommand.CommandType = myCommandType;
            if (InTransaction)
            {
                dataAdapter.SelectCommand.Transaction = transaction;
            }
            if (dbParameters != null)
            {
                dataAdapter.SelectCommand.Parameters.Clear();
                for (int i = 0; i < dbParameters.Length; i++)
                {
                    if (dbParameters[i] != null)
                    {
                        dataAdapter.SelectCommand.Parameters.Add(dbParameters[i]);
                    }
                }
            }
            try
            {
                dataAdapter.Fill(dataTable);
            }
            finally
            {
                dataAdapter.SelectCommand.Parameters.Clear();
                if (!this.inTransaction)
                {
                    connection.Close();
                }
            }
            WriteLog(sqlQuery);
            return dataTable;
        }

        public DataSet Fill(DataSet dataSet, string sqlQuery, string tableName)
        {
            return Fill(dataSet, CommandType.Text, sqlQuery, tableName, null);
        }

        public DataSet Fill(DataSet dataSet, string sqlQuery, string tableName, params DbParameter[] dbParameters)
        {
            return Fill(dataSet, CommandType.Text, sqlQuery, tableName, dbParameters);
        }

        public DataSet Fill(DataSet dataSet, CommandType myCommandType, string sqlQuery, string tableName, params DbParameter[] dbParameters)
        {
            // Builds a new adapter on each call and does not call Open. DataAdapter.Fill opens a
            // closed connection itself and closes it again afterward, so the connection ends in
            // the state it started in.
            dataAdapter = new OracleDataAdapter(sqlQuery, connection);
            dataAdapter.SelectCommand.CommandType = myCommandType;
            if (InTransaction)
            {
                dataAdapter.SelectCommand.Transaction = transaction;
            }
            if (dbParameters != null)
            {
                dataAdapter.SelectCommand.Parameters.Clear();
                for (int i = 0; i < dbParameters.Length; i++)
                {
                    if (dbParameters[i] != null)
                    {
                        dataAdapter.SelectCommand.Parameters.Add(dbParameters[i]);
                    }
                }
            }
            // Rows go into the table named by tableName, which is created in the dataset if it
            // does not exist.
            dataAdapter.Fill(dataSet, tableName);
            dataAdapter.SelectCommand.Parameters.Clear();
            WriteLog(sqlQuery);
            return dataSet;
        }
        #endregion

        #region ExecuteProcedure方法
        /// <summary>
        /// 执行不带参数的存储过程
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <returns>返回受影响行数</returns>
        public int ExecuteProcedure(string procedureName)
        {
            // Stored procedures go through ExecuteNonQuery with CommandType.StoredProcedure. The
            // procedure name becomes the command text, and the same rows-affected rule applies.
            return ExecuteNonQuery(CommandType.StoredProcedure, procedureName, null);
        }

        /// <summary>
        /// 执行带参数的存储过程
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="dbParameters">参数对象</param>
        /// <returns>返回受影响行数</returns>
        public int ExecuteProcedure(string procedureName, params DbParameter[] dbParameters)
        {
            return ExecuteNonQuery(CommandType.StoredProcedure, procedureName, dbParameters);
        }

        /// <summary>
        /// 执行带参数的存储过程
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="tableName">表名</param>
        /// <param name="dbParameters">参数对象</param>
        /// <returns>返回结果表</returns>
        public DataTable ExecuteProcedureForDataTable(string procedureName, string tableName, params DbParameter[] dbParameters)
        {
            // Runs the procedure through the DataTable Fill path. The result table carries the
            // given name, and the connection closes afterward outside a transaction.
            DataTable returnValue = new DataTable(tableName);
            Fill(returnValue, CommandType.StoredProcedure, procedureName, dbParameters);
            return returnValue;
        } 
        #endregion

        #region 事务

        /// <summary>
        /// Opens the connection if it is closed. A second call while a transaction is active returns
        /// the existing transaction instead of nesting a new one.
        /// </summary>
        public IDbTransaction BeginTransaction()
        {
            if (!InTransaction)
            {
                Open();
                transaction = connection.BeginTransaction();
                // This enlists the current command and the adapter's SelectCommand, which are the
                // ones the one-argument ExecuteReader and the DataTable Fill reuse. Calls that
                // build a new command enlist through their transaction argument instead.
                command.Transaction = transaction;
                dataAdapter.SelectCommand.Transaction = transaction;
                // Set only once the transaction has begun, so a failure leaves the helper outside one.
                InTransaction = true;
            }
            return transaction;
        }

        /// <summary>
        /// Does nothing when no transaction is active.
        /// </summary>
        public void CommitTransaction()
        {
            if (InTransaction)
            {
                // The flag is cleared after Commit, so if Commit throws, RollbackTransaction still
                // rolls back; the connection stays open for the next call to close.
                transaction.Commit();
                InTransaction = false;
            }
        }

        /// <summary>
        /// Does nothing when no transaction is active. The flag is cleared before Rollback, so if
        /// Rollback throws, the helper already counts as outside a transaction, and the next
        /// execute call closes the connection. The connection itself is not closed here.
        /// </summary>
        public void RollbackTransaction()
        {
            if (InTransaction)
            {
                InTransaction = false;
                transaction.Rollback();
            }
        }

        #endregion

        #region 以下是 WriteLog
        /// <summary>
        /// 写SQL语句到文本
        /// </summary>
        /// <param name="sqlQuery"></param>
        public void WriteLog(string sqlQuery)
        {
        }

        /// <summary>
        /// 写SQL语句到指定文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sqlQuery"></param>
        public void WriteLog(string fileName, string sqlQuery)
        {
        }
        #endregion

        #region 以下是属性和方法

        /// <summary>
        /// Closes and then disposes this instance's connection. The command and the adapter are not
        /// disposed here.
        /// </summary>
        public void Close()
        {
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
            }
        }

        #endregion

    }
}
