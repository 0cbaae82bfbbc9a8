/*
 * Reads and changes the RolesRights table, which pairs a RoleID with a RightID, through the
 * IDBHelper from DBUtil.GetInstance, using static methods that keep no state. Reads copy RightID
 * into the model's RightItemID property. The lookup by a comma-separated role list builds its id
 * list with DALUtil.Join and returns each right id once. Writes bind their values as parameters
 * and report true only when at least one row was affected.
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
	/// 角色权限操作
	/// </summary>
	public class RolesRightsService
	{
		#region 查询角色权限信息
		/// <summary>
        /// 从角色权限表中得到所有角色权限数据信息
		/// </summary>
		/// <returns>List</returns>
		public static List<RolesRights> GetAllRolePermission()
		{
            string strSQL = "select RoleID,RightID from RolesRights";
			List<RolesRights> rolepermissionlist = new List<RolesRights>();
			IDBHelper dbhelper = DBUtil.GetInstance();
            DataTable pTable = new DataTable();
			dbhelper.Fill(pTable, strSQL);
			foreach (DataRow dr in pTable.Rows)
			{
                RolesRights retrievedrolepermission = new RolesRights();
                retrievedrolepermission.RoleID = Convert.ToInt32(dr[0]);
                // RightID goes into the property named RightItemID.
                retrievedrolepermission.RightItemID = Convert.ToInt32(dr[1]);
                rolepermissionlist.Add(retrievedrolepermission);
			}
			return rolepermissionlist;
		}
        /// <summary>
        /// 根据角色ID获取相应的权限ID（去重）
        /// </summary>
        /// <param name="roleIDs"></param>
        /// <returns></returns>
        public static List<int> GetPermissionIDsByroleIDs(string roleIDs)
        {
            List<int> idslist = new List<int>();
            List<int> roleIdValues = new List<int>();
            // Each comma-separated part is trimmed and kept only if it parses as an int, so "3,
            // x,5" gives 3 and 5, and a null or empty string gives none.
            foreach (string part in (roleIDs ?? string.Empty).Split(','))
            {
                int roleId;
                if (int.TryParse(part.Trim(), out roleId))
                {
                    roleIdValues.Add(roleId);
                }
            }
            // With no usable id the method returns the empty list and runs no query, since an
            // empty "in ()" would not parse.
            if (roleIdValues.Count == 0)
            {
                return idslist;
            }
            // Only the parsed ints reach the SQL text, so [3,5] becomes "in (3,5)"; distinct makes
            // a right granted to both roles 3 and 5 appear once.
            string strSQL = "select distinct RightID from RolesRights where RoleID in ("+DALUtil.Join(",", roleIdValues)+")";
            IDBHelper dbhelper = DBUtil.GetInstance();
            DataTable pTable = new DataTable();
            dbhelper.Fill(pTable, strSQL);
            foreach (DataRow dr in pTable.Rows)
            {
                idslist.Add(Convert.ToInt32(dr[0]));
            }
            return idslist;
        }

		/// <summary>
        /// 通过角色ID与权限ID得到角色权限对象
		/// </summary>
		/// <param name="roleID">角色ID</param>
		/// <param name="permissionID">权限ID</param>
		/// <returns>Nature.Model.RolesRights</returns>
        public static RolesRights GetRolePermission(int roleID, int permissionID)
		{
            string strSQL = "select RoleID,RightID from RolesRights where RoleID = @RoleID and RightID = @RightID";
			IDBHelper dbhelper = DBUtil.GetInstance();
			DbParameter[] paras = new DbParameter[] 
			{ 
				dbhelper.MakeInParam("RoleID", roleID),
                dbhelper.MakeInParam("RightID", permissionID)
			};
			using (IDataReader dr = dbhelper.ExecuteReader(strSQL, paras))
			{
				// A missing role-right pair gives null, so callers can use the result as a
				// membership test.
				if (dr.Read())
				{
                    RolesRights retrievedrolePermission = new RolesRights();
                    retrievedrolePermission.RoleID = Convert.ToInt32(dr[0]);
                    retrievedrolePermission.RightItemID = Convert.ToInt32(dr[1]);
					dr.Close();
					dr.Dispose();
					return retrievedrolePermission;
				}
                dr.Close();
                dr.Dispose();
                return null;
			}
		}
		#endregion

		#region 角色授予权限
		/// <summary>
        /// 添加一条角色权限对应信息
		/// </summary>
		/// <param name="roleID">角色Id</param>
		/// <param name="rightID">权限Id</param>
		/// <returns>bool</returns>
		public static bool AddRolePermission(int roleID, int rightID)
		{
            string sqlCmd = "insert into RolesRights (RoleID,RightID) values (@RoleID,@RightID)";
			IDBHelper dbhelper = DBUtil.GetInstance();
			DbParameter[] parameters =
			{
				dbhelper.MakeInParam("RoleID", roleID),
                dbhelper.MakeInParam("RightID", rightID)
			};
			int result = dbhelper.ExecuteNonQuery(sqlCmd, parameters);
			// True when the insert added the pair.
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

		#region 删除角色权限

		#region 根据角色ID和权限ID删除
		/// <summary>
        /// 删除角色下的权限
		/// </summary>
        /// <param name="roleID">角色ID</param>
        /// <param name="rightID">权限ID</param>
		/// <returns>bool</returns>
        public static bool DelRolePermission(int roleID, int rightID)
		{
            string sqlCmd = "delete from RolesRights where RoleID = @roleID and RightID = @RightID";
			IDBHelper dbhelper = DBUtil.GetInstance();
			DbParameter[] parameters = 
			{
				dbhelper.MakeInParam("roleID", roleID),
				dbhelper.MakeInParam("RightID", rightID)
			};
			int result = dbhelper.ExecuteNonQuery(sqlCmd, parameters);
			// False when this role did not hold this right.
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

		#region 根据角色ID删除

        /// <summary>
        /// 删除一个角色下的所有权限
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        public static bool DelRolePermissionByRoleID(int roleID)
        {
            string sqlCmd = "delete from RolesRights where RoleID = @roleID";
            IDBHelper dbhelper = DBUtil.GetInstance();
            int result = dbhelper.ExecuteNonQuery(sqlCmd, dbhelper.MakeInParam("roleID", roleID));
            // False also when the role had no rights to remove, even though afterwards the role
            // holds none either way.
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
		#endregion
	}
}
