/*
 * Brings the database schema and data up to the version held in CODE_DB_VERSION. UpgradeDatabase
 * reads the stored DBVersion value from SystemConfig and chooses a path from it. An empty value
 * runs the schema script, then data migrations over courses, feature partitions, users and course,
 * problem and feature codes, and finally inserts the version row. The listed older versions rerun
 * the same script, clear UserTextSettings and update the version row in place. The script runner
 * splits the resource text at GO lines and sends each batch separately, and every step gets its
 * IDBHelper from DBUtil.GetInstance.
 */
using System;
using System.Collections.Generic;
using Nature.DAL;
using System.Text;
using Nature.Model;
using System.IO;
using System.Data.Common;
using Nature.DAL.Util;

namespace Nature.DAL
{
    public class DBUpdater
    {
        /// <summary>
        /// The version this code targets. A stored value equal to it makes UpgradeDatabase do no
        /// work and return true, and AddDBVersion and ModifyDBVersion both write this value.
        /// </summary>
        private const string CODE_DB_VERSION = "1.0.9";
        /// <summary>
        /// These older versions take the shorter path. A stored value that matches none of them,
        /// the current version or the empty string falls through the switch with no work, and
        /// UpgradeDatabase still returns true.
        /// </summary>
        private const string CODE_DB_VERSION_1_0 = "1.0";
        private const string CODE_DB_VERSION_1_0_4 = "1.0.4";
        private const string CODE_DB_VERSION_1_0_5 = "1.0.5";
        private const string CODE_DB_VERSION_1_0_7 = "1.0.7";

