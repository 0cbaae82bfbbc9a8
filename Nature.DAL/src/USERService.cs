/*
 * Reads and writes user records in USERINFO and its linked group, role, right, course and test
 * tables, mapping rows onto USERINFO objects or handing back raw DataTables. Every method is
 * static and gets its own IDBHelper from DBUtil.GetInstance(), so no state is shared between calls
 * and no call order is required. Passwords are stored as the MD5 hex of the user name, a colon and
 * the plain password, built by GetMD5Hash, so every method that writes or checks a password must
 * hash with the name the row holds. Single values are sent as named parameters, while
 * comma-separated ID strings pass through SafeIDs before being concatenated into IN clauses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using Nature.DAL.Util;
using Nature.Model;
namespace Nature.DAL
{
    /// <summary>
    /// USERService
    /// </summary>
    public class USERService
    {
        /// <summary>
        /// 获取所有用户
        /// </summary>
        /// <returns>用户列表</returns>
        public static List<USERINFO> GetAllUsers()
        {
            // Has no WHERE clause, so the whole table is loaded into one DataTable before mapping.
            string strSql = "select UserID, Name,Password, PWD, ChineseName,DefaultSubjectID,COURSEID, LastUpdated,CreateID,UserCode from USERINFO";
            List<USERINFO> usersList = new List<USERINFO>();
            IDBHelper dbUtil = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbUtil.Fill(dt, strSql);
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO user = new USERINFO();
                user.UserID = Convert.ToInt32(dr["UserID"]);
                user.Name = dr["Name"].ToString();
                user.Password = dr["Password"].ToString();
                user.Pwd = dr["PWD"].ToString();
                // ChineseName, DefaultSubjectID, COURSEID and CreateID are read through DB2Value
                // with a fallback of "" or 0. Name, Password, PWD, LastUpdated and UserCode are
                // read directly, and Convert.ToDateTime throws InvalidCastException if LastUpdated
                // holds DBNull.
                user.ChineseName = DBUtil.DB2Value(dr["ChineseName"], "").ToString();//临时人员不需要真实姓名
                user.DefaultSubjectID = Convert.ToInt32(DBUtil.DB2Value(dr["DefaultSubjectID"], 0));
                // The COURSEID column is stored in the DefaultCourseID property. The same
                // column-to-property mapping is repeated in GetUser and GetUsersByGroupIDs and
                // must be kept in step.
                user.DefaultCourseID = Convert.ToInt32(DBUtil.DB2Value(dr["COURSEID"], 0));
                user.Lastupdated = Convert.ToDateTime(dr["LastUpdated"]);
                user.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr["CreateID"], 0));
                user.UserCode = dr["UserCode"].ToString();
                usersList.Add(user);
            }
            return usersList;

        }
        /// <summary>
        /// Returns true when a row other than the excluded one already uses userCode. When userID
        /// is null or empty, every row counts. Otherwise that user's own row is excluded, so saving
        /// an unchanged code does not report a clash. A non-numeric userID makes Convert.ToInt32
        /// throw FormatException.
        /// </summary>
        public static bool CheckUserCode(string userCode,string userID)
        {
            // All columns are fetched, but only the row count is used to decide the result.
            string strSql = "select * from USERINFO where userCode = @userCode" ;

            IDBHelper dbUtil = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            if (string.IsNullOrEmpty(userID))
            {
                dbUtil.Fill(dt, strSql, dbUtil.MakeParameters("userCode", userCode));
            }
            else
            {
                // The exclusion is appended only in this branch, so @userID is bound only when it
                // appears in the SQL.
                strSql += " and USERID <>@userID";
                dbUtil.Fill(dt, strSql, dbUtil.MakeInParam("userCode", userCode), dbUtil.MakeInParam("userID", Convert.ToInt32(userID)));
            }
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 根据USERID获取USER
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>用户实体</returns>
        public static USERINFO GetUser(int id)
        {
            // Returns the mapped user, or null when no row has this USERID.
            string strSql = "select UserID, Name,Password, PWD, ChineseName,DefaultSubjectID,COURSEID, LastUpdated,CreateID,UserCode from USERINFO where USERID=@userid";

            // 取得一个IDBHelper接口实现类(这里的DBUtil.GetInstance()指的是：IDBHelper SQLDBUtil=GetInstance();)
            IDBHelper dbUtil = DBUtil.GetInstance();
            //执行SQL语句字符串，得到结果集。
            using (IDataReader dr = dbUtil.ExecuteReader(strSql, dbUtil.MakeParameters("userid", id)))
            {

                // Only the first row returned is mapped; any further rows are ignored.
                if (dr.Read())//游标下移
                {
                    USERINFO user = new USERINFO();
                    user.UserID = Convert.ToInt32(dr["UserID"]);
                    user.Name = dr["Name"].ToString();
                    user.Password = dr["Password"].ToString();
                    user.Pwd = dr["PWD"].ToString();
                    user.ChineseName = DBUtil.DB2Value(dr["ChineseName"], "").ToString();
                    user.DefaultSubjectID = Convert.ToInt32(DBUtil.DB2Value(dr["DefaultSubjectID"], 0));
                    user.DefaultCourseID = Convert.ToInt32(DBUtil.DB2Value(dr["COURSEID"], 0));
                    user.Lastupdated = Convert.ToDateTime(dr["LastUpdated"]);
                    user.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr["CreateID"], 0));
                    user.UserCode = dr["UserCode"].ToString();
                    // The reader is closed before each return. The enclosing using block still
                    // disposes it if mapping throws part way.
                    dr.Close();
                    dr.Dispose();
                    return user;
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
        /// 登录验证
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <returns>true or false</returns>
        /// 
        public static bool checkUser(string userName, string password)
        {
            // Counts rows whose NAME and stored hash both match; any count above zero means the
            // credentials are valid.
            string strSql = "select count(*) from UserInfo "
                + "where NAME=@name and Password=@password";

            
            IDBHelper dbUtil = DBUtil.GetInstance();

            // The hash input is the name, a colon and the password, so "amy" with "x" hashes
            // "amy:x"; the same password under another name gives a different stored value.
            DbParameter[] parameters = { 
                dbUtil.MakeInParam("name", userName),
                dbUtil.MakeInParam("password",GetMD5Hash(userName+":"+password))
            };

            int count = Convert.ToInt32(dbUtil.ExecuteScalar(strSql, parameters));
            if (count > 0)//该会员账号存在
            {
                return true;
            }
            else
            {
                return false;
            }
        }




        /// <summary>
        /// 根据权限得到用户
        /// </summary>
        /// <param name="rightid">权限ID</param>
        /// <returns>用户列表</returns>
        /// 
        public static List<USERINFO> GetUsersByRightItem(int rightid)
        {
            // Collects users who hold the right either through roles assigned to them directly or
            // through roles of a group they belong to. UNION merges the two branches and drops
            // duplicate rows, so a user reached both ways appears once. Only UserID, Name and
            // ChineseName are filled; other properties keep their defaults.
            List<USERINFO> usersNameList = new List<USERINFO>();
            IDBHelper dbUtil = DBUtil.GetInstance();
            DataTable dt = new DataTable();

            string strSql = "select distinct u.userid,u.name, u.chinesename from userinfo u "
                            + "inner join userrole ur on u.userid=ur.userid "
                            + "inner join rolesrights rr on rr.roleid=ur.roleid "
                            + "where rr.rightid=@rightid";
            strSql += " union "
                + "select distinct u1.userid,u1.name , u1.chinesename from userinfo u1 "
                + "inner join groupuser gu on gu.userid=u1.userid "
                + "inner join grouprole gr on gr.groupid=gu.groupid "
                + "inner join rolesrights rr2 on gr.roleid=rr2.roleid "
                + "where rr2.rightid=@rightid";
            // Both halves of the UNION refer to @rightid, so one parameter serves the whole
            // statement.
            dbUtil.Fill(dt, strSql, dbUtil.MakeInParam("rightid", rightid));

            foreach (DataRow dr in dt.Rows)
            {
                USERINFO user = new USERINFO();
                user.UserID = Convert.ToInt32(dr["userid"]);
                user.Name = dr["name"].ToString();
                user.ChineseName = DBUtil.DB2Value(dr["ChineseName"], "").ToString();
                usersNameList.Add(user);
            }
            return usersNameList;
        }

        /// <summary>
        /// Pages through users, optionally filtered by group membership and by a name substring.
        /// userCount is set to the number of rows matching the filters, ignoring start and limit.
        /// start is the number of rows to skip and limit the page size; a limit of zero or less
        /// returns every matching row after the skipped ones. With start 20 and limit 10, the query
        /// becomes "select top 10 ... and UserID not in (select top 20 userid ... order by userid)
        /// order by userid", which returns the 21st to 30th users by userid.
        /// </summary>
        public static List<USERINFO> GetUsersByGroupIDs(string groupIDs, string userName,int start,int limit,out int userCount)
        {
            List<USERINFO> usersNameList = new List<USERINFO>();
            IDBHelper dbUtil = DBUtil.GetInstance();
            // An empty groupIDs stays empty, so no group filter is applied. A non-empty value is
            // filtered by SafeIDs; input such as "abc" becomes "", and the checks below then drop
            // the group filter as well.
            groupIDs = string.IsNullOrEmpty(groupIDs) ? groupIDs : SafeIDs(groupIDs);

            string strSql = string.Empty;
            //查询总数
            strSql = "select count(*) from userinfo where 1=1";
            if (!string.IsNullOrEmpty(groupIDs))
            {
                strSql += " and UserID in (select distinct UserID from GROUPUSER where GroupID in (" + groupIDs + "))";
            }
            if (!string.IsNullOrEmpty(userName))
            {
                // The term is bound as @userName and wrapped in % on the server, so it matches any
                // NAME or CHINESENAME that contains it.
                strSql += " and ([NAME] like '%'+@userName+'%' or CHINESENAME like '%'+@userName+'%')";
            }
            // The parameter is supplied only when the SQL contains @userName; otherwise an empty
            // array is passed.
            DbParameter[] countParams = string.IsNullOrEmpty(userName) ? new DbParameter[0] : new DbParameter[] { dbUtil.MakeInParam("userName", userName) };
            userCount = Convert.ToInt32(dbUtil.ExecuteScalar(strSql, countParams));



            DataTable dt = new DataTable();

            strSql = "select";
            if (limit > 0)
            {
                // TOP is added only for a positive limit; limit is an int, so only digits and a
                // possible sign are concatenated.
                strSql += " top " + limit.ToString() + " ";
            }

            strSql += " UserID, Name,Password, PWD, ChineseName,DefaultSubjectID,COURSEID, LastUpdated,CreateID,UserCode from UserInfo where 1=1 ";
            if (!string.IsNullOrEmpty(groupIDs))
            {
                strSql += " and UserID in (select distinct UserID from GROUPUSER where GroupID in (" + groupIDs + "))";
            }
            if (!string.IsNullOrEmpty(userName))
            {
                strSql += " and ([NAME] like '%'+@userName+'%' or CHINESENAME like '%'+@userName+'%')";
            }

            if (start > 0)
            {
                // The subquery repeats the same filters and the same userid order, so the skipped
                // IDs are exactly the first start rows of the set being paged.
                strSql += " and UserID not in (";
                
                strSql+= " select top " + start.ToString() + " userid from UserInfo where 1=1 ";
                if (!string.IsNullOrEmpty(groupIDs))
                {
                    strSql += " and UserID in (select distinct UserID from GROUPUSER where GroupID in (" + groupIDs + "))";
                }
                if (!string.IsNullOrEmpty(userName))
                {
                    strSql += " and ([NAME] like '%'+@userName+'%' or CHINESENAME like '%'+@userName+'%')";
                }
                strSql += " order by userid";
                strSql +=")";
            }

            // The outer ORDER BY must match the inner one; otherwise TOP could return rows that do
            // not follow the skipped ones.
            strSql += " order by userid";

            DbParameter[] listParams = string.IsNullOrEmpty(userName) ? new DbParameter[0] : new DbParameter[] { dbUtil.MakeInParam("userName", userName) };
            dbUtil.Fill(dt, strSql, listParams);
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO user = new USERINFO();
                user.UserID = Convert.ToInt32(dr["UserID"]);
                user.Name = dr["Name"].ToString();
                user.Password = dr["Password"].ToString();
                user.Pwd = dr["PWD"].ToString();
                user.ChineseName = DBUtil.DB2Value(dr["ChineseName"], "").ToString();
                user.DefaultSubjectID = Convert.ToInt32(DBUtil.DB2Value(dr["DefaultSubjectID"], 0));
                user.DefaultCourseID = Convert.ToInt32(DBUtil.DB2Value(dr["COURSEID"], 0));
                user.Lastupdated = Convert.ToDateTime(dr["LastUpdated"]);
                user.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr["CreateID"], 0));
                user.UserCode = dr["UserCode"].ToString();
                usersNameList.Add(user);
            }
            return usersNameList;
        }

        /// <summary>
        /// 用户名是否存在
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="userID">要排除的用户ID</param>
        /// <returns>true or false</returns>
        /// 
        public static bool checkUserName(string userName,string userID)
        {
            // Returns true when a user other than the excluded one already has this login name.
            // The exclusion clause and its @ID parameter are added only when userID is supplied. A
            // non-numeric userID throws FormatException.
            string strSql= "select count(*) from UserInfo where Name = @name";

          
            IDBHelper dbUtil = DBUtil.GetInstance();

            int count = 0;
            if (!string.IsNullOrEmpty(userID))
            {
                strSql += " and UserID <>@ID";
                count = Convert.ToInt32(dbUtil.ExecuteScalar(strSql, dbUtil.MakeInParam("name", userName), dbUtil.MakeInParam("ID", Convert.ToInt32(userID))));
            }
            else
            {
                count = Convert.ToInt32(dbUtil.ExecuteScalar(strSql, dbUtil.MakeInParam("name", userName)));
            }
            if (count > 0)//该会员账号存在
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 取得用户ID
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <returns>用户（USERID）</returns>
        /// 
        public static int getUserID(string userName,string password)
        {
            // Returns the UserID matching the name and hashed password, or 0 when nothing matches.
            // The hash is built the same way as in checkUser.
            string strSql = "select UserID from UserInfo "
             + "where NAME=@name and Password=@password";

            int userID = 0;
            
            IDBHelper dbUtil = DBUtil.GetInstance();

            DbParameter[] parameters = { 
                dbUtil.MakeInParam("name", userName),
                dbUtil.MakeInParam("password",GetMD5Hash(userName+":"+password))
            };

            using (IDataReader dr = dbUtil.ExecuteReader(strSql, parameters))
            {
                if (dr.Read())
                {
                    userID = Convert.ToInt32(dr[0]);
                }
            }
            return userID;
        }

        /// <summary>
        /// 检查用户密码是否正确
        /// </summary>
        /// <param name="userid">用户id</param>
        /// <param name="oldPwd">密码</param>
        /// <returns>true or false</returns>
        public static bool CheckPwd(int userid,string oldPwd)
        {
            // Looks the user up again through GetUser to get the Name that goes into the hash
            // input. An unknown userid makes GetUser return null, and reading .Name then throws
            // NullReferenceException.
            string strSql = "select count(*) from UserInfo "
                + "where UserID=@userID and Password=@password";

           
            IDBHelper dbUtil = DBUtil.GetInstance();

            DbParameter[] parameters = { 
                dbUtil.MakeInParam("userID", userid),
                dbUtil.MakeInParam("password",GetMD5Hash(GetUser(userid).Name+":"+oldPwd))
            };

            // True when the stored hash equals the hash of the current name, a colon and oldPwd.
            int count = Convert.ToInt32(dbUtil.ExecuteScalar(strSql,parameters));
            if (count > 0)//该会员账号存在
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="users">用户实体</param>
        /// <returns>ID</returns>
        public static int AddUser(USERINFO users)
        {
            // Inserts with Role fixed at -1 and Created set from the database clock; LastUpdated
            // is not in the insert list. The password is stored hashed with users.Name.
            string strSql = "insert into USERINFO (NAME,Password,CHINESENAME,UserCode,DefaultSubjectID,COURSEID,Role,CreateID,Created) values (@name,@password,@chinesename,@usercode,@defaultSubjectID,@defaultCourseID,-1,@createID,getdate())";
                
          
            IDBHelper dbUtil = DBUtil.GetInstance();

            DbParameter[] parameters = {
                dbUtil.MakeInParam("name", users.Name),
                dbUtil.MakeInParam("password",GetMD5Hash(users.Name+":"+users.Password)),
                dbUtil.MakeInParam("chinesename", DBUtil.Null2DB(users.ChineseName)),
                dbUtil.MakeInParam("usercode", DBUtil.Null2DB(users.UserCode)),
                dbUtil.MakeInParam("createID", DBUtil.Null2DB(users.CreateID)),
                dbUtil.MakeInParam("defaultSubjectID", DBUtil.Zero2DB(users.DefaultSubjectID)),
                dbUtil.MakeInParam("defaultCourseID", DBUtil.Zero2DB(users.DefaultCourseID))

            };
            // Appending SELECT @@IDENTITY to the same batch makes ExecuteScalar return the last
            // identity value generated in that session, which is converted to int as the new
            // UserID.
            strSql += " SELECT @@IDENTITY";
            int userid = Convert.ToInt32(dbUtil.ExecuteScalar(strSql, parameters));
            return userid;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="id">id</param>
        /// <returns></returns>
        public static bool DelUser(int id)
        {
            // Deletion is done entirely by the stored procedure sp_drop_user, which receives only
            // @userid.
            string strSql = "sp_drop_user";
            
           
            IDBHelper dbUtil = DBUtil.GetInstance();
            dbUtil.ExecuteProcedure(strSql, dbUtil.MakeInParam("userid", id));

            // Returns true whenever ExecuteProcedure returns without throwing. It does not report
            // whether any row was removed.
            return true;
        }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="users">用户实体</param>
        /// <returns>true or false</returns>
        /// 
        public static bool ModifyUser(USERINFO users)
        {
            

            IDBHelper dbUtil = DBUtil.GetInstance();
            string strSql = "";
            DbParameter[] parameters;
            // A null or empty Password keeps the stored hash, and the first UPDATE leaves the
            // Password column out. Any other value is rehashed with the Name being saved.
            if (string.IsNullOrEmpty(users.Password))
            {
                // Both statements stamp LASTUPDATED with the database clock. UserCode is passed as
                // given, while ChineseName and the two default IDs go through Null2DB or Zero2DB.
                strSql = "update USERINFO set NAME=@name,CHINESENAME=@chinesename,userCode = @usercode,DefaultSubjectID=@defaultSubjectID,COURSEID=@defaultCourseID,LASTUPDATED=getdate() where USERID=@userid";

                parameters = new DbParameter[]{
                dbUtil.MakeInParam("userid", users.UserID),
                dbUtil.MakeInParam("name",users.Name),
                 dbUtil.MakeInParam("usercode", users.UserCode),
                dbUtil.MakeInParam("chinesename",DBUtil.Null2DB(users.ChineseName)),
                dbUtil.MakeInParam("defaultSubjectID",DBUtil.Zero2DB(users.DefaultSubjectID)),
                dbUtil.MakeInParam("defaultCourseID",DBUtil.Zero2DB(users.DefaultCourseID))
            };
            }
            else
            {
                strSql = "update USERINFO set NAME=@name,Password=@password,CHINESENAME=@chinesename,userCode = @usercode,DefaultSubjectID = @defaultSubjectID,COURSEID=@defaultCourseID,LASTUPDATED=getdate() where USERID=@userid";

                parameters = new DbParameter[]{
                dbUtil.MakeInParam("userid", users.UserID),
                dbUtil.MakeInParam("name",users.Name),
                dbUtil.MakeInParam("password",GetMD5Hash(users.Name+":"+users.Password)),
                 dbUtil.MakeInParam("usercode", users.UserCode),
                dbUtil.MakeInParam("chinesename",DBUtil.Null2DB(users.ChineseName)),
                dbUtil.MakeInParam("defaultSubjectID",DBUtil.Zero2DB(users.DefaultSubjectID)),
                dbUtil.MakeInParam("defaultCourseID",DBUtil.Zero2DB(users.DefaultCourseID))
            };
            }



            // Returns false when no row has the given UserID, and true when at least one row was
            // updated.
            int count = dbUtil.ExecuteNonQuery(strSql, parameters);
            if (count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="newPwd">新密码</param>
        /// <returns>true or false</returns>
        public static bool ModifyPwd(int userID,string newPwd)
        {
            // Hashes newPwd with the user's current Name, fetched by GetUser. An unknown userID
            // throws NullReferenceException before any update runs.
            string strSql = "update UserInfo set Password = @password where UserID =@userID";


           
            IDBHelper dbUtil = DBUtil.GetInstance();

            DbParameter[] parameters = { 
                dbUtil.MakeInParam("userID", userID),
                dbUtil.MakeInParam("password",GetMD5Hash(GetUser(userID).Name+":"+newPwd))
            };

            // False means no row matched userID.
            int count = dbUtil.ExecuteNonQuery(strSql, parameters);
            if (count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="trueName">姓名</param>
        /// <param name="defaultSubjectID">默认学科</param>
        /// <param name="defaultCourseID">默认科目</param>
        /// <returns>true or false</returns>
        public static bool ModifyUserInfo(int userID,string trueName,int defaultSubjectID,int defaultCourseID)
        {
            // Changes only the Chinese name and the default subject and course. LASTUPDATED is not
            // touched here, unlike in ModifyUser. The placeholder @chinesname must match the
            // parameter name "chinesname" below.
            string strSql = "update UserInfo set CHINESENAME = @chinesname,DefaultSubjectID=@defaultSubjectID,COURSEID=@defaultCourseID where UserID =@userID";


            
            IDBHelper dbUtil = DBUtil.GetInstance();


            DbParameter[] parameters = { 
                dbUtil.MakeInParam("userID", userID),
                dbUtil.MakeInParam("chinesname",  DBUtil.Null2DB(trueName)),
                dbUtil.MakeInParam("defaultSubjectID",  DBUtil.Zero2DB(defaultSubjectID)),
                dbUtil.MakeInParam("defaultCourseID",  DBUtil.Zero2DB(defaultCourseID))
            };

            int count = dbUtil.ExecuteNonQuery(strSql, parameters);
            if (count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// 获取与指定科目关联的用户
        /// </summary>
        /// <param name="courseID">科目ID</param>
        /// <returns>用户列表</returns>
        public static List<USERINFO> GetAccreditUser(int courseID)
        {
            // Returns users linked to the given course in CoursesUsers, plus users whose
            // CoursesUsers row has CourseID -1; those users match for every courseID. Only UserID
            // and Name are filled, read by position 0 and 1, so the column order in the SELECT
            // matters.
            string strSql = "select userid,[name] from UserInfo where UserID in "
                            + "(select UserID from CoursesUsers where CourseID = @courseID or CourseID =-1)";
            List<USERINFO> usersList = new List<USERINFO>();
            DataTable dt = new DataTable();
            IDBHelper dbUtil = DBUtil.GetInstance();
            dbUtil.Fill(dt, strSql, dbUtil.MakeInParam("courseID",courseID));
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO user = new USERINFO();
                user.UserID = Convert.ToInt32(dr[0]);
                user.Name = dr[1].ToString();
                usersList.Add(user);
            }
            return usersList;
        }

        /// <summary>
        /// 获取不在指定用户及分组中的用户
        /// </summary>
        /// <param name="userIDs">用户IDs</param>
        /// <param name="groupIDs">分组IDs</param>
        /// <returns>用户列表</returns>
        public static List<USERINFO> GetUnAccreditUser(string userIDs,string groupIDs)
        {
            // Returns users who are neither in the userIDs list nor members of any group in
            // groupIDs. An empty list is replaced by DALUtil.NoIDs in SafeIDs, so the IN clause is
            // never left with nothing between the parentheses.
            string strSql = "select userid,[name] from UserInfo where UserID not in ( ";
            strSql += " select UserID from userinfo where userid in (" + SafeIDs(userIDs) + ") Union select UserID from GroupUser where groupid in ("+SafeIDs(groupIDs)+")) ";
            List<USERINFO> usersList = new List<USERINFO>();
            DataTable dt = new DataTable();
            IDBHelper dbUtil = DBUtil.GetInstance();
            dbUtil.Fill(dt, strSql);
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO user = new USERINFO();
                user.UserID = Convert.ToInt32(dr[0]);
                user.Name = dr[1].ToString();
                usersList.Add(user);
            }
            return usersList;
        
        }


        /// <summary>
        /// 按名称过滤授权指定的人员
        /// </summary>
        /// <param name="userIDs">要过滤的userIDs</param>
        /// <param name="userName">要过滤的名称</param>
        /// <param name="userGroupID">分组ID</param>
        /// <returns>指定授权的人员</returns>
        public static List<USERINFO> GetUnAccreditUserByuserName(string userIDs,string userName,string userGroupID)
        {
            List<USERINFO> usersList = new List<USERINFO>();
            IDBHelper dbUtil = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            // Keeps only users from the userIDs list who belong to at least one group. DISTINCT
            // collapses the extra join rows of users who are in several groups.
            string strSql = "select distinct u.userid,u.[name] from UserInfo as u inner join GroupUser as gu on u.userid = gu.userid where u.userid in ("+SafeIDs(userIDs)+")";
            // Parameters are collected as each filter is appended, so the array holds exactly the
            // placeholders that appear in strSql.
            List<DbParameter> listParams = new List<DbParameter>();
            // The value "root" disables the group filter; any other value, including null, is
            // bound as @groupID.
            if (userGroupID != "root")
            {
                strSql += " and gu.groupid = @groupID";
                listParams.Add(dbUtil.MakeInParam("groupID", userGroupID));
            }
            if (!string.IsNullOrEmpty(userName))
            {
                // This is an exact match on the login name or the Chinese name, unlike the
                // substring search in GetUsersByGroupIDs.
                strSql += " and (u.[NAME]=@name or u.CHINESENAME=@name)";
                listParams.Add(dbUtil.MakeInParam("name", userName));
            }
            if (listParams!=null)
            {
                dbUtil.Fill(dt, strSql, listParams.ToArray());
            }
            else
            {
                dbUtil.Fill(dt, strSql);
            }
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO user = new USERINFO();
                user.UserID = Convert.ToInt32(dr[0]);
                user.Name = dr[1].ToString();
                usersList.Add(user);
            }
            return usersList;
        }

        
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private static string UnEncrypt(string password)
        {
            // Walks the input two characters at a time and parses each pair as a hex number, which
            // becomes one character; the pair "41" yields the character with code 0x41. An
            // odd-length input makes Substring throw ArgumentOutOfRangeException on the last pair.
            // A non-hex pair makes Int32.Parse throw FormatException.
            string temp = null;
            int asciiValue = 0;
            string strPWD = "";
            for (int i = 0; i < password.Length; i += 2)
            {
                temp = password.Substring(i, 2);
                asciiValue = Int32.Parse(temp, System.Globalization.NumberStyles.HexNumber);
                strPWD = strPWD + Convert.ToChar(asciiValue);
            }
            return strPWD;
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strPWD"></param>
        /// <returns></returns>
        private static string Encrypt(string strPWD)
        {
            // Appends each character of strPWD formatted with "{0:x2}". strChange starts as null,
            // so an empty strPWD returns null rather than "".
            string strChange = null;

            for (int i = 0; i < strPWD.Length; i++)
            {
                char arrChar = strPWD[i];
                strChange += string.Format("{0:x2}", (arrChar));
            }
            return strChange;
        }
        /// <summary>
        /// Encodes the input as UTF-8 and hashes it with MD5. Each of the 16 result bytes becomes
        /// two lowercase hex digits, so the result is always a 32-character string. Every stored
        /// password is this value for the text "name:password".
        /// </summary>
        private static string GetMD5Hash(string input)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
            bs = md5.ComputeHash(bs);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte b in bs)
            {
                sb.Append(b.ToString("x2").ToLower());
            }
            return sb.ToString();
        }

        /// <summary>
        /// 只保留ID列表中的数字、负号、逗号和空格
        /// </summary>
        /// <param name="ids">以逗号分隔的ID列表</param>
        /// <returns>过滤后的ID列表；空列表为DALUtil.NoIDs</returns>
        private static string SafeIDs(string ids)
        {
            // Null or empty input returns DALUtil.NoIDs instead of "".
            if (string.IsNullOrEmpty(ids))
            {
                return DALUtil.NoIDs;
            }
            StringBuilder sb = new StringBuilder();
            // Keeps only digits, commas, minus signs and spaces and drops every other character.
            // "12, 3;4" becomes "12, 34", and input with none of these characters becomes "".
            foreach (char ch in ids)
            {
                if ((ch >= '0' && ch <= '9') || ch == ',' || ch == '-' || ch == ' ')
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns one row per member of the group, with the columns userid, name, chinesename and
        /// lastupdated, without mapping them to USERINFO.
        /// </summary>
        public static DataTable GetUsersByGroupID(int groupID)
        {
            string strSql = "select u.userid,u.[name],u.chinesename,u.lastupdated from userinfo as u ";
            strSql += " inner join groupuser as gu on u.userid = gu.userid where gu.groupid = @groupID ";
            IDBHelper dbUtil = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbUtil.Fill(dt, strSql,dbUtil.MakeInParam("groupID",groupID));
            return dt;
        }
        /// <summary>
        /// 批量修改用户默认学科科目
        /// </summary>
        /// <param name="userIDs">用户IDs</param>
        /// <param name="defaultSubjectID">学科</param>
        /// <param name="defaultCourseID">科目</param>
        /// <returns></returns>
        public static bool ModifyBulkUsersDefaultSubjectCourse(List<int> userIDs, int defaultSubjectID, int defaultCourseID)
        {
            // Returns false and writes nothing when the joined ID string is empty or both IDs are
            // zero. A zero for one ID means that column is left unchanged.
            string strUserIDs = DALUtil.Join<int>(",", userIDs);
            if (!string.IsNullOrEmpty(strUserIDs) && (defaultSubjectID != 0 || defaultCourseID != 0))
            {
                IDBHelper dbUtil = DBUtil.GetInstance();
                List<DbParameter> listParams = new List<DbParameter>();
                string sql = string.Empty;
                // Builds only the SET clauses that are needed. With subject 0 and course 5, the
                // statement is "update UserInfo set CourseID=@defaultCourseID where UserID in
                // (1,2)".
                if (defaultSubjectID != 0)
                {
                    sql = "DefaultSubjectID=@defaultSubjectID";
                    listParams.Add(dbUtil.MakeInParam("defaultSubjectID", defaultSubjectID));
                }
                if (defaultCourseID != 0)
                {
                    sql += (string.IsNullOrEmpty(sql) ? "" : " ,") + "CourseID=@defaultCourseID";
                    listParams.Add(dbUtil.MakeInParam("defaultCourseID", defaultCourseID));
                }
                sql = "update UserInfo set " + sql + " where UserID in (" + strUserIDs + ")";
                dbUtil.ExecuteNonQuery(sql, listParams.ToArray());
                // Returns true once the update has run, without checking how many rows changed.
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// 正在考试中?
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static bool IsInExaming(int userID)
        {
            // Counts the test arrangements for this student where the database clock is strictly
            // after 30 minutes before TestBeginTime and strictly before 30 minutes after
            // TestEndTime. For a test from 9:00 to 10:00, the method returns true between 8:30 and
            // 10:30, exclusive at both ends.
            string strSql = @"select count(ta.TestArrangeID) from teststudent ts inner join testarrange ta on ts.TestArrangeID=ta.TestArrangeID 
                                where getdate()>dateadd(minute,-30,ta.TestBeginTime) and  getdate()< dateadd(minute,30,ta.TestEndTime)
                                and ts.StudentUserID=@userid";
            
            IDBHelper dbHelper = DBUtil.GetInstance();
            Object o = dbHelper.ExecuteScalar(strSql, dbHelper.MakeInParam("userid", userID));
            return Convert.ToInt32(o) > 0;
        }

        /// <summary>
        /// 获取组用户信息
        /// </summary>
        /// <param name="userIDs">用户ids</param>
        /// <returns></returns>
        public static DataTable GetGroupUserByUserIDs(string userIDs)
        {
            // Returns one row per user-group membership with UserID, GroupID and GroupName. Users
            // who belong to no group have no rows.
            string strSql = "select gu.UserID,g.GroupID ,g.Name as GroupName "+
                " from GroupInfo g inner join GroupUser gu on gu.GroupID =g.GroupID "+
                " where UserID in (" + SafeIDs(userIDs) + ")";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, strSql);
            return dt;
        }

        /// <summary>
        /// 获取用户是否为系统管理员
        /// </summary>
        /// <param name="userIDs">用户ids</param>
        /// <returns></returns>
        public static DataTable GetIsAdminUserByUserIDs(string userIDs)
        {
            // For each listed user, IsAdminUser counts RoleID 0 found either in the user's own
            // roles or in roles of the user's groups. Both branches return only the value 0, and
            // UNION removes duplicates, so the count is 0 or 1.
            string strSql = "select u.userid,(select count(*) from (select RoleID from USERROLE where RoleID=0 and UserID = u.userID union (select RoleID from GroupRole where RoleID=0 and GroupId in (select GroupId from GroupUser where UserID = u.userID))) as userRoles ) as IsAdminUser from USERINFO u where u.UserID in ("+SafeIDs(userIDs)+")";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, strSql);
            return dt;
        }

        /// <summary>
        /// 获取用户默认学科科目
        /// </summary>
        /// <param name="userIDs">用户ids</param>
        /// <returns></returns>
        public static DataTable GetDefaultSubjectCourseByUserIDs(string userIDs)
        {
            // Left joins keep every listed user even without a course or subject. When
            // DefaultSubjectID is null, the subject join falls back to the first SUBJECT row
            // returned with SUBJECTID above 0. The result columns are USERID, DefaultSubjectID,
            // SubjectName, courseid and CourseName.
            string strSql = @"select u.USERID,s.subjectid as DefaultSubjectID,s.NAME as SubjectName,c.courseid,c.NAME as CourseName  from userinfo u 
                                left join course c on c.courseid=u.courseid 
                                left join SUBJECT s on s.SUBJECTID =u.DefaultSubjectID or (u.DefaultSubjectID is null and s.SUBJECTID =(select top 1 SUBJECTID from SUBJECT where SUBJECTID>0 ))
                                where u.UserID in (" + SafeIDs(userIDs) + ")";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, strSql);
            return dt;
        }
        
    }
}
