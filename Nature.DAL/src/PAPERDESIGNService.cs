/*
 * Reads and writes rows of the PAPERDESIGN table through the IDBHelper returned by
 * DBUtil.GetInstance, using static methods that keep no state between calls. The read methods
 * select a fixed column list and copy each column by position into a PAPERDESIGN, passing most
 * columns through DBUtil helpers with a typed fallback. They then fill Subject by handing the
 * row's SUBJECTID to SUBJECTService.GetSubject. Single-row reads return null when nothing matches,
 * and list reads return an empty list. The write methods bind their values as parameters and
 * report success as at least one affected row, except the insert, which returns the new identity
 * value.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Nature.Model;
using Nature.DAL.Util;
using System.Data.SqlClient;
using System.Data.Common;

namespace Nature.DAL
{
    /// <summary>
    /// 试卷方案表数据访问层
    /// </summary>
    public class PAPERDESIGNService
    {
        #region 查询PAPERDESIGN

        #region 和试卷方案有关Service
        /// <summary>
        /// 得到所有试卷方案内容的List
        /// </summary>
        /// <returns></returns>
        public static List<PAPERDESIGN> GetAllPaperDesigns()
        {
            // The dr[n] indexes in the loop follow this column order, so adding, removing or
            // reordering a column here means renumbering them; SUBJECTID stays last at index 15.
            string strSQL = "select PAPERDESIGNID, PAPERTYPE, WEIGHT, SCORE, TIMEALLOCATED, PASSINGSCORE, LOCKPROBLEMSTODATE, CONTENTSUSED, RULESUSED, NAME, DESCRIPTION ,DATEPUBLISH, TEMPLATE, TEMPLATEDESCRIPTION, LASTUPDATED, SUBJECTID from PAPERDESIGN";
            int subjectid = 0;
            IDBHelper dbhelper = DBUtil.GetInstance();
            List<PAPERDESIGN> paperdesignlist = new List<PAPERDESIGN>();
            DataTable pTable = new DataTable();
            // All rows are loaded into the DataTable before the loop starts, so each per-row
            // subject lookup below is a separate call made after this query has returned.
            dbhelper.Fill(pTable, strSQL);
            foreach (DataRow dr in pTable.Rows)
            {
                PAPERDESIGN retrievedpaperdesign = new PAPERDESIGN();
                retrievedpaperdesign.PaperDesignID = Convert.ToInt32(dr[0]);
                retrievedpaperdesign.PaperType = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                // The value is turned into text before float.Parse; a fallback of 0 gives the text
                // "0" and the float 0, and a stored 2.50 becomes 2.5f.
                retrievedpaperdesign.Weight = float.Parse(DBUtil.DB2Value(dr[2], 0).ToString());
                retrievedpaperdesign.Score = float.Parse(DBUtil.DB2Value(dr[3], 0).ToString());
                retrievedpaperdesign.TimeAllocated = Convert.ToInt32(DBUtil.DB2Value(dr[4], 0));
                retrievedpaperdesign.PassingScore = float.Parse(DBUtil.DB2Value(dr[5], 0).ToString());
                // Date columns that may be empty go through DBUtil.DBDateTime2Null rather than a
                // DB2Value fallback.
                retrievedpaperdesign.LockProblemstodate =DBUtil.DBDateTime2Null(dr[6]);
                retrievedpaperdesign.ContentsUsed = DBUtil.DB2Value(dr[7], "").ToString();
                retrievedpaperdesign.RulesUsed = DBUtil.DB2Value(dr[8], "").ToString();
                retrievedpaperdesign.Name = DBUtil.DB2Value(dr[9], "").ToString();
                retrievedpaperdesign.Description = DBUtil.DB2Value(dr[10], "").ToString();
                retrievedpaperdesign.DatePublish = DBUtil.DBDateTime2Null(dr[11]);
                retrievedpaperdesign.Template = Convert.ToBoolean(DBUtil.DB2Value(dr[12],false));
                retrievedpaperdesign.Templatedescription = DBUtil.DB2Value(dr[13], "").ToString();
                // LASTUPDATED gets no fallback, so every row needs a value there:
                // Convert.ToDateTime throws on DBNull.
                retrievedpaperdesign.LastUpdated =Convert.ToDateTime(dr[14]);
                subjectid = Convert.ToInt32(DBUtil.DB2Value(dr[15], 0));
                // SUBJECTService.GetSubject is called once per row, so a list of N designs costs N
                // subject lookups after the main query.
                retrievedpaperdesign.Subject = SUBJECTService.GetSubject(subjectid);
                paperdesignlist.Add(retrievedpaperdesign);
            }
            return paperdesignlist;
        }

        /// <summary>
        /// 读出PaperDesignID对应的试题方案  
        /// </summary>
        /// <param name="paperdesignId">试卷方案Id</param>
        /// <returns></returns>
        public static PAPERDESIGN GetPaperDesign(int paperdesignId)
        {
            // Same column order and indexes as GetAllPaperDesigns, narrowed by the bound
            // @paperdesignid.
            string strSQL = "select PAPERDESIGNID, PAPERTYPE, WEIGHT, SCORE, TIMEALLOCATED, PASSINGSCORE, LOCKPROBLEMSTODATE, CONTENTSUSED, RULESUSED, NAME, DESCRIPTION ,DATEPUBLISH, TEMPLATE, TEMPLATEDESCRIPTION, LASTUPDATED, SUBJECTID  from PAPERDESIGN where PAPERDESIGNID = @paperdesignid";
            int subjectid = 0;
            IDBHelper dbhelper = DBUtil.GetInstance();
            using (IDataReader dr = dbhelper.ExecuteReader(strSQL,
                    dbhelper.MakeInParam("paperdesignid", paperdesignId)))
            {
                // Only the first row read is mapped; when there is no match the code falls through
                // to return null, which callers must check for.
                if (dr.Read())
                {
                    PAPERDESIGN retrievedpaperdesign = new PAPERDESIGN();
                    retrievedpaperdesign.PaperDesignID = Convert.ToInt32(dr[0]);
                    retrievedpaperdesign.PaperType = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                    retrievedpaperdesign.Weight = float.Parse(DBUtil.DB2Value(dr[2],0).ToString());
                    retrievedpaperdesign.Score = float.Parse(DBUtil.DB2Value(dr[3],0).ToString());
                    retrievedpaperdesign.TimeAllocated = Convert.ToInt32(DBUtil.DB2Value(dr[4], 0));
                    retrievedpaperdesign.PassingScore = float.Parse(DBUtil.DB2Value(dr[5],0).ToString());
                    retrievedpaperdesign.LockProblemstodate =DBUtil.DBDateTime2Null(dr[6]);
                    retrievedpaperdesign.ContentsUsed = DBUtil.DB2Value(dr[7],"").ToString();
                    retrievedpaperdesign.RulesUsed = DBUtil.DB2Value(dr[8], "").ToString();
                    retrievedpaperdesign.Name = DBUtil.DB2Value(dr[9], "").ToString();
                    retrievedpaperdesign.Description = DBUtil.DB2Value(dr[10], "").ToString();
                    retrievedpaperdesign.DatePublish = DBUtil.DBDateTime2Null(dr[11]);
                    retrievedpaperdesign.Template = Convert.ToBoolean(DBUtil.DB2Value(dr[12], false));
                    retrievedpaperdesign.Templatedescription = DBUtil.DB2Value(dr[13], "").ToString();
                    retrievedpaperdesign.LastUpdated =Convert.ToDateTime(dr[14]);
                    subjectid = Convert.ToInt32(DBUtil.DB2Value(dr[15], 0));
                    // The reader is closed before the subject lookup, so that nested call runs
                    // without this method's reader still open; the using block disposes it again
                    // on exit.
                    dr.Close();
                    dr.Dispose();
                    retrievedpaperdesign.Subject = SUBJECTService.GetSubject(subjectid);
                    return retrievedpaperdesign;
                }
                dr.Close();
                dr.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 得到模版试卷
        /// </summary>
        /// <returns></returns>
        public static List<PAPERDESIGN> GetAllPaperDesignsTemplate()
        {
            // Brackets quote NAME and DESCRIPTION as identifiers; the column order matches
            // GetAllPaperDesigns, so the same indexes apply.
            string strSQL = "select PAPERDESIGNID, PAPERTYPE, WEIGHT,SCORE,TIMEALLOCATED,PASSINGSCORE, LOCKPROBLEMSTODATE, CONTENTSUSED,";
           strSQL +=" RULESUSED, [NAME],[DESCRIPTION] ,DATEPUBLISH, TEMPLATE,TEMPLATEDESCRIPTION, LASTUPDATED, SUBJECTID";
            // Only template rows come back, minus those whose SUBJECTID is -1; a NULL SUBJECTID is
            // left out as well, because NULL <> -1 is not true in SQL. A design passed to
            // ModifyTemplete drops out of this list.
            strSQL+=" from PAPERDESIGN where TEMPLATE = 1 and SUBJECTID <> -1";
            int subjectid = 0;
            IDBHelper dbhelper = DBUtil.GetInstance();
            List<PAPERDESIGN> paperdesignlist = new List<PAPERDESIGN>();
            DataTable pTable = new DataTable();
            dbhelper.Fill(pTable, strSQL);
            // Only the mapping loop is guarded: a SqlException thrown inside it ends the loop and
            // the designs mapped so far are returned, while an error from Fill above still reaches
            // the caller.
            try
            {
                foreach (DataRow dr in pTable.Rows)
                {
                    PAPERDESIGN retrievedpaperdesign = new PAPERDESIGN();
                    retrievedpaperdesign.PaperDesignID = Convert.ToInt32(dr[0]);
                    retrievedpaperdesign.PaperType = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                    retrievedpaperdesign.Weight = float.Parse(DBUtil.DB2Value(dr[2], 0).ToString());
                    retrievedpaperdesign.Score = float.Parse(DBUtil.DB2Value(dr[3], 0).ToString());
                    retrievedpaperdesign.TimeAllocated = Convert.ToInt32(DBUtil.DB2Value(dr[4], 0));
                    retrievedpaperdesign.PassingScore = float.Parse(DBUtil.DB2Value(dr[5], 0).ToString());
                    retrievedpaperdesign.LockProblemstodate = DBUtil.DBDateTime2Null(dr[6]);
                    retrievedpaperdesign.ContentsUsed = DBUtil.DB2Value(dr[7], "").ToString();
                    retrievedpaperdesign.RulesUsed = DBUtil.DB2Value(dr[8], "").ToString();
                    retrievedpaperdesign.Name = DBUtil.DB2Value(dr[9], "").ToString();
                    retrievedpaperdesign.Description = DBUtil.DB2Value(dr[10], "").ToString();
                    retrievedpaperdesign.DatePublish = DBUtil.DBDateTime2Null(dr[11]);
                    retrievedpaperdesign.Template = Convert.ToBoolean(DBUtil.DB2Value(dr[12], false));
                    retrievedpaperdesign.Templatedescription = DBUtil.DB2Value(dr[13], "").ToString();
                    retrievedpaperdesign.LastUpdated = Convert.ToDateTime(dr[14]);
                    subjectid = Convert.ToInt32(DBUtil.DB2Value(dr[15], 0));
                    retrievedpaperdesign.Subject = SUBJECTService.GetSubject(subjectid);
                    paperdesignlist.Add(retrievedpaperdesign);
                }
            }
            catch (SqlException)
            {
            }
            return paperdesignlist;
        }
        #endregion

        #endregion

        #region 添加试卷信息
        /// <summary>
        /// 添加一个试卷方案信息
        /// </summary>
        /// <param name="design">试卷方案实体</param>
        /// <returns></returns>
        public static int AddPaperDesign(PAPERDESIGN design)
        {
            // PAPERDESIGNID and LASTUPDATED are not in the column list, so this insert sets
            // neither of them.
            string sqlCmd = "insert into PAPERDESIGN (SUBJECTID,PAPERTYPE,WEIGHT,SCORE,TIMEALLOCATED,PASSINGSCORE,LOCKPROBLEMSTODATE,CONTENTSUSED,RULESUSED,NAME,DATEPUBLISH,DESCRIPTION,TEMPLATE,TEMPLATEDESCRIPTION) values (@SUBJECTID,@PAPERTYPE,@WEIGHT,@SCORE,@TIMEALLOCATED,@PASSINGSCORE,@LOCKPROBLEMSTODATE,@CONTENTSUSED,@RULESUSED,@NAME,@DATEPUBLISH,@DESCRIPTION,@TEMPLATE,@TEMPLATEDESCRIPTION)";
            IDBHelper dbhelper = DBUtil.GetInstance();
            // design.Subject must not be null, since its SubjectID is read here; that value goes
            // through Zero2DB, most others through Null2DB, TEMPLATE is bound as the plain bool,
            // and TEMPLATEDESCRIPTION is a SqlParameter built directly instead of by MakeInParam.
            DbParameter[] parameters ={
                                      dbhelper.MakeInParam("SUBJECTID",DBUtil.Zero2DB(design.Subject.SubjectID)),
                                       dbhelper.MakeInParam("PAPERTYPE",DBUtil.Null2DB(design.PaperType)),
                                       dbhelper.MakeInParam("WEIGHT",DBUtil.Null2DB(design.Weight)),
                                       dbhelper.MakeInParam("SCORE",DBUtil.Null2DB(design.Score)),
                                       dbhelper.MakeInParam("TIMEALLOCATED",DBUtil.Null2DB(design.TimeAllocated)),
                                       dbhelper.MakeInParam("PASSINGSCORE",DBUtil.Null2DB(design.PassingScore)),
                                       dbhelper.MakeInParam("LOCKPROBLEMSTODATE",DBUtil.Null2DB(design.LockProblemstodate)),
                                       dbhelper.MakeInParam("CONTENTSUSED",DBUtil.Null2DB(design.ContentsUsed)),
                                       dbhelper.MakeInParam("RULESUSED",DBUtil.Null2DB(design.RulesUsed)),
                                       dbhelper.MakeInParam("NAME",DBUtil.Null2DB(design.Name)),
                                       dbhelper.MakeInParam("DATEPUBLISH",DBUtil.Null2DB(design.DatePublish)),
                                       dbhelper.MakeInParam("DESCRIPTION",DBUtil.Null2DB(design.Description)),
                                       dbhelper.MakeInParam("TEMPLATE",design.Template),
                                       new SqlParameter("TEMPLATEDESCRIPTION",DBUtil.Null2DB(design.Templatedescription))
                                       };
            // Appending SELECT @@IDENTITY makes the same batch return the last identity value
            // generated in the session, which ExecuteScalar reads; if the new row got id 42, the
            // method returns 42.
            sqlCmd += " SELECT @@IDENTITY";
            int id = Convert.ToInt32(dbhelper.ExecuteScalar(sqlCmd, parameters));
            return id;
        }
        #endregion

        #region 删除试卷内容
        /// <summary>
        /// 删除一套试卷框架
        /// 
        /// </summary>
        /// <param name="paperDesignId"></param>
        /// <returns></returns>
        public static bool DelPaperDesign(int paperDesignId)
        {
            // Only the PAPERDESIGN row is deleted; the method returns true when at least one row
            // went and false when the id matched nothing.
            string sqlCmd = "delete from PAPERDESIGN where PAPERDESIGNID = @paperdesignid";
            IDBHelper dbhelper = DBUtil.GetInstance();
            int result = dbhelper.ExecuteNonQuery(sqlCmd, dbhelper.MakeInParam("paperdesignid", paperDesignId));
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 修改试卷信息
        /// <summary>
        /// 修改试卷信息
        /// </summary>
        /// <param name="design">试卷方案实体</param>
        /// <returns></returns>
        public static bool ModifyPaperDesign(PAPERDESIGN design)
        {
            // Only TIMEALLOCATED is taken from design, and LASTUPDATED is set to the server time
            // by getdate(); no other property of design is stored.
            string sqlCmd = "update PAPERDESIGN set TIMEALLOCATED = @TIMEALLOCATED,LASTUPDATED=getdate() where @PAPERDESIGNID=PAPERDESIGNID";
            IDBHelper dbhelper = DBUtil.GetInstance();
            DbParameter[] parameters = { 
                                           dbhelper.MakeInParam("PAPERDESIGNID",design.PaperDesignID),
                                           dbhelper.MakeInParam("TIMEALLOCATED",design.TimeAllocated)
                                       };
            int result = dbhelper.ExecuteNonQuery(sqlCmd, parameters);
            // False means no row had this PAPERDESIGNID.
            if (result > 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 修改为非模版
        /// </summary>
        /// <param name="paperdesignID"></param>
        /// <returns></returns>
        public static bool ModifyTemplete(int paperdesignID)
        {
            // Setting Template to 0 keeps the row but removes it from GetAllPaperDesignsTemplate,
            // which filters on TEMPLATE = 1.
            string sqlCmd = "update Paperdesign set Template = 0 where PaperdesignID = @paperdesignID";
            IDBHelper dbhelper = DBUtil.GetInstance();
            int result = dbhelper.ExecuteNonQuery(sqlCmd, dbhelper.MakeInParam("paperdesignID", paperdesignID));
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        #endregion

        #region 通过paperID找到paperdesign
        /// <summary>
        /// Finds the design a paper uses by looking up that paper's PAPERDESIGNID in the PAPER
        /// table.
        /// </summary>
        public static PAPERDESIGN GetpaperDesignBypaperID(int paperid)
        {
            // This select has 12 columns, so the indexes below differ from the other reads:
            // CONTENTSUSED is index 6 here rather than 7, and SUBJECTID is index 11.
            string strSQL = "Select PAPERDESIGNID, PAPERTYPE, WEIGHT,SCORE,TIMEALLOCATED,PASSINGSCORE,CONTENTSUSED,";
            strSQL += " RULESUSED, [NAME],[DESCRIPTION] ,DATEPUBLISH,SUBJECTID ";
            // If no PAPER row has this id, the subquery yields NULL, the comparison is never true
            // and the method returns null.
            strSQL += "From PAPERDESIGN where PAPERDESIGNID =(SELECT PAPERDESIGNID FROM PAPER WHERE PAPERID=@paperID)";
            int subjectid = 0;
            IDBHelper dbhelper = DBUtil.GetInstance();
            using (IDataReader dr = dbhelper.ExecuteReader(strSQL,
                    dbhelper.MakeInParam("paperID", paperid)))
            {
                if (dr.Read())
                {
                    // LockProblemstodate, Template, Templatedescription and LastUpdated are not
                    // selected, so they keep the values a new PAPERDESIGN starts with.
                    PAPERDESIGN retrievedpaperdesign = new PAPERDESIGN();
                    retrievedpaperdesign.PaperDesignID = Convert.ToInt32(dr[0]);
                    retrievedpaperdesign.PaperType = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                    retrievedpaperdesign.Weight = float.Parse(DBUtil.DB2Value(dr[2], 0).ToString());
                    retrievedpaperdesign.Score = float.Parse(DBUtil.DB2Value(dr[3], 0).ToString());
                    retrievedpaperdesign.TimeAllocated = Convert.ToInt32(DBUtil.DB2Value(dr[4], 0));
                    retrievedpaperdesign.PassingScore = float.Parse(DBUtil.DB2Value(dr[5], 0).ToString());
                    // These string columns call ToString directly, and DBNull.ToString() gives an
                    // empty string, the same text as the "" fallback used in the other reads.
                    retrievedpaperdesign.ContentsUsed = dr[6].ToString();
                    retrievedpaperdesign.RulesUsed = dr[7].ToString();
                    retrievedpaperdesign.Name = dr[8].ToString();
                    retrievedpaperdesign.Description = dr[9].ToString();
                    retrievedpaperdesign.DatePublish =DBUtil.DBDateTime2Null(dr[10]);
                    subjectid = Convert.ToInt32(DBUtil.DB2Value(dr[11], 0));
                    // As in GetPaperDesign, the reader is closed before the subject lookup runs.
                    dr.Close();
                    dr.Dispose();
                    retrievedpaperdesign.Subject = SUBJECTService.GetSubject(subjectid);
                    return retrievedpaperdesign;
                }
                dr.Close();
                dr.Dispose();
                return null;
            }
        }
        #endregion

        /// <summary>
        /// 修改考试时间
        /// </summary>
        /// <param name="paperid"></param>
        /// <param name="timeAllocated"></param>
        /// <returns></returns>
        public static bool ModifyTimeAllocated(int paperid,int timeAllocated)
        {
            // The time is stored on the design, not on the paper, so every paper whose
            // PAPERDESIGNID names the same design gets the new time; unlike ModifyPaperDesign,
            // LASTUPDATED is left as it is.
            string sqlCmd = "update Paperdesign set TimeAllocated = @timeAllocated where PaperdesignID = (select PaperDesignID from Paper where PaperID=@paperid)";
            IDBHelper dbhelper = DBUtil.GetInstance();
            int result = dbhelper.ExecuteNonQuery(sqlCmd,dbhelper.MakeInParam("paperid",paperid),dbhelper.MakeInParam("timeAllocated",timeAllocated));
            // False when the paper id leads to no design row.
            if (result > 0)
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
