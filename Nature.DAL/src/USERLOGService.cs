/*
 * Writes, searches and deletes rows of the USERLOG table. Searching takes two steps: a GetLogIDs
 * overload builds a filtered, newest-first query that returns only LogIDs, and GetUserLogsByIDs
 * then loads the full entries for those ids, joined with UserInfo for the user's names.
 * WriteUserLog inserts one entry, and DeleteUserLogs removes the rows that match the same filters
 * as the five-argument GetLogIDs. Every method fetches its own IDBHelper and keeps no state
 * between calls.
 */
namespace Nature.DAL
{
    using Nature.DAL.Util;
    using Nature.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    public class USERLOGService
    {
        /// <summary>
        /// Loads the whole table with no filter or ordering. Name and ChineseName stay unset
        /// because UserInfo is not joined here.
        /// </summary>
        public static List<USERLOG> GetUserLogs()
        {
            string cmdText = "select LogID,USERID,ACTIONTIME,IP, [ACTION],Description from USERLOG";
            List<USERLOG> userLogs = new List<USERLOG>();
            IDBHelper dBHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dBHelper.Fill(dt, cmdText);
            foreach (DataRow dr in dt.Rows)
            {
                USERLOG userLog = new USERLOG();
                userLog.LogID = Convert.ToInt32(dr["LogID"]);
                userLog.UserID = Convert.ToInt32(dr["USERID"]);
                userLog.ActionTime = Convert.ToDateTime(dr["ACTIONTIME"]);
                userLog.Ip = dr["IP"].ToString();
                userLog.Action = dr["ACTION"].ToString();
                userLog.Description = dr["Description"].ToString();
                userLogs.Add(userLog);
            }
            return userLogs;
        }

        /// <summary>
        /// Joins the array with DALUtil.Join and hands the text to the string overload, which
        /// parses it again before building SQL.
        /// </summary>
        public static List<USERLOG> GetUserLogsByIDs(int[] logIDs)
        {
            string strLogIDs = DALUtil.Join(logIDs);
            return GetUserLogsByIDs(strLogIDs);
        }
        public static List<USERLOG> GetUserLogsByIDs(string strLogIDs)
        {
            // The inner join drops any log whose UserID has no UserInfo row, so fewer entries than
            // ids can come back.
            string cmdText = "select ul.LogID,ul.USERID,ui.Name, ui.ChineseName,ul.ACTIONTIME,ul.IP, ul.[ACTION],ul.Description from USERLOG ul,UserInfo ui  where ul.UserID=ui.UserID ";
            // A null or empty list becomes "0" so the IN clause below is never empty.
            if (string.IsNullOrEmpty(strLogIDs))
            {
                strLogIDs = "0";
            }
            List<string> safeIDs = new List<string>();
            // The ids are spliced into the SQL text rather than passed as parameters. Each
            // comma-separated part is trimmed and parsed, only the parsed int's own ToString goes
            // into the query, and parts that fail to parse are dropped: " 5, x,7" becomes "5,7".
            foreach (string part in strLogIDs.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    safeIDs.Add(id.ToString());
                }
            }
            // If nothing parsed, as with "a,b", the list falls back to "0", since "in ()" is not
            // valid SQL.
            strLogIDs = safeIDs.Count > 0 ? string.Join(",", safeIDs) : "0";
            cmdText += " and LogID in (" + strLogIDs + ")";
            // Results come back newest first, not in the order the ids were given.
            cmdText += " order by ul.ActionTime desc";

            List<USERLOG> userLogs = new List<USERLOG>();
            
            IDBHelper dBHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dBHelper.Fill(dt, cmdText);
            foreach (DataRow dr in dt.Rows)
            {
                USERLOG userLog = new USERLOG();
                userLog.LogID = Convert.ToInt32(dr["LogID"]);
                userLog.UserID = Convert.ToInt32(dr["USERID"]);
                userLog.ActionTime = Convert.ToDateTime(dr["ACTIONTIME"]);
                userLog.Ip = dr["IP"].ToString();
                userLog.Action = dr["ACTION"].ToString();
                userLog.Name = dr["Name"].ToString();
                userLog.ChineseName = dr["ChineseName"].ToString();
                userLog.Description = dr["Description"].ToString();
                userLogs.Add(userLog);
            }
            return userLogs;
        }
        
