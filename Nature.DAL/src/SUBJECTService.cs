/*
 * Reads and changes rows of the SUBJECT table: listing, single lookup, a name check, insert
 * returning the new identity, delete through a stored procedure, and update. Each method gets the
 * helper from DBUtil.GetInstance and passes values as parameters. CheckSubjectExist tests a name
 * against other rows without writing anything.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Nature.Model;
using Nature.DAL.Util;

namespace Nature.DAL
{
    /// <summary>
    ///试卷科目类
    /// </summary>
    public class SUBJECTService
    {
        /// <summary>
        /// 获得所有试卷科目
        /// </summary>
        /// <returns>试卷科目集合</returns>
        public static List<SUBJECT> GetAllSubjects()
        {
            // The row with SUBJECTID -1 is left out of the list; columns are read by position, so
            // the select list must stay in the order SUBJECTID, NAME, DESCRIPTION.
            string strSql = "select SUBJECTID,[NAME],[DESCRIPTION] from SUBJECT where SUBJECTID<>-1";
            IDBHelper helper = DBUtil.GetInstance();
            List<SUBJECT> list = new List<SUBJECT>();
            DataTable dt = new DataTable();
            helper.Fill(dt, strSql);
            foreach (DataRow row in dt.Rows)
            {
                SUBJECT sub = new SUBJECT();
                sub.SubjectID = Convert.ToInt32(row[0]);
                sub.Name = row[1].ToString();
                sub.Description = DBUtil.DB2Value(row[2], "").ToString();
                list.Add(sub);
            }
            return list;
        }

        /// <summary>
        /// 按照指定的编号取得对应的课程科目实体
        /// </summary>
        /// <param name="subjectid">课程科目编号</param>
        /// <returns>课程科目实体</returns>
        public static SUBJECT GetSubject(int subjectid)
        {
            string strSql = "select SUBJECTID,[NAME],[DESCRIPTION],LASTUPDATED from SUBJECT where SUBJECTID=@subjectid";
            IDBHelper helper = DBUtil.GetInstance();

            using (IDataReader reader = helper.ExecuteReader(strSql,
                helper.MakeParameters("subjectid", subjectid)))
            {
                if (reader.Read())
                {
                    SUBJECT sub = new SUBJECT();
                    sub.SubjectID = Convert.ToInt32(reader[0]);
                    sub.Name = reader[1].ToString();
                    sub.Description = DBUtil.DB2Value(reader[2], "").ToString();
                    // LASTUPDATED goes through Convert.ToDateTime, which throws on a NULL value,
                    // so the row must carry a date.
                    sub.Lastupdated = Convert.ToDateTime(reader[3]);
                    reader.Close();
                    reader.Dispose();
                    return sub;
                }
                reader.Close();
                reader.Dispose();
                return null;
            }
        }


        public static bool CheckSubjectExist(string name, string id)
        {
            string strSql = "select * from SUBJECT where NAME = @name";
            IDBHelper helper = DBUtil.GetInstance();
            DataTable  dt=new DataTable();
            // An empty id checks all rows. A given id excludes that subject, so renaming subject 7
            // to a name held only by itself gives false, and gives true if subject 9 also has that
            // name. A non-numeric id makes Convert.ToInt32 throw.
            if (string.IsNullOrEmpty(id))
            {
                helper.Fill(dt, strSql, helper.MakeParameters("name", name));
            }
            else
            {
                strSql += " and SUBJECTID <>@ID";
                helper.Fill(dt, strSql,helper.MakeInParam("name", name),helper.MakeInParam("ID",Convert.ToInt32(id)));
            }
            if (dt.Rows.Count > 0)
                return true;
            else
                return false;

        }


        /// <summary>
        /// 添加课程科目
        /// </summary>
        /// <param name="sub">课程科目</param>
        /// <returns>返回添加的课程科目ID</returns>
        public static int AddSubject(SUBJECT sub)
        {
            // Description and CreateID pass through DBUtil.Null2DB before becoming parameters,
            // while Name is passed as is.
            string strSql = "insert into SUBJECT (NAME,DESCRIPTION,Created,CreateID) values (@name,@description,getdate(),@CreateID)";
            IDBHelper helper = DBUtil.GetInstance();

            DbParameter[] param = {helper.MakeInParam("name", sub.Name),
                helper.MakeInParam("description", DBUtil.Null2DB(sub.Description)),
                helper.MakeInParam("CreateID", DBUtil.Null2DB(sub.CreateID))};

            // The identity query runs in the same batch as the insert, so ExecuteScalar returns
            // the new SUBJECTID in one round trip.
            strSql += "SELECT @@IDENTITY";
            int id = Convert.ToInt32(helper.ExecuteScalar(strSql, param));
            return id;
        }

        /// <summary>
        /// 删除课程科目
        /// </summary>
        public static bool DelSubject(int id)
        {
            try
            {
                string strSql = "sp_drop_subject";
                IDBHelper helper = DBUtil.GetInstance();
                // True is returned whenever the procedure call completes, whatever it reports; any
                // exception is logged at error level and turned into false.
                int result = helper.ExecuteProcedure(strSql, helper.MakeInParam("subjectid", id));
                return true;
            }
            catch (Exception ex)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "SubjectService.DelSubject", ex.Message);
                return false;
            } 
        }


        /// <summary>
        /// 修改课程科目
        /// </summary>
        /// <param name="sub">课程科目</param>
        /// <returns>是否成功</returns>
        public static bool ModifySubject(SUBJECT sub)
        {
            string strSql = "update SUBJECT set NAME=@NAME,DESCRIPTION=@DESCRIPTION,LASTUPDATED=@LASTUPDATED where SUBJECTID=@subjectid";
            IDBHelper helper = DBUtil.GetInstance();

            // LASTUPDATED takes the caller's value rather than server time, unlike Created in
            // AddSubject, which uses getdate().
            DbParameter[] param = {helper.MakeInParam("NAME", sub.Name),
            helper.MakeInParam("DESCRIPTION", DBUtil.Null2DB(sub.Description)),
            helper.MakeInParam("LASTUPDATED",sub.Lastupdated),
            helper.MakeInParam("subjectid",sub.SubjectID)};

            int result = helper.ExecuteNonQuery(strSql, param);
            // An unknown SubjectID updates no rows and so returns false.
            if (result > 0) return true;
            else return false;
        }
    }
}
