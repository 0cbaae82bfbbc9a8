/*
 * Reads and writes Practice rows and the PracticeResult rows tied to them. Each method gets a
 * fresh IDBHelper from DBUtil.GetInstance and runs its own parameterised statement, so no state is
 * shared between calls. The ID that AddPractice returns is the key the other methods take:
 * InitPracticeProblems seeds PracticeResult rows, ModifyPractice stamps EndTime and writes timing
 * and counts, and GetRightCount and GetCountsByPracticeID read the results back. The
 * row-to-Practice mapping is repeated in GetAllPractices, GetPracticeByID, GetPracticeByContentID,
 * GetPracticeByTypeID and QueryPractice, so a column change must be made in all five.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Nature.Model;
using Nature.DAL.Util;

namespace Nature.DAL
{
    /// <summary>
    /// All members are static. Columns mapped with plain Convert calls (PracticeID, UserID,
    /// StartTime, During, Finished, PracticeType) must be non-null, since Convert.ToInt32 and
    /// Convert.ToDateTime throw InvalidCastException on DBNull. ContentID and the three count
    /// columns instead go through DBUtil.DB2Value with 0 as its second argument.
    /// </summary>
    public class PracticeService
    {
        /// <summary>
        /// 获取所有练习
        /// </summary>
        /// <returns></returns>
        public static List<Practice> GetAllPractices()
        {
            // Loads every practice of every user, with no filter or paging; an empty table gives
            // an empty list.
            string sql = @"select PracticeID,UserID,ContentID, PracticeTitle,StartTime,During,EndTime,Finished,PracticeType,TotalCount,ObjectiveCount,ObjectiveRightCount from Practice";

            IDBHelper db = DBUtil.GetInstance();

            List<Practice> practices = new List<Practice>();
            DataTable dt = new DataTable();
            // Fill pulls the whole result into the DataTable before mapping, so no reader stays
            // open while the loop runs.
            db.Fill(dt, sql);

            Practice practice;
            foreach (DataRow dr in dt.Rows)
            {
                practice = new Practice();

                practice.PracticeID = Convert.ToInt32(dr["PracticeID"]);
                practice.UserID = Convert.ToInt32(dr["UserID"]);
                practice.ContentID = Convert.ToInt32(DBUtil.DB2Value(dr["ContentID"], 0));
                practice.PracticeTitle = dr["PracticeTitle"].ToString();
                practice.StartTime = Convert.ToDateTime(dr["StartTime"]);
                practice.During = Convert.ToInt32(dr["During"]);
                // AddPractice's insert does not write EndTime and only ModifyPractice sets it, so
                // this column goes through DBUtil.DBDateTime2Null rather than Convert.ToDateTime.
                practice.EndTime = DBUtil.DBDateTime2Null(dr["EndTime"]);
                practice.Finished = Convert.ToInt32(dr["Finished"]);
                practice.PracticeType = Convert.ToInt32(dr["PracticeType"]);
                practice.TotalCount = Convert.ToInt32(DBUtil.DB2Value(dr["TotalCount"], 0));
                practice.ObjectiveCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveCount"], 0));
                practice.ObjectiveRightCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveRightCount"], 0));

                practices.Add(practice);
            }

            return practices;
        }



        /// <summary>
        /// 按练习ID获取练习
        /// </summary>
        /// <param name="practiceID">练习ID（主键）</param>
        /// <returns>练习对象</returns>
        public static Practice GetPracticeByID(int practiceID)
        {
            // Returns the row with this PracticeID, or null when none matches.
            string sql = @"select PracticeID,UserID,ContentID, PracticeTitle,StartTime,During,EndTime,Finished,PracticeType,TotalCount,ObjectiveCount,ObjectiveRightCount from Practice where PracticeID=@practiceID";

            IDBHelper db = DBUtil.GetInstance();

            using (IDataReader dr = db.ExecuteReader(sql, db.MakeParameters("practiceID", practiceID)))
            {
                // Only the first row of the result is read.
                if (dr.Read())
                {
                    Practice practice = new Practice();

                    practice.PracticeID = Convert.ToInt32(dr["PracticeID"]);
                    practice.UserID = Convert.ToInt32(dr["UserID"]);
                    practice.ContentID = Convert.ToInt32(DBUtil.DB2Value(dr["ContentID"], 0));
                    practice.PracticeTitle = dr["PracticeTitle"].ToString();
                    practice.StartTime = Convert.ToDateTime(dr["StartTime"]);
                    practice.During = Convert.ToInt32(dr["During"]);
                    practice.EndTime = DBUtil.DBDateTime2Null(dr["EndTime"]);
                    practice.Finished = Convert.ToInt32(dr["Finished"]);
                    practice.PracticeType = Convert.ToInt32(dr["PracticeType"]);
                    practice.TotalCount = Convert.ToInt32(DBUtil.DB2Value(dr["TotalCount"], 0));
                    practice.ObjectiveCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveCount"], 0));
                    practice.ObjectiveRightCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveRightCount"], 0));

                    return practice;
                }
                else
                {
                    // The reader is closed before returning null. The using block disposes it
                    // again on exit, and on the found path the using block alone releases it.
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
        }

        /// <summary>
        /// 按章节ID获取练习
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="contentID">章节ID（主键）</param>
        /// <returns>练习对象</returns>
        public static Practice GetPracticeByContentID(int userID, int contentID)
        {
            // Picks the newest practice, by highest PracticeID, that this user made for this
            // content, ignoring earlier attempts. Example: if practices 4 and 9 both belong to
            // user 2 and content 15, GetPracticeByContentID(2, 15) returns practice 9.
            string sql = @"select top 1 * from Practice where contentid = @contentid and UserID=@userid order by practiceID desc";

            IDBHelper db = DBUtil.GetInstance();

            using (IDataReader dr = db.ExecuteReader(sql, db.MakeInParam("contentid", contentID), db.MakeInParam("userid", userID)))
            {
                if (dr.Read())
                {
                    Practice practice = new Practice();

                    practice.PracticeID = Convert.ToInt32(dr["PracticeID"]);
                    practice.UserID = Convert.ToInt32(dr["UserID"]);
                    practice.ContentID = Convert.ToInt32(DBUtil.DB2Value(dr["ContentID"], 0));
                    practice.PracticeTitle = dr["PracticeTitle"].ToString();
                    practice.StartTime = Convert.ToDateTime(dr["StartTime"]);
                    practice.During = Convert.ToInt32(dr["During"]);
                    practice.EndTime = DBUtil.DBDateTime2Null(dr["EndTime"]);
                    practice.Finished = Convert.ToInt32(dr["Finished"]);
                    practice.PracticeType = Convert.ToInt32(dr["PracticeType"]);
                    practice.TotalCount = Convert.ToInt32(DBUtil.DB2Value(dr["TotalCount"], 0));
                    practice.ObjectiveCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveCount"], 0));
                    practice.ObjectiveRightCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveRightCount"], 0));

                    return practice;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
        }


        /// <summary>
        /// 按练习类型ID获取练习
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="practiceTypeID">练习类型ID</param>
        /// <returns>练习对象</returns>
        public static Practice GetPracticeByTypeID(int userID, int practiceTypeID)
        {
            // Same newest-by-PracticeID rule as GetPracticeByContentID, but filtered on
            // PracticeType; returns null when the user has no practice of that type.
            string sql = @"select top 1 * from Practice where PracticeType = @PracticeType and UserID=@userid order by practiceID desc";

            IDBHelper db = DBUtil.GetInstance();

            using (IDataReader dr = db.ExecuteReader(sql, db.MakeInParam("PracticeType", practiceTypeID), db.MakeInParam("userid", userID)))
            {
                if (dr.Read())
                {
                    Practice practice = new Practice();

                    practice.PracticeID = Convert.ToInt32(dr["PracticeID"]);
                    practice.UserID = Convert.ToInt32(dr["UserID"]);
                    practice.ContentID = Convert.ToInt32(DBUtil.DB2Value(dr["ContentID"], 0));
                    practice.PracticeTitle = dr["PracticeTitle"].ToString();
                    practice.StartTime = Convert.ToDateTime(dr["StartTime"]);
                    practice.During = Convert.ToInt32(dr["During"]);
                    practice.EndTime = DBUtil.DBDateTime2Null(dr["EndTime"]);
                    practice.Finished = Convert.ToInt32(dr["Finished"]);
                    practice.PracticeType = Convert.ToInt32(dr["PracticeType"]);
                    practice.TotalCount = Convert.ToInt32(DBUtil.DB2Value(dr["TotalCount"], 0));
                    practice.ObjectiveCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveCount"], 0));
                    practice.ObjectiveRightCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveRightCount"], 0));

                    return practice;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
        }



        /// <summary>
        /// 添加练习
        /// </summary>
        /// <param name="practice">练习对象</param>
        /// <returns>0:失败，>0:新练习的ID</returns>
        public static int AddPractice(Practice practice)
        {
            // Only seven columns are written. EndTime, TotalCount, ObjectiveCount and
            // ObjectiveRightCount get whatever the table gives them on insert, and ModifyPractice
            // fills them later.
            string sql = @"insert into Practice (UserID,ContentID, PracticeTitle,StartTime,During,Finished,PracticeType) values (@UserID,@ContentID, @PracticeTitle,@StartTime,@During,@Finished,@PracticeType)";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] parms = new DbParameter[] {           
                                    db.MakeInParam("UserID", practice.UserID),
                                    db.MakeInParam("ContentID", DBUtil.GetNullZero(practice.ContentID)),
                                    db.MakeInParam("PracticeTitle", practice.PracticeTitle),
                                    db.MakeInParam("StartTime", practice.StartTime),
                                    db.MakeInParam("During", practice.During),
                                    db.MakeInParam("Finished", practice.Finished),
                        
                                    db.MakeInParam("PracticeType", practice.PracticeType)         
             };

            // Appending SELECT @@IDENTITY puts the insert and the identity lookup in one batch, so
            // ExecuteScalar returns the new row's identity, which is converted to int and
            // returned.
            sql += " SELECT @@IDENTITY";
            int id = Convert.ToInt32(db.ExecuteScalar(sql, parms));

            return id;
        }

        /// <summary>
        /// 修改练习
        /// </summary>
        /// <param name="practiceID">练习ID</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="during">耗时</param>
        /// <param name="finishd">是否已完成</param>
        /// <returns>0:失败，>0:修改几行数据</returns>
        public static int ModifyPractice(int practiceID, string startTime, string during, string finishd, string totalCount, string objectCount, string objectiveRightCount)
        {
            IDBHelper db = DBUtil.GetInstance();

            List<DbParameter> parms = new List<DbParameter>();
            // EndTime is stamped with the server's getdate() on every call, even when all optional
            // arguments are null or empty. Each non-empty string argument is then parsed and
            // appended as one more SET item, and unparsable text throws FormatException before the
            // statement runs.
            string sql = @"update Practice set EndTime=getdate()";
            if (!string.IsNullOrEmpty(startTime))
            {
                sql += " ,StartTime = @StartTime";
                parms.Add(db.MakeInParam("StartTime", Convert.ToDateTime(startTime)));
            }

            if (!string.IsNullOrEmpty(during))
            {
                sql += ",During = @During";
                parms.Add(db.MakeInParam("During", Convert.ToInt32(during)));
            }

            if (!string.IsNullOrEmpty(finishd))
            {
                sql += ",Finished = @Finished";
                parms.Add(db.MakeInParam("Finished", Convert.ToInt32(finishd)));
            }

            if (!string.IsNullOrEmpty(totalCount))
            {
                sql += ",TotalCount = @TotalCount";
                parms.Add(db.MakeInParam("TotalCount", Convert.ToInt32(totalCount)));
            }

            if (!string.IsNullOrEmpty(objectCount))
            {
                sql += ",ObjectiveCount = @ObjectiveCount";
                parms.Add(db.MakeInParam("ObjectiveCount", Convert.ToInt32(objectCount)));
            }

            if (!string.IsNullOrEmpty(objectiveRightCount))
            {
                sql += ",ObjectiveRightCount = @ObjectiveRightCount";
                parms.Add(db.MakeInParam("ObjectiveRightCount", Convert.ToInt32(objectiveRightCount)));
            }

            // Example: ModifyPractice(12, null, "300", "1", null, null, null) builds "update
            // Practice set EndTime=getdate(),During = @During,Finished = @Finished where
            // PracticeID = @PracticeID". The result is the affected row count, 0 when practice 12
            // does not exist.
            sql += " where PracticeID = @PracticeID";
            parms.Add(db.MakeInParam("PracticeID", practiceID));
            int result = db.ExecuteNonQuery(sql, parms.ToArray());

            return result;
        }


        /// <summary>
        /// 按照ID删除练习
        /// </summary>
        /// <param name="practiceIDs">练习ID（多个ID以“,”分开）</param>
        /// <returns>成功 or 失败</returns>
        public static bool DelPractice(string practiceIDs)
        {
            // A null argument counts as an empty list, and parts that are not integers after
            // trimming are dropped. Example: "5, x,8" gives [5, 8] and "delete from Practice where
            // PracticeID in (5,8)".
            List<int> ids = new List<int>();
            foreach (string part in (practiceIDs ?? "").Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                    ids.Add(id);
            }

            // When no usable ID is left, no statement is sent and the method returns false.
            if (ids.Count == 0)
                return false;

            // Only parsed ints reach the concatenated IN list, so its text holds just digits,
            // minus signs and commas.
            string sql = "delete from Practice where PracticeID in (" + string.Join(",", ids) + ")";

            IDBHelper db = DBUtil.GetInstance();

            int result = db.ExecuteNonQuery(sql);

            // Returns true when at least one row was deleted, even if some listed IDs did not
            // exist. The PracticeResult rows of deleted practices are not touched here.
            if (result > 0)
                return true;
            else
                return false;
        }



        /// <summary>
        /// 初始化练习题目和结果
        /// </summary>
        /// <param name="practiceID">练习ID</param>
        /// <param name="problemIDs">题目ID列表</param>
        public static void InitPracticeProblems(int practiceID, List<int> problemIDs)
        {
            // The IDs are joined as "a,b,c" for the IN list. An empty list inserts nothing.
            string problems = "";
            // Example: [3, 7, 3] gives "3,7,3". The IN list matches problems 3 and 7 once each, so
            // the repeated 3 adds no second row.
            for (int i = 0; i < problemIDs.Count; i++)
            {
                problems += (i == 0 ? "" : ",") + Convert.ToString(problemIDs[i]);
            }

            IDBHelper db = DBUtil.GetInstance();

            //将题目复制到练习结果表里
            string sql = @"insert into PracticeResult(PracticeID,ProblemID,Result,Scored,Score,[Right],Timespend)
select @PracticeID,problemid,NULL,0,0,0,0 from problem where problemid in (" + (problems == "" ? DALUtil.NoIDs : problems) + ")";

            // Rows are copied only for IDs found in the problem table, so unknown IDs are skipped
            // without error. Each copied row starts with a NULL Result and with Scored, Score,
            // Right and Timespend all 0.
            db.ExecuteNonQuery(sql, db.MakeInParam("PracticeID", practiceID));
        }

        /// <summary>
        /// 初始化练习题目和结果
        /// </summary>
        /// <param name="practiceID">练习ID</param>
        /// <param name="problemMarks">题目ID和分数</param>
        public static void InitPracticeProblems(int practiceID, Dictionary<int, double> problemMarks)
        {
            // Unlike the list overload, the IDs are not checked against the problem table, and
            // each entry's value is written into Score. One insert call is issued per entry, so an
            // empty dictionary writes nothing.
            IDBHelper db = DBUtil.GetInstance();

            foreach (KeyValuePair<int, double> kv in problemMarks)
            {
                // A fresh parameter list is built for each entry because the problem ID and score
                // change with every key and value.
                List<DbParameter> parms = new List<DbParameter>();
                parms.Add(db.MakeInParam("PracticeID", practiceID));
                parms.Add(db.MakeInParam("problemid", kv.Key));
                parms.Add(db.MakeInParam("Score", kv.Value));
                string sql = @"insert into PracticeResult(PracticeID,ProblemID,Result,Scored,Score,[Right],Timespend)
 values(@PracticeID,@problemid,null,0,@Score,0,0)";

                db.ExecuteNonQuery(sql, parms.ToArray());
            }
        }

        /// <summary>
        /// 按照练习ID获取题目的集合
        /// </summary>
        /// <param name="practiceID"></param>
        /// <returns></returns>
        public static List<int> GetProblemIDsByPracticeID(int practiceID)
        {
            // Returns the ProblemID of each PracticeResult row for the practice, in whatever order
            // the database yields, since the query has no ORDER BY; the list is empty when there
            // are none.
            IDBHelper db = DBUtil.GetInstance();

            DataTable dt = new DataTable();
            List<int> problemIds = new List<int>();
            string sql = "select ProblemID from PracticeResult where PracticeID =@PracticeID";
            db.Fill(dt, sql, db.MakeInParam("PracticeID", practiceID));

            foreach (DataRow dr in dt.Rows)
            {
                // The value goes through ToString before Convert.ToInt32, so a NULL ProblemID
                // would become "" and throw FormatException.
                problemIds.Add(Convert.ToInt32(dr[0].ToString()));
            }

            return problemIds;
        }

        /// <summary>
        /// 列出练习
        /// </summary>
        /// <param name="userID">userID</param>
        /// <param name="practiceID">practiceID</param>
        /// <param name="type">练习类型</param>
        /// <param name="contentID">章节ID</param>
        /// <param name="isFinished">是否已完成</param>
        /// <param name="practiceName">练习内容的关键字</param>
        /// <param name="startDate">开始时间-起</param>
        /// <param name="endDate">开始时间-止</param>
        /// <param name="limit">返回的记录行数</param>
        /// <param name="start">偏移值</param>
        /// <returns>练习列表</returns>
        public static Dictionary<List<Practice>, int> QueryPractice(int userID, int practiceID, int type, int contentID, string isFinished, string practiceName, string startDate, string endDate, string limit, string start)
        {
            // Builds one WHERE clause from the optional filters and shares it, with its
            // parameters, between a paged select and a count. It returns a dictionary whose single
            // key is the page and whose value is the total number of matches.
            string strWhere = ""; //查询条件
            string strSql = "";   //完整SQL语句
            string orderby = "";  //排序条件
            string sqlCount = ""; //查询总页数Sql语句
            DataTable dt = new DataTable(); //查询结果
            IDBHelper dbHelper = DBUtil.GetInstance();
            IDBHelper dbHelper1 = DBUtil.GetInstance();
            List<DbParameter> parms = new List<DbParameter>(); //参数列表
            int totalCount = 0;   //符合条件的条数

            //按练习名称模糊查询
            if (!string.IsNullOrEmpty(practiceName))
            {
                strWhere = strWhere + " AND PracticeTitle like @practiceName";
                // The keyword is wrapped in % on both sides so it matches anywhere in
                // PracticeTitle; any % or _ inside the keyword keeps its LIKE meaning.
                parms.Add(dbHelper.MakeInParam("practiceName", "%" + practiceName + "%"));
            }

            //查询开始时间-起
            if (!string.IsNullOrEmpty(startDate))
            {
                strWhere = strWhere + " AND StartTime >=@startDate";
                // The start and end bounds are bound as strings and compared with StartTime by the
                // database; both bounds are inclusive.
                parms.Add(dbHelper.MakeInParam("startDate", string.Format("{0:G}", startDate)));
            }

            //查询开始时间-止
            if (!string.IsNullOrEmpty(endDate))
            {
                strWhere = strWhere + " AND StartTime <=@endDate";
                parms.Add(dbHelper.MakeInParam("endDate", string.Format("{0:G}", endDate)));
            }

            //查询是否已完成
            if (!string.IsNullOrEmpty(isFinished))
            {
                strWhere = strWhere + " AND Finished = @Finished";
                // isFinished must be numeric text; any other non-empty value throws
                // FormatException.
                parms.Add(dbHelper.MakeInParam("Finished", Convert.ToInt32(isFinished)));
            }

            //按练习类型查询
            if (type > 0)
            {
                // A type, contentID or userID of 0 or below means no filter on that column.
                strWhere = strWhere + " AND PracticeType = @PracticeType";
                parms.Add(dbHelper.MakeInParam("PracticeType", type));
            }

            //按章节ID查询
            if (contentID > 0)
            {
                strWhere = strWhere + " AND ContentID = @ContentID";
                parms.Add(dbHelper.MakeInParam("ContentID", contentID));
            }

            //按用户ID查询
            if (userID > 0)
            {
                strWhere = strWhere + " AND UserID=@userid";
                parms.Add(dbHelper.MakeInParam("userid", userID));
            }

            //按开始时间降序排序
            orderby = " order by StartTime desc ";

            // The leading "1=1" lets every filter begin with AND and keeps the WHERE clause valid
            // when no filter applies.
            strWhere = " 1=1" + strWhere;

            // limit and start are parsed with Convert.ToInt32. A null value gives 0, so a null
            // limit returns an empty page, while empty or non-numeric text throws FormatException.
            strSql = "select top " + Convert.ToInt32(limit) + " PracticeID,UserID,ContentID,PracticeTitle,During,StartTime,EndTime,Finished,PracticeType,[TotalCount], [ObjectiveCount], [ObjectiveRightCount] from practice where " + strWhere;

            // Paging excludes the first start PracticeIDs of the same filtered,
            // StartTime-descending order, then takes the next limit rows. Example: limit "10" and
            // start "20" return the 21st to 30th matching practices.
            strSql = strSql + " and  practiceid not in (select top " + Convert.ToInt32(start) + " PracticeID from practice where " + strWhere + " " + orderby + ") ";

            strSql = strSql + orderby;

            //取列表
            dbHelper.Fill(dt, strSql, parms.ToArray());

            //取记录总数
            sqlCount = "select count(*) from Practice where " + strWhere;
            // The count uses the same WHERE clause and parameter values but no paging, so it is
            // the total across all pages. A second helper instance runs it.
            totalCount = Convert.ToInt32(dbHelper1.ExecuteScalar(sqlCount, parms.ToArray()));

            //整理练习列表数据
            List<Practice> practices = new List<Practice>();
            // The dictionary always holds exactly one entry: its key is the page of practices and
            // its value is the total count.
            Dictionary<List<Practice>, int> resultList = new Dictionary<List<Practice>, int>();
            Practice practice;
            foreach (DataRow dr in dt.Rows)
            {
                practice = new Practice();

                practice.PracticeID = Convert.ToInt32(dr["PracticeID"]);
                practice.UserID = Convert.ToInt32(dr["UserID"]);
                practice.ContentID = Convert.ToInt32(DBUtil.DB2Value(dr["ContentID"], 0));
                practice.PracticeTitle = dr["PracticeTitle"].ToString();
                practice.StartTime = Convert.ToDateTime(dr["StartTime"]);
                practice.During = Convert.ToInt32(dr["During"]);
                practice.EndTime = DBUtil.DBDateTime2Null(dr["EndTime"]);
                practice.Finished = Convert.ToInt32(dr["Finished"]);
                practice.PracticeType = Convert.ToInt32(dr["PracticeType"]);
                practice.TotalCount = Convert.ToInt32(DBUtil.DB2Value(dr["TotalCount"], 0));
                practice.ObjectiveCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveCount"], 0));
                practice.ObjectiveRightCount = Convert.ToInt32(DBUtil.DB2Value(dr["ObjectiveRightCount"], 0));

                practices.Add(practice);
            }

            resultList.Add(practices, totalCount);

            return resultList;
        }

        /// <summary>
        /// Returns the PracticeType of the practice, or 0 when no practice has that ID. A stored
        /// type of 0 therefore looks the same as a missing practice.
        /// </summary>
        public static int GetType(int practiceID)
        {
            string sql = "select PracticeType from practice where PracticeID = @practiceID";

            IDBHelper db = DBUtil.GetInstance();
            int type = 0;
            using (IDataReader dr = db.ExecuteReader(sql, db.MakeParameters("practiceID", practiceID)))
            {
                if (dr.Read())
                {
                    type = Convert.ToInt32(dr[0]);

                    return type;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return 0;
                }
            }
        }

        /// <summary>
        /// Counts the practice's PracticeResult rows marked [Right] = 1. Compared with
        /// GetCountsByPracticeID this gives results such as 7 right out of 10 rows.
        /// </summary>
        public static int GetRightCount(int practiceID)
        {
            string sql = "select count(*) from practiceResult where PracticeID = @practiceID  and [Right] = 1";

            IDBHelper db = DBUtil.GetInstance();

            int total = Convert.ToInt32(db.ExecuteScalar(sql, db.MakeInParam("practiceID", practiceID)));

            return total;
        }

        /// <summary>
        /// Counts every PracticeResult row of the practice, right or not.
        /// </summary>
        public static int GetCountsByPracticeID(int practiceID)
        {
            string sql = "select count(*) from practiceResult where PracticeID = @practiceID";

            IDBHelper db = DBUtil.GetInstance();

            int total = Convert.ToInt32(db.ExecuteScalar(sql, db.MakeInParam("practiceID", practiceID)));

            return total;
        }

        public static int GetTotalDuring(int practiceID, int type)
        {
            string sql = string.Empty;
            IDBHelper db = DBUtil.GetInstance();
            List<DbParameter> parms = new List<DbParameter>();
            // Type 1 sums During over every practice, of any user, that shares practiceID's
            // ContentID. Any other type sums During over all practices of that PracticeType and
            // ignores practiceID. Example: GetTotalDuring(9, 2) totals During for every type-2
            // practice.
            if (type == 1)
            {
                // If practiceID does not exist or its ContentID is NULL, the subquery yields NULL,
                // no row matches, and the sum comes back as 0.
                sql = "select sum(During) from practice where contentid = (select ContentID from practice where practiceid = @practiceID)";
                parms.Add(db.MakeInParam("practiceID", practiceID));
            }
            else
            {
                sql = "select sum(During) from practice where 1=1 and practiceType = @practiceType";
                parms.Add(db.MakeInParam("practiceType", type));
            }
            // SUM over no rows is NULL, which counts as 0.
            int total = Convert.ToInt32(DBUtil.DB2Value(db.ExecuteScalar(sql, parms.ToArray()), 0));

            return total;
        }

        /// <summary>
        /// Sums During over every practice in the table, across all users; an empty table gives 0
        /// through the same DB2Value fallback.
        /// </summary>
        public static int GetTimes()
        {
            IDBHelper db = DBUtil.GetInstance();
            string sql = "select sum(During) from practice";
            int total = Convert.ToInt32(DBUtil.DB2Value(db.ExecuteScalar(sql), 0));
            return total;
        }

        public static string GetLastDated()
        {
            string time = string.Empty;
            // Takes the StartTime of the practice with the highest PracticeID, which is not
            // necessarily the latest StartTime. The value is returned as text from the DateTime's
            // ToString in the current culture, or "" when the table is empty.
            string sql = "select top 1 StartTime from practice order by PracticeID desc";
            IDBHelper db = DBUtil.GetInstance();
            using (IDataReader dr = db.ExecuteReader(sql))
            {
                if (dr.Read())
                {
                    time = dr[0].ToString();
                    return time;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return "";
                }
            }
        }

    }
}