        /// <summary>
        /// Returns false when the schema script fails or an exception escapes the switch; the bool
        /// results of the Refresh and version-write steps are ignored, so true does not mean every
        /// data step succeeded.
        /// </summary>
        public static bool UpgradeDatabase()
        {
            try
            {
                string version = string.Empty;
                
                string sql_Version = "select value from SystemConfig where ItemName=@itemname";
                // A missing SystemConfig table or DBVersion row leaves version empty, which is then
                // handled as the oldest schema. Any other failure reading the version ends the
                // upgrade with false.
                IDBHelper dbHelper = DBUtil.GetInstance();
                try
                {
                    // ExecuteScalar gives null when no row matches, and Convert.ToString turns
                    // null and DBNull into an empty string. That is how a database without the
                    // DBVersion row reaches the full migration.
                    version = Convert.ToString(dbHelper.ExecuteScalar(sql_Version, dbHelper.MakeInParam("itemname","DBVersion")));
                }
                catch (Exception)
                {
                    // The count is limited to user tables by xtype 'U'. If SystemConfig exists,
                    // the read failed for some other reason, so the bare throw rethrows the
                    // original exception to the outer catch. Otherwise version stays empty.
                    if (Convert.ToInt32(dbHelper.ExecuteScalar("select count(*) from sysobjects where name='SystemConfig' and xtype='U'")) > 0) throw;
                }
                // The match is on the exact string. For example "1.0.9" does nothing, "1.0.5"
                // takes the shorter path, and "1.0.8" matches no case.
                switch(version)
                {
                    case CODE_DB_VERSION:
                        break;
                    // The empty case runs the full migration; the data steps run after the schema
                    // script, and the version row is inserted last, so a run that throws or whose
                    // script fails before that point is retried from the start on the next call.
                    case "":
                        // Both upgrade paths run the same batch script, which is held in the
                        // DALResource resource string.
                        string sql = DALResource.upgrade2010;
                        if (!ExecutingSQL(sql)) return false;
                        // RefreshContents and RefreshUsers catch their own exceptions.
                        // RefreshFeaturepartition and the three code steps do not, so an exception
                        // from any of them reaches the outer catch, and AddDBVersion is never
                        // reached.
                        RefreshContents();
                        RefreshFeaturepartition();
                        RefreshUsers();
                        RefreshCourseCode();
                        RefreshProblemCode();
                        RefreshFeatureCode();
                        AddDBVersion();
                        break;
                    case CODE_DB_VERSION_1_0:
                    case CODE_DB_VERSION_1_0_4:
                    case CODE_DB_VERSION_1_0_5:
                    case CODE_DB_VERSION_1_0_7:
                        sql = DALResource.upgrade2010;
                        if (!ExecutingSQL(sql)) return false;
                        // On this path every UserTextSettings row is deleted. The existing
                        // DBVersion row is then updated rather than inserted, because an insert
                        // here would add a second row.
                        DeleteUserTextSetting();
                        ModifyDBVersion();
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any exception in the upgrade ends here with false, including a version-read
                // failure rethrown above.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes each course's stored content hierarchy back through
        /// COURSEService.ModifyCourseXml, skipping courses whose hierarchy is null or empty. Any
        /// exception stops the loop and returns false, so courses after the failing one are left
        /// unchanged.
        /// </summary>
        private static bool RefreshContents()
        {
            try
            {
                List<COURSE> courses = COURSEService.GetAllCourses(true);
                foreach (COURSE course in courses)
                {
                    if (!string.IsNullOrEmpty(course.Contenthieyarchy))
                    {
                        COURSEService.ModifyCourseXml(course.CourseID, course.Contenthieyarchy);
                    }
                }
                return true;
            }catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes every row of UserTextSettings with no filter. It returns true even when the
        /// table was already empty, and false only if the delete throws.
        /// </summary>
        private static bool DeleteUserTextSetting()
        {
            try
            {
                IDBHelper dbHelper = DBUtil.GetInstance();
                string sql = "delete from UserTextSettings";
                dbHelper.ExecuteNonQuery(sql);
                return true;
            }catch(Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Moves each user to the newer layout. The PWD column is decoded with UnEncrypt and saved
        /// through ModifyUser with UserCode set to Name, and the Role column becomes a row through
        /// AddUserRole. Then two bulk inserts fill CoursesUsers. If GetAllUsers or either bulk
        /// insert throws, the method writes the error to the console and returns false.
        /// </summary>
        private static bool RefreshUsers()
        {
            try
            {
                List<USERINFO> users = USERService.GetAllUsers();
                IDBHelper dbHelper = DBUtil.GetInstance();
                string strSQL;
                foreach (USERINFO user in users)
                {
                    // A user whose PWD can't be decoded or whose Role is NULL is logged and left as
                    // it is; the other users are still moved.
                    try
                    {
                        strSQL = "select PWD from Userinfo where UserID =@userid";
                        object obj1 = dbHelper.ExecuteScalar(strSQL, dbHelper.MakeInParam("userid",user.UserID));
                        // If no PWD value comes back, ToString on null throws and the per-user
                        // catch handles it. UnEncrypt also throws on an odd-length or non-hex
                        // value, so that user is logged and skipped.
                        user.Password = UnEncrypt(obj1.ToString());
                        user.UserCode = user.Name;
                        USERService.ModifyUser(user);

                        strSQL = "select Role from UserInfo where UserID=@userid";
                        object obj2 = dbHelper.ExecuteScalar(strSQL, dbHelper.MakeInParam("userid", user.UserID));
                        // Convert.ToInt32 throws on a DBNull role. By then ModifyUser has already
                        // saved the decoded password, so such a user keeps the new password but
                        // gets no role row.
                        USERROLEService.AddUserRole(user.UserID, Convert.ToInt32(obj2));
                    }
                    catch (Exception ex)
                    {
                        Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "DBUpdater", user.Name + ": " + ex.Message);
                    }
                }

                // This runs once after the loop, however many users failed. It adds one
                // CoursesUsers row for each CoursePermission row, copying the course, user and
                // role.
                strSQL = "insert into CoursesUsers(Courseid,userid,role) select courseid,userid,role from CoursePermission";
                dbHelper.ExecuteNonQuery(strSQL);
                // Each user whose Role is 0 also gets a row with course id -1 and role 0. For
                // example, user 7 with role 0 yields (-1, 7, 0).
                strSQL = "insert into CoursesUsers(Courseid,userid,role) select -1,userid,0 from userinfo where role=0";
                dbHelper.ExecuteNonQuery(strSQL);
                    
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + "\n" + ex.StackTrace.ToString());
                return false;
            }
        }
        /// <summary>
        /// Reads the input two characters at a time as a hexadecimal number and appends the
        /// character with that code. For example "4162" gives 0x41 'A' and 0x62 'b', so "Ab". An
        /// empty input returns an empty string.
        /// </summary>
        private static string UnEncrypt(string password)
        {
            string s = null;
            int asciiValue = 0;
            string ReturnStr = "";
            for (int i = 0; i < password.Length; i += 2)
            {
                s = password.Substring(i, 2);
                asciiValue = int.Parse(s, System.Globalization.NumberStyles.HexNumber);
                ReturnStr = ReturnStr + Convert.ToChar(asciiValue);
            }
            return ReturnStr;
        }
        private static string  Encrypt(string strPWD)
        {
            string result = null;
            for (int i = 0; i < strPWD.Length; i++)
            {
                char c = strPWD[i];
                result += String.Format("{0:x2}", c);
            }
            return result;
        }
        /// <summary>
        /// For type-1 features, sets each partition's minimum to just above the largest maximum of
        /// another partition at or below it, so adjacent ranges do not share a boundary value. It returns
        /// false when no row is updated.
        /// </summary>
        private static bool RefreshFeaturepartition()
        {
            bool bResult = true;
            StringBuilder sb = new StringBuilder();
            IDBHelper dbHelper = DBUtil.GetInstance();
            // An offset of 1e-6 stays above the maximum below for any bound a double holds to that
            // precision, up to about a billion.
            sb.AppendLine("update featurepartition set minimum =fp2.maximum+0.000001");
            sb.AppendLine("from featurepartition fp1,");
            // The derived table FP2 looks at each partition of a type-1 feature. It finds the
            // largest maximum among that feature's other partitions whose maximum is at or below
            // this partition's minimum. For example, with [0,10] and [10,20], the second partition
            // qualifies because 10-10>=0, so its minimum becomes 10.000001. A lowest partition has
            // no such neighbour and is left unchanged.
            sb.AppendLine("(select fp1.featurepartitionid,max(fp2.maximum) as maximum from featurepartition fp1,featurepartition fp2,feature f");
            sb.AppendLine(" where fp1.featureid=fp2.featureid and fp1.featureid=f.featureid and f.type=1 and fp1.minimum-fp2.maximum>=0 and fp1.featurepartitionid<>fp2.featurepartitionid ");
            sb.AppendLine("group by fp1.featureid,fp1.featurepartitionid) as FP2");
            sb.AppendLine("where fp1.featurepartitionid=fp2.featurepartitionid");
            int updateResult = dbHelper.ExecuteNonQuery(sb.ToString());
            // Because bResult starts as true, the result is just whether any row changed. A
            // database where no type-1 partition sits on or above another returns false.
            bResult &= (updateResult > 0);
            return bResult;
        }
        /// <summary>
        /// Copies each course's name into its CourseCode, with one UPDATE per course id. The result
        /// is false if any id matched no row. There is no try here, so an exception propagates to
        /// UpgradeDatabase.
        /// </summary>
        private static bool RefreshCourseCode()
        {
            bool bResult = true;
            string sqlUpdate = string.Empty;
            IDBHelper dbHelper = DBUtil.GetInstance();

            List<COURSE> courses = COURSEService.GetAllCourses();

            foreach (COURSE course in courses)
            {
                sqlUpdate = "update course set CourseCode = [name] where courseid = " + course.CourseID + "";
                int updateResult = dbHelper.ExecuteNonQuery(sqlUpdate);
                bResult &= (updateResult > 0);
            }
            
            return bResult;
        }

        /// <summary>
        /// Gives every problem a new Guid string as its ProblemCode, one UPDATE per problem. Each
        /// run produces different codes, so running the migration again replaces the earlier ones.
        /// The result is false if any id matched no row.
        /// </summary>
        private static bool RefreshProblemCode()
        {
            bool bResult = true;
            string sqlUpdate = string.Empty;
            IDBHelper dbHelper = DBUtil.GetInstance();

            List<PROBLEM> problems = PROBLEMService.GetAllProblems(false);

            foreach (PROBLEM problem in problems)
            {
                sqlUpdate = "update Problem set ProblemCode = @code  where ProblemID = " + problem.Problemid + "";
                int updateResult = dbHelper.ExecuteNonQuery(sqlUpdate,dbHelper.MakeInParam("code", Guid.NewGuid().ToString()));
                bResult &= (updateResult > 0);
            }
            
            return bResult;
        }

        /// <summary>
        /// Works the same way as RefreshProblemCode but for features. Each FeatureCode becomes a
        /// fresh Guid string, and the result is false if any feature id updated no row.
        /// </summary>
        private static bool RefreshFeatureCode()
        {
            bool bResult = true;
            string sqlUpdate = string.Empty;
            IDBHelper dbHelper = DBUtil.GetInstance();

            List<FEATURE> features = FEATUREService.GetAllFeatures();

            foreach (FEATURE feature in features)
            {
                sqlUpdate = "update Feature set FeatureCode = @code  where FeatureID = " + feature.FeatureID + "";
                int updateResult = dbHelper.ExecuteNonQuery(sqlUpdate, dbHelper.MakeInParam("code", Guid.NewGuid().ToString()));
                bResult &= (updateResult > 0);
            }

            return bResult;
        }

        /// <summary>
        /// Inserts the DBVersion row; true when the row is added.
        /// </summary>
        private static bool AddDBVersion()
        {
            bool blnResult = false;
            string strSql = "insert into SystemConfig (ItemName,value) values (@itemname,@value)";
            try
            {
                IDBHelper dbHelper = DBUtil.GetInstance();
               
                DbParameter[] parameters = { dbHelper.MakeInParam("itemname","DBVersion"),
                                             dbHelper.MakeInParam("value",CODE_DB_VERSION)};
                // An insert that throws, for example on a key constraint, is turned into false by
                // the catch below.
                int res = dbHelper.ExecuteNonQuery(strSql,parameters);
                if (res > 0)
                {
                    blnResult = true;
                }
                else
                {
                    blnResult = false;
                }
                return blnResult;
            }
            catch (Exception ex)
            {
                return false;
            }
           
        }

        /// <summary>
        /// Sets the existing DBVersion value to CODE_DB_VERSION. It returns true only when a row
        /// changed, so a missing row gives false and no row is inserted.
        /// </summary>
        private static bool ModifyDBVersion()
        {
            bool blnResult = false;
            string strSql = "update SystemConfig set value = @value where ItemName = 'DBVersion'";
            try
            {
                IDBHelper dbHelper = DBUtil.GetInstance();

                DbParameter[] parameters = { dbHelper.MakeInParam("value", CODE_DB_VERSION) };

                int res = dbHelper.ExecuteNonQuery(strSql, parameters);
                if (res > 0)
                {
                    blnResult = true;
                }
                else
                {
                    blnResult = false;
                }
                return blnResult;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Splits a script into batches at GO lines and runs each batch with ExecuteNonQuery. Text
        /// after the last GO is run when input ends. Empty batches, such as those between two GO
        /// lines in a row, are skipped. A failing batch stops the run, is logged, and returns
        /// false, with the earlier batches already executed.
        /// </summary>
        private static bool ExecutingSQL(string tableSQL)
        {
            try
            {
                
                IDBHelper dbHelper = DBUtil.GetInstance();
                StringReader reader = new StringReader(tableSQL);
                string str;
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    str = reader.ReadLine();
                    if (str == null)
                    {
                        if (sb.Length > 0)
                        {
                            dbHelper.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                        break;
                    }
                    else if (str.ToUpper().Trim().Equals("GO"))
                    {
                        if (sb.Length > 0)
                        {
                            dbHelper.ExecuteNonQuery(sb.ToString());
                            sb = new StringBuilder();
                        }
                        continue;
                    }
                    else
                    {
                        sb.AppendLine(str);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "DBUpdater", ex.Message);
                return false;
            }
        }
    }
}
