/*
 * Stores named text settings per user in the UserTextSettings table, where each row has its own
 * SettingID and belongs to a UserID. Some methods work by user: existence, first setting,
 * id-to-name list and update-or-insert. Others work by SettingID: fetch, add, modify and delete.
 * Each gets the helper from DBUtil.GetInstance and passes values as parameters. Modify, delete and
 * update-or-insert report success as at least one affected row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using Nature.DAL.Util;
using Nature.Model;

namespace Nature.DAL
{
    public  class TextSettingsService
    {
        public static bool IsExist(int userid)
        {
            string sqlstr = "select * from UserTextSettings where UserID=@UserID";
            IDBHelper helper = DBUtil.GetInstance();
            // The scalar from select * is converted with Convert.ToBoolean, so a numeric value
            // gives true when non-zero and false when zero.
            return Convert.ToBoolean(helper.ExecuteScalar (sqlstr ,helper.MakeInParam("UserID", userid )));
        }

        /// <summary>
        /// 按用户ID加载该用户设置的字符设置
        /// </summary>
        public static UserTextSetting LoadTextSettings(int Userid)
        {
            string sqlStr = "select SettingID,UserID,Name,Settings from UserTextSettings where UserID=@UserID";

            IDBHelper helper = DBUtil.GetInstance();
            // Only the first row read is returned, so a user with several settings gets just one
            // of them; null means the user has none.
            UserTextSetting setting = new UserTextSetting();
            using (System.Data.IDataReader reader = helper.ExecuteReader(sqlStr, helper.MakeInParam("UserID", Userid)))
            {
                if (reader.Read())
                {
                    setting.Settingid = Convert.ToInt32 ( reader ["SettingID"]);
                    setting.Userid =Convert.ToInt32( reader ["UserID"]);
                    setting.Name = Convert.ToString (reader["Name"]);
                    setting.Settings = Convert.ToString(reader["Settings"]);
                    return setting;
                }
                reader.Close();
                reader.Dispose();
                return null;
            }

        }

        public static bool UpdateOrInsertTextSetting(int userid, string xml,int rand)
        {
            string sqlstr = "";
            string usql = "";

            IDBHelper helper;
            DbParameter[] param;
            int result;
            // A positive rand updates every row of the user to the same settings text, for example
            // both rows of a user who has two; zero or less inserts a new row with an empty name.
            // A positive rand for a user with no rows changes nothing and returns false.
            if (rand > 0)
            {
                usql = "update usertextsettings set Settings=@Settings where userid=@userid";

                helper = DBUtil.GetInstance();
                param = new DbParameter[] { helper.MakeInParam("userid",userid), helper.MakeInParam("Settings",xml)};
                result = helper.ExecuteNonQuery(usql, param);
                if (result > 0)
                    return true;
                else
                    return false;
            }
            else
            {
                sqlstr = "insert into usertextsettings(userid,[name],settings) values(@userid,'',@settings)";

                helper = DBUtil.GetInstance();
                param = new DbParameter[] { helper.MakeInParam("userid",userid), helper.MakeInParam("Settings",xml)};
                result = helper.ExecuteNonQuery(sqlstr, param);
                if (result > 0)
                    return true;
                else
                    return false;
            }

        }

        public static Dictionary<int, string> GetTextSetingsListByUserID(int userID)
        {
            string strSql = "select settingid,[name] from UserTextSettings where userID = @userID";
            Dictionary<int, string> list = new Dictionary<int, string>();
            IDBHelper helper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            helper.Fill(dt, strSql, helper.MakeInParam("userID", userID));
            foreach (DataRow row in dt.Rows)
            {
                // Keys are settingid values; Dictionary.Add throws if a key repeats, and a NULL
                // name becomes an empty string.
                list.Add(Convert.ToInt32 (row [0]),row [1].ToString ());
            }
            return list;
        }

        public static string GetTextSettingsByID(int settingID)
        {
            string strSql="select settings from UserTextSettings where settingID = @settingID";
            IDBHelper helper = DBUtil.GetInstance();
            // Null means no row has that settingID; a row whose settings value is NULL comes back
            // as an empty string instead.
            using (IDataReader reader = helper.ExecuteReader(strSql, helper.MakeParameters("settingID", settingID)))
            {
                if (reader.Read())
                {
                    return reader[0].ToString();
                }
                reader.Close();
                reader.Dispose();
                return null;
            }
        }

        public static int AddTextSettings(int userID, string name, string settings)
        {
            string strSql = "insert into UserTextSettings (userID,[name],settings) values (@userID,@name,@settings)";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] param = { helper.MakeInParam("userID", userID),
            helper.MakeInParam("name", name),
            helper.MakeInParam("settings", settings)
            };
            // The leading space separates the appended identity query from the insert;
            // ExecuteScalar then returns the new settingID.
            strSql += " SELECT @@IDENTITY";
            int id = Convert.ToInt32(helper.ExecuteScalar(strSql, param));
            return id;
        }

        public static bool ModifyTextSettings(int settingID, string name, string settings)
        {
            string strSql = "update UserTextSettings set [name]=@name,settings=@settings where settingID=@settingID";
            IDBHelper helper = DBUtil.GetInstance();

            DbParameter[] param = {helper.MakeInParam("name",name ),
            helper.MakeInParam("settings", settings),
            helper.MakeInParam("settingID",settingID )};

            // True when a row with this settingID exists; both name and settings replace the
            // stored values.
            int result = helper.ExecuteNonQuery(strSql, param);
            if (result > 0) return true;
            else return false;
        }

        public static bool DelType(int settingID)
        {   
            string strSql = "delete from UserTextSettings where settingID=@settingID";
            IDBHelper helper = DBUtil.GetInstance();
            // Deletes rows with this settingID; false when none exists.
            int result = helper.ExecuteNonQuery(strSql, helper.MakeInParam("settingID", settingID));
            if (result > 0) return true;
            else return false;
        }
    }
}
