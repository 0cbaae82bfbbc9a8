/*
 * Reads and changes the UsersRights table, which links a user ID directly to a right ID, kept
 * apart from the group-role links. Each static method gets a helper from DBUtil.GetInstance, runs
 * one parameterized statement and maps the RightID column onto the model's RightItemID property.
 * Lookups return lists, a count-based bool, or a single object or null; writes return whether any
 * row changed.
 */
using System;
using System.Collections.Generic;
using Nature.Model;
using Nature.DAL.Util;
using System.Data;
using System.Data.Common;


namespace Nature.DAL
{
    public class UsersRightsService
    {
        /// <summary>
        /// 获取全部用户权限
        /// </summary>
        /// <returns></returns>
        public static List<UsersRights> GetAllUserPermission()
        {
            string sql = "select UserID,RightID from UsersRights";
            List<UsersRights> results = new List<UsersRights>();
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            // All rows are loaded at once; columns are read by position in select order, and a
            // NULL would make Convert.ToInt32 throw.
            db.Fill(dt, sql);
            foreach (DataRow row in dt.Rows)
            {
                UsersRights m = new UsersRights()
                {
                    UserID = Convert.ToInt32(row[0]),
                    RightItemID = Convert.ToInt32(row[1]),
                };
                results.Add(m);
            }
            return results;
        }

        /// <summary>
        /// 检查指定用户是否有权限
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static bool checkUserRights(int userID)
        {
            string sql = "select count(*) from UsersRights where UserID=@UserID";
            IDBHelper db = DBUtil.GetInstance();
            // ExecuteScalar returns the count(*) value; any positive count, e.g. 3 rights, gives
            // true, and a user with no rows gives false.
            int result = Convert.ToInt32(db.ExecuteScalar(sql, db.MakeParameters("UserID", userID)));
            if (result > 0)
            {
                return true;
            }
            return false;
            
        }

        /// <summary>
        /// 获取指定用户的权限
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static List<int> GetPermissionIDsByuserID(int userID)
        {
            string sql = "select RightID from UsersRights where UserID = @UserID";
            List<int> results = new List<int>();
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            // Returns only the user's direct right IDs, or an empty list when the user has none.
            db.Fill(dt, sql, db.MakeParameters("UserID", userID));
            foreach (DataRow row in dt.Rows)
            {
                results.Add(Convert.ToInt32(row[0]));
            }
            return results;
        }

        /// <summary>
        /// Finds one user-right pair and returns null when the user lacks that right, so callers
        /// can use it as a presence check.
        /// </summary>
        public static UsersRights GetUserPermission(int userID, int permissionID)
        {
            string sql = "select UserID,RightID from UsersRights where UserID = @UserID and RightID = @RightID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] parameters = 
            {
                db.MakeInParam("UserID", userID),
                db.MakeInParam("RightID", permissionID)
            };
            using (IDataReader dr = db.ExecuteReader(sql, parameters))
            {
                // Only the first row is used; the using block still disposes the reader if a
                // conversion throws.
                if (dr.Read())
                {
                    UsersRights m = new UsersRights()
                    {
                        UserID = Convert.ToInt32(dr[0]),
                        RightItemID = Convert.ToInt32(dr[1]),
                    };
                    dr.Close(); dr.Dispose();
                    return m;
                }
                dr.Close(); dr.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 添加用户权限信息
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="rightID"></param>
        /// <returns></returns>
        public static bool AddUserPermission(int userID, int rightID)
        {
            string sql = "insert into UsersRights (UserID,RightID) values (@UserID,@RightID)";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] parameters = 
            {
                db.MakeInParam("UserID", userID),
                db.MakeInParam("RightID", rightID)
            };
            // True when the insert affects at least one row.
            int result = db.ExecuteNonQuery(sql, parameters);
            if (result > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 删除用户权限信息表某条权限
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="rightID"></param>
        /// <returns></returns>
        public static bool DelUserPermission(int userID, int rightID)
        {
            string sql = "delete from UsersRights where UserID = @userID and RightID = @RightID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] parameters = 
            {
                db.MakeInParam("userID", userID),
                db.MakeInParam("RightID", rightID)
            };
            // The parameter is named userID here to match @userID in the SQL; deleting a pair that
            // does not exist returns false.
            int result = db.ExecuteNonQuery(sql, parameters);
            if (result > 0)
            {
                return true;
            }
            return false;
        }
    }
}
