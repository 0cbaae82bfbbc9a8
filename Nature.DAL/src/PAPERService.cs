/*
 * Reads and writes exam papers in the PAPER table; each paper is linked by PAPERDESIGNID to a
 * design that PAPERDESIGNService.GetPaperDesign loads into the returned object. Single-paper
 * lookups close their reader before that nested design query runs, and the paged search issues it
 * once per result row. Writes bind their values from a PAPER object or from plain arguments and
 * map absent values through DBUtil.Null2DB. They report success as a boolean, or as the new
 * identity for inserts. Each method gets its own helper from DBUtil.GetInstance and keeps nothing
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nature.DAL.Util;
using System.Data.Common;
using Nature.Model;

namespace Nature.DAL
{
    public class PAPERService
    {
        /// <summary>
        /// 取得卷子
        /// </summary>
        public static PAPER GetPaper(int paperid)
        {
            // Columns are read by name below, so their order in this select list can change, but
            // every column that is read must stay in it.
            string sql = "select PAPERID, PROBLEMS, DATEUSED, NAME, DESCRIPTION, PWD, LASTUPDATED,PAPERDESIGNID,FixedTime,AutoChange from PAPER where PAPERID=@PAPERID";
            int designID = 0;
            IDBHelper dbh = DBUtil.GetInstance();
            using (IDataReader read = dbh.ExecuteReader(sql, dbh.MakeInParam("PAPERID", paperid)))
            {
                if (read.Read())
                {
                    PAPER c = new PAPER();
                    // Reading FixedTime or AutoChange as NULL throws here, because these columns have
                    // no default, unlike the text columns. A NULL LASTUPDATED, as on a paper never
                    // modified, reads as DateTime.MinValue.
                    c.PaperID = Convert.ToInt32(read["PAPERID"]);
                    c.Problems = DBUtil.DB2Value(read["PROBLEMS"], "").ToString();
                    c.DateUsed = DBUtil.DBDateTime2Null(read["DATEUSED"]);
                    c.Name = DBUtil.DB2Value(read["NAME"], "").ToString();
                    c.Description = DBUtil.DB2Value(read["DESCRIPTION"], "").ToString();
                    c.Pwd = DBUtil.DB2Value(read["PWD"], "").ToString();
                    c.LastUpdated = Convert.ToDateTime(DBUtil.DB2Value(read["LASTUPDATED"], DateTime.MinValue));
                    c.FixedTime = Convert.ToBoolean(read["FixedTime"]);
                    c.AutoChange = Convert.ToBoolean(read["AutoChange"]);
                    designID=Convert.ToInt32( read["PAPERDESIGNID"]);
                    // The reader is closed before GetPaperDesign runs, so no reader from this
                    // query is still open during the nested lookup; the using block disposes it
                    // again on exit.
                    read.Close();
                    read.Dispose();
                    c.PaperDesign = PAPERDESIGNService.GetPaperDesign(designID);
                    return c;
                }
                else
                {
                    read.Close();
                    read.Dispose();
                    // When no paper has the ID the result is null, so callers must check it before
                    // use.
                    return null;
                }
            }
        }
       /// <summary>
        /// 获得Course的列表
        /// </summary>
        public static String GetCourseIDs(int paperDesignID)
        {
            // Returns the DESCRIPTION of the first row the database yields, which is the column
            // QueryPaper's course filter treats as a comma-separated list. With no paper for the
            // design the result is null, and a NULL description becomes an empty string through
            // DBNull.ToString.
            string sql = @"select description from paper where paperdesignid = @paperdesignid";
            IDBHelper dbh = DBUtil.GetInstance();
            using (IDataReader read = dbh.ExecuteReader(sql, dbh.MakeInParam("paperdesignid", paperDesignID)))
            {
                if (read.Read())
                {
                    string description = read[0].ToString();
                    read.Close();
                    read.Dispose();
                    return description;
                }
                else
                {
                    read.Close();
                    read.Dispose();
                    return null;
                }
            }
        }
        /// <summary>
        /// 新增卷子
        /// </summary>
        public static int AddPaper(PAPER paper)
        {
            // Created is stamped by the server with getdate(), and paper.PaperDesign must be set,
            // or reading its PaperDesignID throws a NullReferenceException.
            string sql = @"insert into PAPER (PAPERDESIGNID,PROBLEMS,DATEUSED,RANDOMTEST,NAME,DESCRIPTION,PWD,MultiTeacher,FixedTime,TeacherUserID,GradeType,AnswerType,AutoChange,CreateID,Created) values (@PAPERDESIGNID,@PROBLEMS,@DATEUSED,@RANDOMTEST,@NAME,@DESCRIPTION,@PWD,@MultiTeacher,@FixedTime,@TeacherUserID,@GradeType,@AnswerType,@AutoChange,@CreateID,getdate())";
            IDBHelper dbh = DBUtil.GetInstance();
            DbParameter[] pl = new DbParameter[] {
                dbh.MakeInParam("PAPERDESIGNID",paper.PaperDesign.PaperDesignID),
                dbh.MakeInParam("PROBLEMS", paper.Problems),
                dbh.MakeInParam("DATEUSED", DBUtil.Null2DB( paper.DateUsed)),
                dbh.MakeInParam("RANDOMTEST",DBUtil.Null2DB( paper.RandomTest)),
                dbh.MakeInParam("NAME",DBUtil.Null2DB( paper.Name)),
                dbh.MakeInParam("DESCRIPTION",DBUtil.Null2DB( paper.Description)),
                dbh.MakeInParam("PWD",DBUtil.Null2DB( paper.Pwd)),
                dbh.MakeInParam("MultiTeacher",DBUtil.Null2DB( paper.MultiTeacher)),
                dbh.MakeInParam("FixedTime",DBUtil.Null2DB( paper.FixedTime)),
                dbh.MakeInParam("TeacherUserID",DBUtil.Zero2DB( paper.TeacherUserID)),
                dbh.MakeInParam("GradeType",DBUtil.Null2DB( paper.GradeType)),
                dbh.MakeInParam("AnswerType",DBUtil.Null2DB( paper.AnswerType)),
                dbh.MakeInParam("AutoChange",DBUtil.Null2DB( paper.AutoChange)),
                  dbh.MakeInParam("CreateID",DBUtil.Null2DB( paper.CreateID))
            };
            // Appending SELECT @@IDENTITY sends the insert and the identity read as one batch, so
            // ExecuteScalar returns the new PAPERID.
            sql = sql + " SELECT @@IDENTITY";
            int paperid = Convert.ToInt32(dbh.ExecuteScalar(sql, pl));
            return paperid;
        }

        public static bool DelPaper(int paperID)
        {
            try
            {
                string sql = "sp_drop_paper";
                IDBHelper dbh = DBUtil.GetInstance();
                int res = dbh.ExecuteProcedure(sql, dbh.MakeInParam("paperid", paperID));
                // True means only that the procedure ran without throwing; res is not checked. Any
                // exception is logged with its message and turned into false.
                return true;
            }
            catch (Exception e)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "PaperService", e.Message);
                return false;
            }
        }

        /// <summary>
        /// 修改卷子
        /// </summary>
        public static bool ModifyPaper(PAPER paper)
        {
            // Only PROBLEMS, DATEUSED, NAME and PWD change. DESCRIPTION, the timing flags and the
            // design link keep their stored values, and LASTUPDATED takes the server's current
            // time.
            string sql = @"update PAPER set PROBLEMS=@PROBLEMS,DATEUSED=@DATEUSED,NAME=@NAME,PWD=@PWD,LASTUPDATED=getdate() where PAPERID = @PAPERID";
            IDBHelper dbh = DBUtil.GetInstance();
            DbParameter[] pl = new DbParameter[] {
                 dbh.MakeInParam("PAPERID",paper.PaperID),
                  dbh.MakeInParam("PROBLEMS",DBUtil.Null2DB( paper.Problems)),
                  dbh.MakeInParam("DATEUSED",DBUtil.Null2DB( paper.DateUsed)),
                  dbh.MakeInParam("NAME",DBUtil.Null2DB( paper.Name)),
                  dbh.MakeInParam("PWD",DBUtil.Null2DB( paper.Pwd))
            };

            int iRes = dbh.ExecuteNonQuery(sql, pl);
            // False when no paper has the given PaperID.
            if (iRes > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 查询卷子
        /// </summary>
        public static Dictionary<List<PAPER>, int> QueryPaper(string paperSubject, string paperCourse, string fromTime, string toTime, string paperName, int start, int limit)
        {

            // Each optional filter appends an AND clause to strWhere and its value to ls, so the
            // same clause text and parameters drive both the page query and the count query.
            string strWhere = "";
            string sqlText = "";
            string sqlText1 = "";
            int paperDesignId = 0;
            DataTable dt = new DataTable();

            IDBHelper dbh = DBUtil.GetInstance();

            IDBHelper idb = DBUtil.GetInstance();
            List<DbParameter> ls = new List<DbParameter>();
            int totalCount = 0;
            //是否有卷子名称的查询

            if (!string.IsNullOrEmpty(paperName))
            {
                strWhere = strWhere + " AND P.NAME like @strPaperName";
                ls.Add(dbh.MakeInParam("strPaperName", "%" + paperName + "%"));
            }
            //是否有科目的查询

            if (paperSubject != "0" && !string.IsNullOrEmpty(paperSubject))
            {
                strWhere = strWhere + "  AND SUBJECTID=@subjectid";
                ls.Add(dbh.MakeInParam("subjectid", Convert.ToInt32(paperSubject)));
            }
            //是否有年级的查询

            if (paperCourse != "0" && !string.IsNullOrEmpty(paperCourse))
            {

                // paperCourse is a comma-separated list, so "3,5" gives parameters grade0 and
                // grade1. The clause starts with 1=0 so each value can be joined with OR. A paper
                // matches if any value equals its whole DESCRIPTION or appears as a middle, first
                // or last item of its comma list.
                string[] strGrade = (paperCourse).Split(',');

                strWhere += " and ( 1=0 ";
                int gradeIndex = 0;
                foreach (string sgrade in strGrade)
                {
                    string gradeParam = "grade" + gradeIndex;
                    gradeIndex++;
                    strWhere = strWhere + " or (";
                    strWhere = strWhere + " P.DESCRIPTION LIKE @" + gradeParam;
                    // For grade0 = "3", the description "1,3,7" matches this middle pattern, "3,7"
                    // matches the next one, "1,3" matches the last one, and "13" matches none.
                    strWhere = strWhere + " or P.DESCRIPTION LIKE '%,' + @" + gradeParam + " + ',%'";
                    strWhere = strWhere + " or P.DESCRIPTION LIKE @" + gradeParam + " + ',%'";
                    strWhere = strWhere + " or P.DESCRIPTION LIKE '%,' + @" + gradeParam;
                    strWhere += " ) ";
                    ls.Add(dbh.MakeInParam(gradeParam, sgrade));
                }
                strWhere += " )";
            }

            //是否有时间的查询
            if (!string.IsNullOrEmpty(fromTime))
            {
                // Both date bounds are inclusive, and each is bound as the text the caller passed.
                strWhere = strWhere + " AND P.DATEUSED >=@fromtime";
                ls.Add(dbh.MakeInParam("fromtime", string.Format("{0:G}", fromTime)));
            }
            if (!string.IsNullOrEmpty(toTime))
            {
                strWhere = strWhere + " AND P.DATEUSED <=@totime";
                ls.Add(dbh.MakeInParam("totime", string.Format("{0:G}", toTime)));
            }

            if (!string.IsNullOrEmpty(strWhere))
            {
                // Paging skips the first start rows in descending PAPERID order and takes the next
                // limit rows, so start 20 and limit 10 return the 21st to 30th newest matching
                // papers.
                sqlText = "SELECT top " + limit + "  P.PAPERID,P.[NAME],P.DATEUSED,D.SUBJECTID ," +
                    "P.[DESCRIPTION],P.PAPERDESIGNID,P.CreateID FROM PAPER P,PAPERDESIGN D";

                // The subquery joins PAPERDESIGN as the outer query does, so the filter text,
                // SUBJECTID included, reads the subquery's own rows.
                sqlText += " WHERE  P.PAPERDESIGNID=D.PAPERDESIGNID  and P.PAPERID not in (select top " + start + " P.PAPERID from PAPER P,PAPERDESIGN D WHERE  P.PAPERDESIGNID=D.PAPERDESIGNID " + strWhere
                    + " order by  P.PAPERID desc ) " + strWhere;

                sqlText += " order by  P.PAPERID desc ";
                // The count uses the same filter without paging, so totalCount is the number of
                // all matching papers, not just those on this page.
                sqlText1 = "SELECT count(*) FROM PAPER P,PAPERDESIGN D ";

                sqlText1 = sqlText1 + " WHERE  P.PAPERDESIGNID=D.PAPERDESIGNID " + strWhere;
                dbh.Fill(dt, sqlText, ls.ToArray());
                totalCount = Convert.ToInt32(idb.ExecuteScalar(sqlText1, ls.ToArray()));
            }
            else
            {
                sqlText = "SELECT top " + limit + "  P.PAPERID,P.[NAME],P.DATEUSED,D.SUBJECTID ," +
                    "P.[DESCRIPTION],P.PAPERDESIGNID,P.CreateID FROM PAPER P,PAPERDESIGN D";

                sqlText += " WHERE  P.PAPERDESIGNID=D.PAPERDESIGNID  and P.PAPERID not in (select top " + start + " PAPERID from PAPER P order by  P.PAPERID desc ) ";

                sqlText += " order by  P.PAPERID desc ";
                sqlText1 = "SELECT count(*) FROM PAPER P,PAPERDESIGN D ";
                sqlText1 += " WHERE  P.PAPERDESIGNID=D.PAPERDESIGNID ";
                dbh.Fill(dt, sqlText);
                totalCount = Convert.ToInt32(idb.ExecuteScalar(sqlText1));
            }
            List<PAPER> paperList = new List<PAPER>();
            // The dictionary holds exactly one entry, with the page's paper list as key and
            // totalCount as value, so callers read it by enumerating that single pair.
            Dictionary<List<PAPER>, int> paperDic = new Dictionary<List<PAPER>, int>();
            foreach (DataRow dr in dt.Rows)
            {
                PAPER paper = new PAPER();
                // Values are read by position from the select list: 0 PAPERID, 1 NAME, 2 DATEUSED,
                // 4 DESCRIPTION, 5 PAPERDESIGNID, 6 CreateID; index 3, SUBJECTID, is skipped, and
                // a NULL CreateID becomes 0.
                paper.PaperID = Convert.ToInt32(dr[0]);
                paper.Name = DBUtil.DB2Value(dr[1], "").ToString();
                paper.DateUsed = DBUtil.DBDateTime2Null(dr[2]);
                paper.Description = DBUtil.DB2Value(dr[4], "").ToString();
                paperDesignId = Convert.ToInt32(dr[5]);
                paper.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[6], 0));
                // Each row triggers its own GetPaperDesign query, so a page of limit rows costs up
                // to limit extra lookups.
                paper.PaperDesign = PAPERDESIGNService.GetPaperDesign(paperDesignId);
                paperList.Add(paper);
            }
            paperDic.Add(paperList, totalCount);
            return paperDic;
        }

        /// <summary>
        /// 根据ID查询卷子
        /// </summary>
        public static PAPER GetpaperByDesignID(int paperDesignID)
        {
            // select * is read by position, so this depends on PAPER's columns being in the order
            // PAPERID, PROBLEMS, DATEUSED, NAME, DESCRIPTION, PWD, LASTUPDATED, MultiTeacher,
            // FixedTime, TeacherUserID, GradeType, AnswerType, AutoChange, PAPERDESIGNID. Only the
            // first matching paper is mapped.
            string sql = "select * from paper where paperdesignid = @designid";
            int designID = 0;
            IDBHelper dbh = DBUtil.GetInstance();
            using (IDataReader read = dbh.ExecuteReader(sql, dbh.MakeInParam("designid", paperDesignID)))
            {
                if (read.Read())
                {
                    PAPER c = new PAPER();
                    c.PaperID = Convert.ToInt32(read[0]);
                    c.Problems = DBUtil.DB2Value(read[1], "").ToString();
                    c.DateUsed = DBUtil.DBDateTime2Null(read[2]);
                    c.Name = DBUtil.DB2Value(read[3], "").ToString();
                    c.Description = DBUtil.DB2Value(read[4], "").ToString();
                    c.Pwd = DBUtil.DB2Value(read[5], "").ToString();
                    c.LastUpdated = Convert.ToDateTime(DBUtil.DB2Value(read[6], DateTime.MinValue));
                    // Unlike GetPaper, NULL flags and numbers here default to false or 0 through
                    // DB2Value instead of throwing.
                    c.MultiTeacher = Convert.ToBoolean(DBUtil.DB2Value(read[7], false));
                    c.FixedTime = Convert.ToBoolean(DBUtil.DB2Value(read[8], false));
                    c.TeacherUserID = Convert.ToInt32(DBUtil.DB2Value(read[9], 0));
                    c.GradeType = Convert.ToInt32(DBUtil.DB2Value(read[10], 0));
                    c.AnswerType = Convert.ToInt32(DBUtil.DB2Value(read[11], 0));
                    c.AutoChange = Convert.ToBoolean(DBUtil.DB2Value(read[12], false));
                    designID = Convert.ToInt32(read[13]);
                    read.Close();
                    read.Dispose();
                    c.PaperDesign = PAPERDESIGNService.GetPaperDesign(designID);
                    return c;
                }
                else
                {
                    read.Close();
                    read.Dispose();
                    return null;
                }
            }
        }
        public static bool SaveLimitSetting(int fixedProblemTime, int autoChangeProblem, int paperid, string limitTimes)
        {
            // limitTimes overwrites whatever the problems column held, while fixedTime and
            // autochange take the integer flags as given, for example 1 and 0.
            string sql = @"update paper set problems=@problems, fixedTime=@fixedTime,autochange=@autochange where paperid=@paperid ";
            IDBHelper dbh = DBUtil.GetInstance();
            DbParameter[] pl = new DbParameter[] {
                  dbh.MakeInParam("problems",limitTimes),
                  dbh.MakeInParam("fixedTime",fixedProblemTime),
                  dbh.MakeInParam("autochange",autoChangeProblem),
                  dbh.MakeInParam("paperid",paperid),
            };

            int iRes = dbh.ExecuteNonQuery(sql, pl);
            // True when paperid matched a row, false otherwise.
            if (iRes > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
       
    }
}