        /// <summary>
        /// With no filters, returns every LogID, newest first.
        /// </summary>
        public static List<int> GetLogIDs()
        {
            return GetLogIDs(0, null, null);
        }
        public static List<int> GetLogIDs(int userID, DateTime? actionTimeBegin, DateTime? actionTimeEnd)
        {
            IDBHelper dBHelper = DBUtil.GetInstance();
            List<int> logIDs = new List<int>();
            // The constant 1=1 lets each optional filter be appended as " and ..." without
            // tracking whether it is the first condition.
            string cmdText = "select LogID from USERLOG where 1=1 ";
            List<DbParameter> ps=new List<DbParameter>();

            // A userID of 0 or below means any user. The date bounds are inclusive and each is
            // skipped when null, so passing only actionTimeBegin returns ids at or after that
            // moment.
            if (userID > 0)
            {
                cmdText += " and UserID=@userid";
                ps.Add(dBHelper.MakeInParam("userid", userID));                
            }            
            if (actionTimeBegin != null)
            {
                cmdText += " and Actiontime>=@actionTimeBegin" ;
                ps.Add(dBHelper.MakeInParam("actionTimeBegin", actionTimeBegin));
            }
            if (actionTimeEnd != null)
            {
                cmdText += " and Actiontime<=@actionTimeEnd";
                ps.Add(dBHelper.MakeInParam("actionTimeEnd", actionTimeEnd));
            }
            cmdText += " order by ActionTime desc";
            DataTable dataTable = new DataTable();            
            dBHelper.Fill(dataTable, cmdText, ps.ToArray());
            foreach (DataRow dr in dataTable.Rows)
            {
                logIDs.Add(Convert.ToInt32(dr["LogID"]));
            }
            return logIDs;
        }
        public static List<int> GetLogIDs(int groupID, int userID, string action, DateTime? actionTimeBegin, DateTime? actionTimeEnd)
        {
            IDBHelper dBHelper = DBUtil.GetInstance();
            List<int> logIDs = new List<int>();
            string cmdText = "select LogID from USERLOG where 1=1 ";
            List<DbParameter> ps = new List<DbParameter>();
            // A positive userID wins over groupID: with userID 5 and groupID 2, only user 5's logs
            // match and the group is ignored. Otherwise, a positive groupID limits the match to
            // users listed in GroupUser for that group.
            if (userID > 0)
            {
                cmdText += " and UserID=@userid"; 
                ps.Add(dBHelper.MakeInParam("userid", userID));
            }
            else if (groupID > 0)
            {
                cmdText += " and UserID in (select userID from GroupUser where GroupID=@groupid)";
                ps.Add(dBHelper.MakeInParam("groupid", groupID)); 
            }

            // A null or empty action means any action; otherwise the match is exact.
            if (!string.IsNullOrEmpty(action))
            {
                cmdText += " and Action=@action";
                ps.Add(dBHelper.MakeInParam("action", action)); 
            }

            if (actionTimeBegin != null)
            {
                cmdText += " and Actiontime>=@actionTimeBegin";
                ps.Add(dBHelper.MakeInParam("actionTimeBegin", actionTimeBegin));
            }
            if (actionTimeEnd != null)
            {
                cmdText += " and Actiontime<=@actionTimeEnd";
                ps.Add(dBHelper.MakeInParam("actionTimeEnd", actionTimeEnd));
            }
            cmdText += " order by ActionTime desc";
            DataTable dataTable = new DataTable();
            dBHelper.Fill(dataTable, cmdText, ps.ToArray());
            foreach (DataRow dr in dataTable.Rows)
            {
                logIDs.Add(Convert.ToInt32(dr["LogID"]));
            }
            return logIDs;
        }

        /// <summary>
        /// Stores actionTime exactly as the caller passed it, unlike the getdate() stamps used in
        /// ExamControlService. Returns true when the insert affected a row.
        /// </summary>
        public static bool WriteUserLog(int userID, DateTime actionTime, string IP, string action, string description,string parameters)
        {
            string cmdText = "insert into USERLOG (USERID,ACTIONTIME,IP,[ACTION],Description,Parameters) values (@USERID,@ACTIONTIME,@IP,@ACTION,@Description,@parameters)";
            IDBHelper dBHelper = DBUtil.GetInstance();
            int count = dBHelper.ExecuteNonQuery(cmdText,
                dBHelper.MakeInParam("USERID", userID),
                dBHelper.MakeInParam("ACTIONTIME", actionTime),
                dBHelper.MakeInParam("IP", IP),
                dBHelper.MakeInParam("ACTION", action),
                dBHelper.MakeInParam("Description",description),
                dBHelper.MakeInParam("parameters", parameters)
                );

            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same filter rules as the five-argument GetLogIDs, so that call with
        /// identical arguments lists the rows this one deletes. With no filter set, only 1=1
        /// remains and every USERLOG row is removed.
        /// </summary>
        public static bool DeleteUserLogs(int groupID, int userID, string action, DateTime? actionTimeBegin, DateTime? actionTimeEnd)
        {
            IDBHelper dBHelper = DBUtil.GetInstance();
            string cmdText = "delete from USERLOG where 1=1 ";
            List<DbParameter> ps = new List<DbParameter>();
            if (userID > 0)
            {
                cmdText += " and UserID=@userid";
                ps.Add(dBHelper.MakeInParam("userid", userID));
            }
            else if (groupID > 0)
            {
                cmdText += " and UserID in (select userID from GroupUser where GroupID=@groupid)";
                ps.Add(dBHelper.MakeInParam("groupid", groupID)); 
            }

            if (!string.IsNullOrEmpty(action))
            {
                cmdText += " and Action=@action";
                ps.Add(dBHelper.MakeInParam("action", action));
            }

            if (actionTimeBegin != null)
            {
                cmdText += " and Actiontime>=@actionTimeBegin";
                ps.Add(dBHelper.MakeInParam("actionTimeBegin", actionTimeBegin));
            }
            if (actionTimeEnd != null)
            {
                cmdText += " and Actiontime<=@actionTimeEnd";
                ps.Add(dBHelper.MakeInParam("actionTimeEnd", actionTimeEnd));
            }
            //行影响数可能为0，就不管了。。
            dBHelper.ExecuteNonQuery(cmdText,ps.ToArray());
            return true;
        }
    }
}
