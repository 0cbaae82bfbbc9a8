/*
 * Abstracts what differs between database servers so that services can build one SQL statement for
 * either: fragments of SQL text, named parameters, the statement runners and a transaction.
 * SqlHelper, for one, opens and closes its connection around each call. Between BeginTransaction
 * and CommitTransaction or RollbackTransaction it keeps the connection open, so those statements
 * share one connection.
 */
using System.Data;
using System.Data.Common;

namespace Nature.DAL.Util
{
    /// <summary>
    /// What the services ask of a database helper. DBUtil.GetInstance hands out the helper for the
    /// database that the "Nature" connection names.
    /// </summary>
    public interface IDBHelper
    {
        string GetDBNow();
        string GetDBDateTime();
        string GetParameter(string parameter);
        string PlusSign(params string[] values);

        DbParameter MakeInParam(string targetFiled, object targetValue);
        DbParameter[] MakeParameters(string targetFiled, object targetValue);
        DbParameter[] MakeParameters(string[] targetFileds, object[] targetValues);

        IDataReader ExecuteReader(string sqlQuery, params DbParameter[] dbParameters);
        IDataReader ExecuteReader(CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters);
        int ExecuteNonQuery(string sqlQuery, params DbParameter[] dbParameters);
        int ExecuteNonQuery(CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters);
        object ExecuteScalar(string sqlQuery, params DbParameter[] dbParameters);
        object ExecuteScalar(CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters);
        DataTable Fill(DataTable dataTable, string sqlQuery, params DbParameter[] dbParameters);
        DataTable Fill(DataTable dataTable, CommandType myCommandType, string sqlQuery, params DbParameter[] dbParameters);
        DataSet Fill(DataSet dataSet, string sqlQuery, string tableName, params DbParameter[] dbParameters);
        int ExecuteProcedure(string procedureName, params DbParameter[] dbParameters);

        IDbTransaction BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        void Close();
    }
}
