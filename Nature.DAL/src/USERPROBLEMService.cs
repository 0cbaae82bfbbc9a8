/*
 * Keeps the per-user record for each problem in UserProblem, holding a favorite folder ID, a point
 * value, a description and a last-updated time. Readers map rows into USERPROBLEM objects with
 * fallbacks for nulls: 0 for FavoriteID, -1 for Point and empty text for Description. Writers
 * either upsert one user and problem pair through an if-exists batch, update many rows in one
 * statement, or delete one pair; each returns true only when the database reports at least one
 * affected row. Every favorite setter passes its folder ID through DBUtil.Zero2DB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Nature.Model;
using Nature.DAL.Util;


namespace Nature.DAL
{
    public class USERPROBLEMService
    {
        /// <summary>
        /// 获取所有答题记录
        /// </summary>
        /// <returns></returns>
        public static List<USERPROBLEM> GetAllUserProblems()
        {
            string sql = "select UserID,ProblemID,FavoriteID,Point,Description,LastUpdated from UserProblem";
            IDBHelper helper = DBUtil.GetInstance();
            List<USERPROBLEM> objs = new List<USERPROBLEM>();
            DataTable dt = new DataTable();
            helper.Fill(dt, sql);
            foreach (DataRow dr in dt.Rows)
            {
                USERPROBLEM obj = new USERPROBLEM();
                obj.UserID = Convert.ToInt32(dr["UserID"]);
                obj.ProblemID = Convert.ToInt32(dr["ProblemID"]);
                // The setters write a null FavoriteID through Zero2DB; it reads back as 0.
                obj.FavoriteID = Convert.ToInt32(DBUtil.DB2Value(dr["FavoriteID"], 0));
                // -1 marks a record with no point, which keeps it apart from a real score of 0.
                obj.Point = Convert.ToInt32(DBUtil.DB2Value(dr["Point"], -1));
                obj.Description = DBUtil.DB2Value(dr["Description"], "").ToString();
                obj.LastUpdated = Convert.ToDateTime(dr["LastUpdated"]);
                objs.Add(obj);
            }
            return objs;
        }
        /// <summary>
        /// 获取个人用户答题
        /// </summary>
        /// <returns></returns>
        public static USERPROBLEM GetAnswerByID(int userid,int problemid)
        {
            string sql = "select UserID,ProblemID,FavoriteID,Point,Description,LastUpdated from UserProblem "
                        + "where UserID=@UserID and ProblemID = @ProblemID";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("UserID",userid),
                helper.MakeInParam("ProblemID",problemid)
            };
            using (IDataReader dr = helper.ExecuteReader(sql, parms))
            {
                // Returns null when the user has no record for this problem.
                if (dr.Read())
                {
                    USERPROBLEM obj = new USERPROBLEM();
                    obj.UserID = Convert.ToInt32(dr["UserID"]);
                    obj.ProblemID = Convert.ToInt32(dr["ProblemID"]);
                    obj.FavoriteID = Convert.ToInt32(DBUtil.DB2Value(dr["FavoriteID"], 0));
                    obj.Point = Convert.ToInt32(DBUtil.DB2Value(dr["Point"], -1));
                    obj.Description = DBUtil.DB2Value(dr["Description"], "").ToString();
                    obj.LastUpdated = Convert.ToDateTime(dr["LastUpdated"]);
                    dr.Close();
                    dr.Dispose();
                    return obj;
                }
                dr.Close();
                dr.Dispose();
                return null;
            }
        }
        /// <summary>
        /// 根据收藏夹ID获取被收藏的题数
        /// </summary>
        /// <returns></returns>
        public static int GetproblemCountByMarkID(int favoriteID)
        {
            // An = comparison never matches a null FavoriteID, so this counts only rows that store
            // exactly the given folder ID.
            string sql = "select count(*) from UserProblem where FavoriteID = @favoriteID";
            IDBHelper helper = DBUtil.GetInstance();
            return Convert.ToInt32(helper.ExecuteScalar(sql, helper.MakeInParam("favoriteID", favoriteID)));
        }
        /// <summary>
        /// 添加单题的收藏类型
        /// </summary>
        /// <param name="problemID"></param>
        /// <param name="favoriteID"></param>
        /// <returns></returns>
        public static bool SetFavoriteType(int userID, int problemID, int favoriteID)
        {
            // Updating an existing row leaves Point and Description as they are; a missing row is
            // inserted with only UserID, ProblemID and FavoriteID set.
            string sql = "if exists (select * from UserProblem where UserID = @UserID and ProblemID = @ProblemID) "
                            + "update UserProblem set FavoriteID =@FavoriteID where UserID = @UserID and ProblemID = @ProblemID "
                            + "else insert into UserProblem (UserID,ProblemID,FavoriteID) "
                            + "values (@UserID,@ProblemID,@FavoriteID)";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("UserID",userID),
                helper.MakeInParam("ProblemID",problemID),
                helper.MakeInParam("FavoriteID",DBUtil.Zero2DB(favoriteID))
            };
            int count = helper.ExecuteNonQuery(sql, parms);
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置问题描述
        /// </summary>
        /// <param name="problemID"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public static bool SetDescription(int userID, int problemID,int point, string description)
        {
            // Works like SetFavoriteType on other columns: an existing row keeps its FavoriteID, a
            // new row is inserted without one, and a null description is passed through Null2DB.
            string sql = "if exists (select * from UserProblem where UserID = @UserID and ProblemID = @ProblemID) "
                            + "update UserProblem set Description =@Description,Point = @point where UserID = @UserID and ProblemID = @ProblemID "
                            + "else insert into UserProblem (UserID,ProblemID,Point,Description) "
                            + "values (@UserID,@ProblemID,@point,@Description)";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("UserID",userID),
                helper.MakeInParam("ProblemID",problemID),
                helper.MakeInParam("Point",point),
                helper.MakeInParam("Description",DBUtil.Null2DB(description))
            };
            int count = helper.ExecuteNonQuery(sql, parms);
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 批量设置题目收藏类型
        /// </summary>
        /// <param name="favoriteID"></param>
        /// <param name="problemIDs"></param>
        /// <returns></returns>
        public static bool CencelFavoriteType(int favoriteID, int userID, string problemIDs)
        {
            List<string> ids = new List<string>();
            // Keeps only the parts that parse as integers and writes back their parsed form, so
            // only numbers reach the IN list that is built by string concatenation. Example: "3,
            // 7,x,,12" becomes 3,7,12, while null or empty input leaves the list empty and
            // DALUtil.NoIDs is used instead.
            foreach (string part in (problemIDs ?? string.Empty).Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // Only rows that already exist for this user change; unlike SetFavoriteType, nothing
            // is inserted for a problem the user has no record of.
            string sql = "update UserProblem set FavoriteID =@FavoriteID "
                        + " where UserID = @UserID and ProblemID in (" + (ids.Count > 0 ? string.Join(",", ids) : DALUtil.NoIDs) + ")";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("UserID",userID),
                helper.MakeInParam("FavoriteID",DBUtil.Zero2DB(favoriteID))
            };
 
            int count = helper.ExecuteNonQuery(sql, parms);
            if (count > 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// 删除收藏夹，使用
        /// </summary>
        /// <param name="oldFavoriteID"></param>
        /// <param name="newFavoriteID"></param>
        /// <returns></returns>
        public static bool DelFavoriteType(int oldFavoriteID, int newFavoriteID)
        {
            // There is no UserID condition, so every user's rows in the old folder move to the new
            // one; false means the old folder held no rows.
            string sql = "update UserProblem set FavoriteID =@NewFavoriteID where FavoriteID=@OldFavoriteID";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("OldFavoriteID",oldFavoriteID),
                helper.MakeInParam("NewFavoriteID",DBUtil.Zero2DB(newFavoriteID))
            };

            int count = helper.ExecuteNonQuery(sql, parms);
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断某题是否被某用户收藏
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="problemid"></param>
        /// <returns></returns>
        public static string ProblemUnMarked(int userid,int problemid)
        {
            string sql = "select FavoriteID from UserProblem where problemID = @problemid and UserID = @userid";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("problemid",problemid),
                helper.MakeInParam("userid",userid)
            };
            using (IDataReader dr = helper.ExecuteReader(sql, parms))
            {
                if (dr.Read())
                {
                    // Three outcomes: null when the user has no record, an empty string when the
                    // record exists but FavoriteID is null (DBNull prints as empty), and otherwise
                    // the folder ID as text.
                    return dr[0].ToString();
                }
                dr.Close();
                dr.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Deletes the user's whole record for the problem, so its folder, point and description go
        /// together; false means there was no such record.
        /// </summary>
        public static bool DelUserPermission(int userID, int problemid)
        {
            string sql = "delete from UserProblem where UserID = @userID and ProblemID = @problemID";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("userID",userID),
                helper.MakeInParam("problemID",problemid)
            };
            int count = helper.ExecuteNonQuery(sql, parms);
            if (count > 0)
            {
                return true;
            }
            return false;
        }
    }

}
