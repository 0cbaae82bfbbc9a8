/*
 * Reads and changes the GROUPROLE link table, which pairs a group ID with a role ID. Each static
 * method gets a helper from DBUtil.GetInstance and runs one SQL statement. Queries either fill a
 * DataTable and copy its columns into GROUPROLE objects or int lists, or read a single row with a
 * data reader; writes report whether any row was affected. Most filters use named parameters,
 * while the two methods that take comma-separated ID strings build their SQL text from ToIdList,
 * which keeps only parsed integers. No state is shared between calls, so the methods can be called
 * in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Globalization;
using Nature.DAL.Util;
using Nature.Model;
using System.Data.Common;

namespace Nature.DAL
{
    public class GROUPROLEService
    {
        /// <summary>
        /// 获取全部组权限信息
        /// </summary>
        /// <returns></returns>
        public static List<GROUPROLE> GetAllGroupRoles()
        {
            string sql = "select GroupID,RoleID from GROUPROLE";
            IDBHelper db = DBUtil.GetInstance();
            List<GROUPROLE> result = new List<GROUPROLE>();
            DataTable dt = new DataTable();
            // Fill loads every row at once, so an empty table gives an empty list, never null.
            db.Fill(dt, sql);
            foreach (DataRow row in dt.Rows)
            {
                // Columns are read by position, matching the select order GroupID, RoleID; a NULL
                // in either column would make Convert.ToInt32 throw.
                GROUPROLE m = new GROUPROLE()
                {
                    GroupID = Convert.ToInt32(row[0]),
                    RoleID = Convert.ToInt32(row[1]),
                };
                result.Add(m);
            }
            return result;
        }

        /// <summary>
        /// 根据组ID和权限ID获取权限对应关系
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public static GROUPROLE GetGrouRole(int groupID, int roleID)
        {
            string sql = "select GroupID,RoleID from GROUPROLE where GroupID = @groupID and RoleID = @roleID";
            IDBHelper db = DBUtil.GetInstance();
            // The using block still disposes the reader if a conversion throws; the explicit Close
            // calls below release it before each return.
            using (IDataReader dr = db.ExecuteReader(sql,
                db.MakeInParam("groupID", groupID),
                db.MakeInParam("roleID", roleID)))
            {
                // Only the first matching row is read; null means the group does not hold the
                // role, so callers must check for it.
                if (dr.Read())
                {
                    GROUPROLE m = new GROUPROLE()
                    {
                        GroupID = Convert.ToInt32(dr[0]),
                        RoleID = Convert.ToInt32(dr[1])
                    };
                    dr.Close(); dr.Dispose();
                    return m;
                }
                dr.Close(); dr.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 根据组id查找权限id
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static List<int> GetGroupRoleByGroupID(int groupID)
        {
            string sql = "select RoleID from GROUPROLE where GroupID = @groupID";
            IDBHelper db = DBUtil.GetInstance();
            List<int> result = new List<int>();
            DataTable dt = new DataTable();
            // Each role the group holds appears once per matching row, in whatever order the
            // database returns them.
            db.Fill(dt, sql, db.MakeParameters("groupID", groupID));
            foreach (DataRow row in dt.Rows)
            {
                result.Add(Convert.ToInt32(row[0]));
            }
            return result;
        }
        /// <summary>
        /// 根据权限id查找组id
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public static List<int> GetGroupRoleByRoleID(int roleID)
        {
            string sql = "select GroupID from GROUPROLE where RoleID = @roleID";
            IDBHelper db = DBUtil.GetInstance();
            List<int> result = new List<int>();
            DataTable dt = new DataTable();
            // Returns every group that holds the role, or an empty list when none does.
            db.Fill(dt, sql, db.MakeParameters("roleID", roleID));
            foreach (DataRow row in dt.Rows)
            {
                result.Add(Convert.ToInt32(row[0]));
            }
            return result;
        }

         public static List<int> GetRoleIDsByUserID(int userID)
        {
            // Roles reach a user only through group membership: GroupRole is joined to GroupUser
            // on the group ID, and distinct keeps a role once even when two of the user's groups
            // both grant it.
            string sql = "select distinct RoleID from GroupRole as gr inner join GroupUser as gu on gr.Groupid = gu.Groupid where userid = @userid";
            IDBHelper db = DBUtil.GetInstance();
            List<int> result = new List<int>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql, db.MakeParameters("userid", userID));
            foreach (DataRow row in dt.Rows)
            {
                result.Add(Convert.ToInt32(row[0]));
            }
            return result;
        }

        /// <summary>
        /// Takes a comma-separated role ID string such as "2,5" and returns every group linked to
        /// at least one of those roles, each group once because of distinct.
        /// </summary>
        public static List<int> GetCommonGroupIDbyRoleID(string roleID)
        {
            // The incoming string is rebuilt by ToIdList so that only parsed integers reach the
            // SQL text; an empty or wholly invalid list matches no role.
            string sql = "select distinct GroupID from GroupRole where RoleID in (" + ToIdList(roleID) + ")";
            IDBHelper db = DBUtil.GetInstance();
            List<int> result = new List<int>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            foreach (DataRow row in dt.Rows)
            {
                result.Add(Convert.ToInt32(row[0]));
            }
            return result;
        }
        public static List<int> GetCommonRoleIDbyGroupIDs(string groups)
        {
            // Unlike GetCommonGroupIDbyRoleID, this select has no distinct, so for groups "1,2"
            // that both hold role 4 the list contains 4 twice.
            string sql = "select RoleID from GroupRole where GroupID in (" + ToIdList(groups) +")";
            IDBHelper db = DBUtil.GetInstance();
            List<int> result = new List<int>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            foreach (DataRow row in dt.Rows)
            {
                result.Add(Convert.ToInt32(row[0]));
            }
            return result;
        }

        /// <summary>
        /// 将逗号分隔的id列表规范为只含整数的列表
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            // A null input, or one with no integer, yields DALUtil.NoIDs, a list that matches nothing.
            if (ids == null)
            {
                return DALUtil.NoIDs;
            }
            foreach (string part in ids.Split(','))
            {
                int id;
                // Spaces are trimmed first, then quotes, so " '7' " becomes 7;
                // NumberStyles.Integer allows a sign, and a part that is empty, non-numeric or
                // outside the int range is dropped, e.g. " 3, '7',x,12" gives "3,7,12".
                if (int.TryParse(part.Trim().Trim('\''), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    // Formatting with the invariant culture keeps each number's text the same
                    // whatever the thread's culture; duplicates such as "5,5" are kept.
                    list.Add(id.ToString(CultureInfo.InvariantCulture));
                }
            }
            return list.Count > 0 ? string.Join(",", list.ToArray()) : DALUtil.NoIDs;
        }

        /// <summary>
        /// 添加组权限信息
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public static bool AddGroupRole(int groupID, int roleID)
        {
            string sql = "insert into GROUPROLE (GroupID,RoleID) values (@GroupID,@RoleID)";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] parameters = 
            {
                db.MakeInParam("GroupID", groupID),
                db.MakeInParam("RoleID", roleID)
            };
            // True only when the insert reports at least one affected row.
            int result = db.ExecuteNonQuery(sql, parameters);
            if (result > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 删除组权限信息
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public static bool DelGroupRole(int groupID, int roleID)
        {
            string sql = "delete from GROUPROLE where GroupID = @GroupID and RoleID = @RoleID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] parameters = 
            {
                db.MakeInParam("GroupID", groupID),
                db.MakeInParam("RoleID", roleID)
            };
            // A pair that does not exist deletes nothing and returns false, so false does not
            // always mean an error.
            int result = db.ExecuteNonQuery(sql, parameters);
            if (result > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据权限id删除对应组权限信息条目
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public static bool DelGroupRoleByRoleID(int roleID)
        {
            string sql = "delete from GROUPROLE  where RoleID = @RoleID";
            IDBHelper db = DBUtil.GetInstance();
            // Removes the role from every group at once; returns false if no group held it.
            int result = db.ExecuteNonQuery(sql, db.MakeParameters("RoleID", roleID));
            if (result > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据组id删除对应组权限信息条目
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public static bool DelGroupRoleByGroupID(int groupID)
        {
            string sql = "delete from GROUPROLE  where GroupID = @GroupID";
            IDBHelper db = DBUtil.GetInstance();
            // Removes all roles of the group in one statement; returns false when the group had
            // none.
            int result = db.ExecuteNonQuery(sql, db.MakeParameters("GroupID", groupID));
            if (result > 0)
            {
                return true;
            }
            return false;
        }
    }
}
