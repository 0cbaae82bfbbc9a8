/*
 * Stores print settings as one string per paper ID in the PaperPrintSetting table, and keeps named
 * templates in the same table, marked by IsTemplate=1. Templates get their own paper IDs by
 * counting down from the smallest existing template ID, so they share the key column with ordinary
 * papers. Most writes catch exceptions, log them through Logger and return false, while
 * GetPaperPrintSetting and GetTemplateList let errors pass to the caller.
 */
using System;
using System.Collections.Generic;
using Nature.DAL.Util;
using System.Data.Common;
using System.Data;
using Nature.Model;

namespace Nature.DAL
{
    public class PaperPrintSettingService
    {
        /// <summary>
        /// 获取试卷设置 [模板PaperID]
        /// </summary>
        public static string GetPaperPrintSetting(int paperid)
        {
            // ExecuteScalar returns the first column of the first row, so a paper with no row
            // gives null and the method returns the empty string.
            string sql = "select settings from PaperPrintSetting where PaperID=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            object obj = db.ExecuteScalar(sql, new DbParameter[]{
                        db.MakeInParam("paperid", paperid)
            });
            string re = string.Empty;
            if (obj != null)
            {
                // A row whose settings column is NULL comes back as DBNull, which Convert.ToString
                // also turns into an empty string.
                re = Convert.ToString(obj);
            }
            return re;
        }

        /// <summary>
        /// 保存设置 [insert、update]
        /// </summary>
        public static bool SavePaperPrintSetting(int paperid, string settings)
        {
            // One T-SQL batch updates the row when one exists for the paper and inserts it
            // otherwise, so repeated saves for one paper keep a single row.
            string sql = "if exists(select PaperID from PaperPrintSetting where PaperID=@paperid) \n   update PaperPrintSetting set Settings=@settings where PaperID=@paperid\nelse \n   insert into PaperPrintSetting(PaperID,Settings) values (@paperid,@settings)";
            IDBHelper db = DBUtil.GetInstance();
            try
            {
                int re = db.ExecuteNonQuery(sql, new DbParameter[]{
                        db.MakeInParam("paperid", paperid),
                        db.MakeInParam("settings", settings)
                });
                // The affected-row count is not checked; true only means the batch ran without
                // throwing.
                return true;
            }
            catch (Exception e)
            {

                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR,
                   "PaperPrintSettingService:SavePaperPrintSetting", e.Message);
                return false;
            }
        }

        public static Dictionary<int, string> GetTemplateList()
        {
            string sql = "select PaperID,TemplateName from PaperPrintSetting where IsTemplate=1";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            Dictionary<int, string> re = new Dictionary<int, string>();
            foreach (DataRow dr in dt.Rows)
            {
                // Dictionary.Add throws on a repeated key, so two template rows with the same
                // PaperID would make this method fail.
                re.Add(Convert.ToInt32(dr["PaperID"]), Convert.ToString(dr["TemplateName"]));
            }

            return re;
        }

        public static bool AddTemplate(string name, string settings)
        {
            // MIN over no rows yields NULL, which arrives as DBNull rather than null, hence the
            // DBNull check below.
            string sql = "select min(PaperID) from PaperPrintSetting where IsTemplate=1";
            IDBHelper db = DBUtil.GetInstance();
            object re = db.ExecuteScalar(sql);
            int id = 0;
            // Example: with no templates the new ID is -1; with templates at -1 and -3 the minimum
            // is -3 and the new ID is -4.
            if (re == System.DBNull.Value)
            {
                id = -1;
            }
            else
            {
                id = Convert.ToInt32(re) - 1;
            }
            // The new row is flagged with IsTemplate=1, so GetTemplateList and later AddTemplate
            // calls will see it.
            sql = "insert into PaperPrintSetting (PaperID,IsTemplate,TemplateName,settings) values(@paperid,1,@name,@settings)";
            try
            {
                int r = db.ExecuteNonQuery(sql, new DbParameter[]{
                        db.MakeInParam("paperid", id),
                        db.MakeInParam("name", name),
                        db.MakeInParam("settings", settings)
                });
                return true;
            }
            catch (Exception e)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR,
                   "PaperPrintSettingService:AddTemplate", e.Message);
                return false;
            }
        }

        public static bool UpdateTemplate(int paperid, string name, string settings)
        {
            // The WHERE clause matches on PaperID alone, without checking IsTemplate.
            string sql = "Update PaperPrintSetting set TemplateName=@name ,Settings=@settings where PaperID=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            try
            {
                int r = db.ExecuteNonQuery(sql, new DbParameter[]{
                        db.MakeInParam("paperid", paperid),
                        db.MakeInParam("name", name),
                        db.MakeInParam("settings", settings)
                });
                return true;
            }
            catch (Exception e)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR,
                   "PaperPrintSettingService:UpdateTemplate", e.Message);
                return false;
            }
        }

        public static bool DeletePaperPrintSettings(int paperid)
        {
            // Removes the row whether it holds paper settings or a template, and returns true even
            // when no row matched.
            string sql = "Delete from PaperPrintSetting where PaperID=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            try
            {
                int r = db.ExecuteNonQuery(sql, new DbParameter[]{
                        db.MakeInParam("paperid", paperid)
                });
                return true;
            }
            catch (Exception e)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR,
                   "PaperPrintSettingService:DeletePaperPrintSettings", e.Message);
                return false;
            }
        }

        public static bool IsOnlyName(string name)
        {
            string sql = "select count(*) from PaperPrintSetting where TemplateName=@name";
            IDBHelper db = DBUtil.GetInstance();
            try
            {
                object obj = db.ExecuteScalar(sql, new DbParameter[]{
                        db.MakeInParam("name", name)
                });
                // Counts every row with this name, template or not; a count of 0 gives true, 1 or
                // more gives false.
                return Convert.ToInt32(obj) <= 0;
            }
            catch (Exception e)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR,
                   "PaperPrintSettingService:DeletePaperPrintSettings", e.Message);
                // On a database error the name is reported as free to use.
                return true;
            }
        }
    }
}
