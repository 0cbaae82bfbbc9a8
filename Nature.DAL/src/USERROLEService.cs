/*
 * Static data-access methods for the USERROLE table, which pairs user ids with role ids. Each
 * method gets the helper from DBUtil.GetInstance and runs one parameterized statement, except
 * AddUserRole, which runs two. List reads fill a DataTable and convert its columns to int, so an
 * empty result gives an empty list rather than null, while GetUserRole returns null when the pair
 * is absent. GetRoles also merges in roles reached through group membership via GroupUser and
 * GroupRole. Writes return true when at least one row changed, and AddUserRole also treats a pair
 * that is already present as success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Nature.Model;
using Nature.DAL.Util;

namespace Nature.DAL
{
    public class USERROLEService
    {
        /// <summary>  
        /// 查询所有UserRole列表  
        /// </summary>  
        public static List<USERROLE> GetAllGroupUsers()
        {
            // Loads every user-role pair in one unfiltered query. Each DataRow becomes a USERROLE
            // with UserID from column 0 and RoleID from column 1.
            string sql = "select UserID,RoleID from USERROLE";
            List<USERROLE> userRoleList = new List<USERROLE>();
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            foreach (DataRow row in dt.Rows)
            {
                USERROLE userRole = new USERROLE();
                userRole.UserID = Convert.ToInt32(row[0]);
                userRole.RoleID = Convert.ToInt32(row[1]);
                userRoleList.Add(userRole);
            }
            return userRoleList;
        }

        /// <summary>  
        /// 查询用户角色对应的信息  
        /// </summary>  
        /// <param name="userID">用户编号</param>  
        /// <param name="roleID">角色编号</param>  
        public static USERROLE GetUserRole(int userID, int roleID)
        {
            // Works as an existence check for one exact pair; the returned object only echoes the
            // two ids back.
            string sql = "select UserID,RoleID from USERROLE where UserID = @UserID and RoleID = @RoleID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] paras = new DbParameter[]
            {
                db.MakeInParam("userID",userID),
                db.MakeInParam("roleID",roleID),
            };
            using (IDataReader reader = db.ExecuteReader(sql, paras))
            {
                if (reader.Read())
                {
                    var userRole = new USERROLE() { UserID = Convert.ToInt32(reader[0]), RoleID = Convert.ToInt32(reader[1]) };
                    reader.Close();
                    reader.Dispose();
                    return userRole;
                }
                reader.Close();
                reader.Dispose();
                return null;
            }
        }

        /// <summary>  
        /// 根据用户编号查询角色列表  
        /// </summary>  
        /// <param name="userID">用户编号</param>  
        public static List<int> GetRolessByUserID(int userID)
        {
            // Returns only directly assigned roles; GetRoles adds the roles inherited through
            // groups.
            string sql = "select RoleID from USERROLE where UserID = @userID";
            IDBHelper db = DBUtil.GetInstance();
            List<int> roleList = new List<int>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql, db.MakeParameters("userID", userID));
            foreach (DataRow row in dt.Rows)
            {
                roleList.Add(Convert.ToInt32(row[0]));
            }
            return roleList;
        }

        /// <summary>
        /// 获取用户的角色id，返回角色id集合
        /// </summary>
        public static List<int> GetRoles(int userID)
        {
            // UNION removes duplicates across both sources. If the user holds role 2 directly and
            // belongs to a group with roles 2 and 5, the result holds 2 and 5 once each, in no
            // requested order. The same userID parameter serves both subqueries.
            string sql = "select RoleID from USERROLE where UserID = @userID union ";
            sql += " (select RoleID from GroupRole where GroupId in (select GroupId from GroupUser where UserID = @userID))";
            IDBHelper db = DBUtil.GetInstance();
            List<int> result = new List<int>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql, db.MakeParameters("userID", userID));
            foreach (DataRow row in dt.Rows)
            {
                result.Add(Convert.ToInt32(row[0]));
            }
            return result;
        }

        /// <summary>
        /// 增加用户角色
        /// </summary>
        public static bool AddUserRole(int userid, int roleid)
        {
            try
            {
                IDBHelper db = DBUtil.GetInstance();
                // The same parameter array is passed to both the count query and the insert.
                DbParameter[] paras = new DbParameter[]
                {
                    db.MakeInParam("userid",userid),
                    db.MakeInParam("roleid",roleid),
                };

                string sql = "select count(*) from UserRole where UserID=@userid and RoleID=@roleid";
                object countobj = db.ExecuteScalar(sql, paras);
                // A count of exactly 1 returns true without inserting, so repeated calls for the
                // same pair still succeed.
                if (Convert.ToInt32(countobj) == 1) //已经有该数据了
                {
                    return true;
                }

                sql = "insert into USERROLE (UserID,RoleID) values (@UserID,@RoleID)";
                int res = db.ExecuteNonQuery(sql, paras);
                if (res > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // A failure in either statement is written to the console and reported as false
                // instead of being thrown.
                Console.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns false when the pair did not exist, because then no row is deleted.
        /// </summary>
        public static bool DelUserRole(int userid, int roleid)
        {
            string sql = "delete from USERROLE where UserID = @userID and RoleID = @roleID";
            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] paras = new DbParameter[]
            {
                db.MakeInParam("userID",userid),
                db.MakeInParam("roleID",roleid),
            };
            int res = db.ExecuteNonQuery(sql, paras);
            if (res > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>  
        /// 删除用户的所有角色信息  
        /// </summary>  
        /// <param name="userID">用户编号</param>  
        public static bool DelUserRoleByUserID(int userID)
        {
            // Removes direct assignments only; roles reached through GroupRole are not affected. A
            // user with no rows gives false.
            string sql = "delete from USERROLE  where UserID = @userID";
            IDBHelper db = DBUtil.GetInstance();
            int res = db.ExecuteNonQuery(sql, db.MakeParameters("userID", userID));
            if (res > 0)
            {
                return true;
            }
            return false;
        }
    }
}
