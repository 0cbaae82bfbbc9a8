/*
 * Reads and writes rows of the PracticeResult table, where each row is one problem within one
 * practice and is identified by the PracticeID and ProblemID pair. Every method is static and
 * shares no state: it takes a helper from DBUtil.GetInstance, builds parameterized SQL through
 * MakeInParam, and then does one of three things. Queries that return many rows fill a DataTable
 * and copy each row into a Model.PracticeResult. Single-row lookups read through a data reader.
 * Writes call ExecuteNonQuery and pass its affected-row count back to the caller. Right is always
 * written as [Right] because RIGHT is a reserved word in SQL Server.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Nature.DAL.Util;
using System.Data.Common;

namespace Nature.DAL
{
    /// <summary>
    /// 练习结果数据访问类
    /// </summary>
    public class PracticeResultService
    {
        /// <summary>
        /// 取所有练习结果
        /// </summary>
        /// <returns>练习结果集</returns>
        public static List<Model.PracticeResult> GetAllPracticeResults()
        {
            // No filter or ORDER BY is applied, so every row is loaded into memory and rows come
            // back in whatever order the server returns them.
            string commandText = @"select PracticeID,ProblemID,Result,Scored,Score,[Right],TimeSpend from PracticeResult";

            IDBHelper db = DBUtil.GetInstance();
            List<Model.PracticeResult> results = new List<Model.PracticeResult>();

            DataTable tb = new DataTable();
            db.Fill(tb, commandText);
            foreach (DataRow row in tb.Rows)
            {
                Model.PracticeResult result = new Model.PracticeResult();
                // The Convert calls throw on DBNull, so a NULL in PracticeID, ProblemID, Scored,
                // Score, Right or TimeSpend fails the whole load. Result is the only column passed
                // through DB2Value with a fallback argument.
                result.PracticeID = Convert.ToInt32(row["PracticeID"]);
                result.ProblemID = Convert.ToInt32(row["ProblemID"]);
                result.Result = DBUtil.DB2Value(row["Result"], "").ToString();
                result.Scored = Convert.ToBoolean(row["Scored"]);
                result.Score = Convert.ToDouble(row["Score"]);
                result.Right = Convert.ToBoolean(row["Right"]);
                result.TimeSpend = Convert.ToInt32(row["TimeSpend"]);
                results.Add(result);
            }
            return results;
        }


        /// <summary>
        /// 通过练习号取练习结果
        /// </summary>
        /// <returns>结果集</returns>
        public static List<Model.PracticeResult> GetPracticeResultsByPracticeID(int practiceID)
        {
            // Returns one entry per problem recorded for the practice. An unknown practiceID gives
            // an empty list, not null.
            string commandText = @"select PracticeID,ProblemID,Result,Scored,Score,[Right],TimeSpend from PracticeResult where PracticeID=@PracticeID";

            IDBHelper db = DBUtil.GetInstance();
            List<Model.PracticeResult> results = new List<Model.PracticeResult>();

            DataTable tb = new DataTable();
            db.Fill(tb, commandText, db.MakeInParam("PracticeID", practiceID));
            foreach (DataRow row in tb.Rows)
            {
                Model.PracticeResult result = new Model.PracticeResult();
                result.PracticeID = Convert.ToInt32(row["PracticeID"]);
                result.ProblemID = Convert.ToInt32(row["ProblemID"]);
                result.Result = DBUtil.DB2Value(row["Result"], "").ToString();
                result.Scored = Convert.ToBoolean(row["Scored"]);
                result.Score = Convert.ToDouble(row["Score"]);
                result.Right = Convert.ToBoolean(row["Right"]);
                result.TimeSpend = Convert.ToInt32(row["TimeSpend"]);
                results.Add(result);
            }
            return results;
        }

        /// <summary>
        /// 通过题号取历史答案
        /// </summary>
        /// <returns>结果集</returns>
        public static ArrayList GetHistoryAnswer(int problemid)
        {
            // Collects earlier wrong answers to one problem. A row is included only if its
            // practice has Finished = 1 and the row has [Right] = 0.
            string commandText = @"select pr.result,p.startTime from practiceResult pr inner join practice p on p.practiceid = pr.practiceid";
            // Sorting by descending practiceID puts the highest practice number first.
            commandText += " where p.Finished =1 and [Right] = 0 and pr.problemid = @problemID order by p.practiceID desc";

            IDBHelper db = DBUtil.GetInstance();
            DataTable tb = new DataTable();
            ArrayList answers = new ArrayList();

            db.Fill(tb, commandText, db.MakeInParam("problemID", problemid));
            foreach (DataRow row in tb.Rows)
            {
                // Entries go into an untyped ArrayList as Data values, so callers must cast each
                // entry back to Data. Column positions 0 and 1 follow the select list (result,
                // startTime). A NULL startTime makes Convert.ToDateTime throw.
                Data d = default(Data);
                d.result = row[0].ToString();
                d.startTime = Convert.ToDateTime(row[1]);
                answers.Add(d);
            }
            return answers;
        }




        /// <summary>
        ///  通过练习号和习题号取练习结果
        /// </summary>
        /// <returns>练习结果。</returns>
        public static Model.PracticeResult GetPracticeResultByID(int practiceID, int problemID)
        {
            Model.PracticeResult result;
            // PracticeID and ProblemID are not selected because the caller already supplies them.
            // They are copied from the arguments below.
            string commandText = @"select Result,Scored,Score,[Right],TimeSpend from PracticeResult where PracticeID=@practiceID and ProblemID=@problemID";
            IDBHelper db = DBUtil.GetInstance();

            using (IDataReader dr = db.ExecuteReader(commandText, db.MakeInParam("practiceID", practiceID), db.MakeInParam("problemID", problemID)))
            {
                // Only the first matching row is read. If more rows share the pair, the extra rows
                // are ignored.
                if (dr.Read())
                {
                    result = new Model.PracticeResult();
                    result.PracticeID = practiceID;
                    result.ProblemID = problemID;
                    result.Result = DBUtil.DB2Value(dr["Result"], "").ToString();
                    result.Scored = Convert.ToBoolean(dr["Scored"]);
                    result.Score = Convert.ToDouble(dr["Score"]);
                    result.Right = Convert.ToBoolean(dr["Right"]);
                    result.TimeSpend = Convert.ToInt32(dr["TimeSpend"]);
                    // Returning from inside the using block still disposes the reader before the
                    // caller gets the result.
                    return result;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    // Callers must check for null, which means no row exists for this practice and
                    // problem pair.
                    return null;
                }
            }


        }

        /// <summary>
        ///  通过练习号和习题号取练习结果的用户答案
        /// </summary>
        /// <returns>练习结果的用户答案。</returns>
        public static string GetAnswerByID(int practiceID, int problemID)
        {
            string answer;
            // Lightweight lookup that fetches only the stored answer text, without the score
            // fields.
            string commandText = @"select Result from PracticeResult where PracticeID=@practiceID and ProblemID=@problemID";
            IDBHelper db = DBUtil.GetInstance();

            using (IDataReader dr = db.ExecuteReader(commandText, db.MakeInParam("practiceID", practiceID), db.MakeInParam("problemID", problemID)))
            {
                if (dr.Read())
                {
                    answer = Convert.ToString(DBUtil.DB2Value(dr["Result"], ""));
                    return answer;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    // A missing row gives an empty string rather than null, so callers can use the
                    // value without a null check.
                    return "";
                }
            }


        }

        /// <summary>
        /// 增加习题的练习结果
        /// </summary>
        /// <param name="result">练习结果实体类</param>
        /// <returns>受影响的行数</returns>
        public static int AddPracticeResult(Model.PracticeResult result)
        {
            // Inserts a row for one problem in one practice. All seven columns come from the
            // entity, and the return value is the affected-row count from ExecuteNonQuery.
            string commandText = @"insert into PracticeResult (PracticeID,ProblemID,Result,Scored,Score,[Right],TimeSpend) values (@PracticeID,@ProblemID,@Result,@Scored,@Score,@Right,@TimeSpend)";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] paramList ={
                       db.MakeInParam("PracticeID",result.PracticeID),
                       db.MakeInParam("ProblemID",result.ProblemID),
				       db.MakeInParam("Result",result.Result),
				       db.MakeInParam("Scored",result.Scored),
				       db.MakeInParam("Score",result.Score),
				       db.MakeInParam("Right",result.Right),
				       db.MakeInParam("TimeSpend",result.TimeSpend)
           };

            return db.ExecuteNonQuery(commandText, paramList);
        }


        /// <summary>
        /// 改变习题的练习结果
        /// </summary>
        /// <param name="result">练习结果类</param>
        /// <returns>受影响的行数</returns>
        public static int UpdatePracticeResult(Model.PracticeResult result)
        {
            // Overwrites every data column of the row that matches the entity's PracticeID and
            // ProblemID. The key columns are used only in the WHERE clause, so this cannot move a
            // row to another pair. If no row matches, nothing is changed and the returned count is
            // 0.
            string commandText = @"update PracticeResult set Result=@Result,Scored=@Scored,Score=@Score,[Right]=@Right,TimeSpend=@TimeSpend where PracticeID=@PracticeID and ProblemID=@ProblemID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] paramList ={
                       db.MakeInParam("PracticeID",result.PracticeID),
                       db.MakeInParam("ProblemID",result.ProblemID),
				       db.MakeInParam("Result",result.Result),
				       db.MakeInParam("Scored",result.Scored),
				       db.MakeInParam("Score",result.Score),
				       db.MakeInParam("Right",result.Right),
				       db.MakeInParam("TimeSpend",result.TimeSpend)
           };

            return db.ExecuteNonQuery(commandText, paramList);

        }
        /// <summary>
        /// 改变习题的练习结果
        /// </summary>
        /// <param name="practiceID">练习号</param>
        /// <param name="problemID">习题号</param>
        /// <param name="result">玩家结果</param>
        /// <returns>受影响的行数</returns>
        public static int UpdatePracticeResult(int practiceID, int problemID, string result)
        {
            // Changes only the stored answer. Scored, Score, Right and TimeSpend keep their
            // current values, so an answer can be saved before it is graded.
            string commandText = @"update PracticeResult set Result=@Result where PracticeID=@PracticeID and ProblemID=@ProblemID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] paramList ={
                       db.MakeInParam("PracticeID",practiceID),
                       db.MakeInParam("ProblemID",problemID),
                       db.MakeInParam("Result",DBUtil.Null2DB(result))
           };

            return db.ExecuteNonQuery(commandText, paramList);

        }

        /// <summary>
        /// 改变习题的练习结果
        /// </summary>
        /// <param name="practiceID">练习号</param>
        /// <param name="problemID">习题号</param>
        /// <param name="result">玩家结果</param>
        /// <param name="scored">是否被评分</param>
        /// <param name="score">评分</param>
        /// <param name="right">是否正确</param>
        /// <param name="timeSpend">用时</param>
        /// <returns>受影响的行数</returns>
        public static int UpdatePracticeResult(int practiceID, int problemID,string result,bool scored,double score,bool right,int timeSpend)
        {
            // Same SQL and bindings as the entity overload, but with the values given as separate
            // arguments, so a caller can update a row without building a Model.PracticeResult.
            string commandText = @"update PracticeResult set Result=@Result,Scored=@Scored,Score=@Score,[Right]=@Right,TimeSpend=@TimeSpend where PracticeID=@PracticeID and ProblemID=@ProblemID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] paramList ={
                       db.MakeInParam("PracticeID",practiceID),
                       db.MakeInParam("ProblemID",problemID),
				       db.MakeInParam("Result",result),
				       db.MakeInParam("Scored",scored),
				       db.MakeInParam("Score",score),
				       db.MakeInParam("Right",right),
				       db.MakeInParam("TimeSpend",timeSpend)
           };

            return db.ExecuteNonQuery(commandText, paramList);

        }

        /// <summary>
        /// 取练习中作答错误的习题编号列表
        /// </summary>
        /// <returns>练习。</returns>
        public static List<int> GetErrorPracticeResults(int practiceID)
        {
            List<int> problems = new List<int>();

            IDBHelper db = DBUtil.GetInstance();

            // Returns only problem numbers for rows whose [Right] is 0 in this practice. The list
            // follows the server's row order, since no ORDER BY is given.
            string commandText = @"select problemID from PracticeResult where [Right]=0 and PracticeID=@PracticeID";

            DataTable tb = new DataTable();
            db.Fill(tb, commandText, db.MakeInParam("PracticeID", practiceID));

            foreach (DataRow row in tb.Rows)
            {
                // Reads by position 0, which matches the single selected column problemID.
                problems.Add(Convert.ToInt32(row[0]));
            }

            return problems;
        }

        /// <summary>
        /// 取练习中满足查询条件的习题的访问结果
        /// </summary>
        /// <param name="practiceID">练习号。</param>
        /// <param name="noAnswer">作答标记。</param>
        /// <param name="markID">收藏标记。</param>
        /// <returns>练习结果集。</returns>
        public static List<Model.PracticeResult> GetPracticeResultByCondition(int practiceID, bool noAnswer, int markID)
        {
            string commandText = string.Empty;
            DbParameter[] paramList;
            IDBHelper db = DBUtil.GetInstance();
            List<Model.PracticeResult> results = new List<Model.PracticeResult>();

            // The branches are checked in order, and noAnswer takes precedence over markID. For
            // example, noAnswer = true with markID = 3 runs only the unanswered query and ignores
            // the favorite filter.
            if (noAnswer)
            {
                // Matches rows whose Result is NULL or exactly empty. LIKE '' contains no
                // wildcard, so it matches only the empty string. No UserProblem join is done here.
                commandText = @"select PracticeID,ProblemID,Result,Scored,Score,[Right],TimeSpend from PracticeResult  where (Result like '' or result is null) and PracticeID=@PracticeID";          
                paramList = new DbParameter[] { db.MakeInParam("PracticeID", practiceID) };
            }
            else if (markID == 0)
            {
                // With markID 0 there is no favorite filter, but the inner join still keeps only
                // problems that have a UserProblem row for the practice's user. Each matching
                // UserProblem row produces its own output row.
                commandText = @"select pr.PracticeID,pr.ProblemID,Result,Scored,Score,[Right],TimeSpend from PracticeResult pr 
                             inner join Practice p on p.PracticeID=pr.PracticeID 
                             inner join UserProblem up on up.UserID=p.UserID and pr.ProblemID=up.ProblemID 
                             where pr.practiceID=@PracticeID";
                paramList = new DbParameter[] { db.MakeInParam("PracticeID", practiceID) };
            }
            else
            {
                // A nonzero markID is compared with FavoriteID. For example, practiceID = 10 and
                // markID = 3 returns the results of practice 10 whose UserProblem row for that
                // user has FavoriteID = 3.
                commandText = @"select pr.PracticeID,pr.ProblemID,Result,Scored,Score,[Right],TimeSpend from PracticeResult pr 
                             inner join Practice p on p.PracticeID=pr.PracticeID 
                             inner join UserProblem up on up.UserID=p.UserID and pr.ProblemID=up.ProblemID 
                             where pr.practiceID=@PracticeID and FavoriteID=@FavoriteID";
                paramList = new DbParameter[] { db.MakeInParam("PracticeID", practiceID),db.MakeInParam("FavoriteID", markID) };
            }

            DataTable tb = new DataTable();
            // All three branches select columns under the same names, so the single mapping loop
            // below works for whichever query was chosen.
            db.Fill(tb, commandText, paramList);

            foreach (DataRow row in tb.Rows)
            {
                Model.PracticeResult result = new Model.PracticeResult();
                result.PracticeID = Convert.ToInt32(row["PracticeID"]);
                result.ProblemID = Convert.ToInt32(row["ProblemID"]);
                result.Result = DBUtil.DB2Value(row["Result"], "").ToString();
                result.Scored = Convert.ToBoolean(row["Scored"]);
                result.Score = Convert.ToDouble(row["Score"]);
                result.Right = Convert.ToBoolean(row["Right"]);
                result.TimeSpend = Convert.ToInt32(row["TimeSpend"]);
                results.Add(result);
            }

            // An empty list means no row matched the chosen condition. The method never returns
            // null.
            return results;
        }



    }
}
