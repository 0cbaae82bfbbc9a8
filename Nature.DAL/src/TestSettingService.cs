/*
 * Static data-access helpers that read and write rows of the testsetting table keyed by paper id,
 * plus a few reads and one write on the paper table. Each method gets the helper from
 * DBUtil.GetInstance, binds its arguments as named parameters through MakeInParam, and runs one
 * statement. Reads return null when no row matches. Writes report true only when the statement
 * affects at least one row. Nothing is kept between calls, so the caller chooses between an insert
 * and an update for a paper, and IsExistSetting gives it the row-count test for that choice.
 */
using System;
using System.Data.Common;
using System.Linq;
using Nature.Model;

using Nature.DAL.Util;
namespace Nature.DAL
{
    public class TestSettingService
    {
        /// <summary>
        /// Returns the column at index 2 of the first matching row as a string, or null when the
        /// paper has no setting row. If several rows match, only the first one is read.
        /// </summary>
        public static string GetTestSettingInfo(int paperid)
        {
            string sql = "select * from testsetting where paperid=@paperid";
            var db = DBUtil.GetInstance();
            using (var reader = db.ExecuteReader(sql, db.MakeInParam("paperid", paperid)))
            {
                if (reader.Read())
                {
                    string content = reader[2].ToString();
                    reader.Close();
                    reader.Dispose();
                    return content;
                }
                reader.Close();
                reader.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Inserts a row with status fixed at 0. Columns not listed get whatever the database
        /// supplies. Returns true when at least one row was inserted.
        /// </summary>
        public static bool InsertTestSettingInfo(int paperid, string settings)
        {
            string sql = "insert into testsetting(paperid,status,settings) values( @paperid , 0 , @settings)";
            var db = DBUtil.GetInstance();
            DbParameter[] paras = new DbParameter[]
            {
                db.MakeInParam("paperid",paperid),
                db.MakeInParam("settings",settings),
            };
            int res = db.ExecuteNonQuery(sql, paras);
            if (res > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces only the settings text and leaves status and the other columns as they are. It
        /// returns false when no row has this paper id, so calling it for a paper without a setting
        /// row does not create one.
        /// </summary>
        public static bool UpdateTestSettingInfo(int paperid, string settings)
        {
            string sql = "update testsetting set settings=@settings where paperid=@paperid";
            var db = DBUtil.GetInstance();
            DbParameter[] paras = new DbParameter[]
            {
                db.MakeInParam("paperid",paperid),
                db.MakeInParam("settings",settings),
            };
            int res = db.ExecuteNonQuery(sql, paras);
            if (res > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike GetTestSettingInfo, this reads named columns into a TestSetting. The object is
        /// created before the read but returned only when a row exists; otherwise the result is
        /// null. Returning inside the using block still disposes the reader.
        /// </summary>
        public static TestSetting GetTestSetting(int paperid)
        {
            string sql = "select paperid,status,IsInRandomGroup,Settings from testsetting where paperid=@paperid";
            var db = DBUtil.GetInstance();
            TestSetting test = new TestSetting();
            using (var reader = db.ExecuteReader(sql, db.MakeInParam("paperid", paperid)))
            {
                if (reader.Read())
                {
                    test.PaperID = Convert.ToInt32(reader["paperid"]);
                    test.Status = Convert.ToInt32(reader["status"]);
                    test.IsInRandomGroup = Convert.ToBoolean(reader["IsInRandomGroup"]);
                    test.settings = Convert.ToString(reader["Settings"]);

                    return test;
                }
                reader.Close();
                reader.Dispose();
                return null;
            }
        }
        /// <summary>
        /// Full-row insert that, unlike InsertTestSettingInfo, takes the status and the
        /// random-group flag from the caller.
        /// </summary>
        public static bool InsertTestSetting(int paperid, int status, bool isInRandomGroup, string settings)
        {
            string sql = "insert into testsetting(paperid,status,IsInRandomGroup,settings) values( @paperid,@status,@isInRandomGroup,@settings)";
            var db = DBUtil.GetInstance();
            DbParameter[] paras = new DbParameter[]
            {
                db.MakeInParam("paperid",paperid),
                db.MakeInParam("status",status),
                db.MakeInParam("isInRandomGroup",isInRandomGroup),
                db.MakeInParam("settings",settings),
                
            };
            int res = db.ExecuteNonQuery(sql, paras);
            if (res > 0)
            {
                return true;
            }
            return false;
        }

        public static bool UpdateTestSetting(int paperid, int status, bool isInRandomGroup, string settings)
        {
            // A negative status keeps the stored status. With status -1 the statement becomes
            // "update testsetting set  IsInRandomGroup=@isInRandomGroup,settings=@settings where
            // paperid=@paperid", while status 2 adds " status=@status," in front of that. The
            // status clause ends in a comma, which is why it has to be appended first.
            string sql = "update testsetting set ";
            if (status >= 0)
            {
                sql += " status=@status,";
            }
            sql += " IsInRandomGroup=@isInRandomGroup,settings=@settings where paperid=@paperid";
            var db = DBUtil.GetInstance();
            DbParameter[] paras = new DbParameter[]
            {
                db.MakeInParam("paperid",paperid),
                db.MakeInParam("status",status),
                db.MakeInParam("isInRandomGroup",isInRandomGroup),
                db.MakeInParam("settings",settings),
            };
            int res = db.ExecuteNonQuery(sql, paras);
            if (res > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the paper table and returns a PAPER with only FixedTime and AutoChange set, taken
        /// by column position; its other fields keep their defaults. A null result means there is
        /// no paper row with this id.
        /// </summary>
        public static PAPER SelectIsExist(int PaperID)
        {
            string sql = "select fixedTime,autochange from paper where paperid=@PaperID";
            var db = DBUtil.GetInstance();
            using (var reader = db.ExecuteReader(sql, db.MakeInParam("PaperID", PaperID)))
            {
                if (reader.Read())
                {
                    PAPER paper = new PAPER();
                    paper.FixedTime = Convert.ToBoolean(reader[0]);
                    paper.AutoChange = Convert.ToBoolean(reader[1]);
                    reader.Close();
                    reader.Dispose();
                    return paper;
                }
                reader.Close();
                reader.Dispose();
                return null;
            }

        }

        /// <summary>
        /// Returns the paper's problems column as text, or null when there is no paper with this
        /// id.
        /// </summary>
        public static string GetProblemsInfo(int PaperId)
        {
            string sql = "select problems from paper where paperid=@paperid";
            var db = DBUtil.GetInstance();
            using (var reader = db.ExecuteReader(sql, db.MakeInParam("paperid", PaperId)))
            {
                if (reader.Read())
                {
                    string problems = reader[0].ToString();
                    reader.Close();
                    reader.Dispose();
                    return problems;
                }
                reader.Close();
                reader.Dispose();
                return null;
            }
        }

        /// <summary>
        /// The count comes back as a number. Convert.ToBoolean maps 0 to false and any other count
        /// to true, so duplicate rows still read as existing.
        /// </summary>
        public static bool IsExistSetting(int paperid)
        {
            var db = DBUtil.GetInstance();
            string sql = "select count(paperid) from TestSetting where paperid=@paperid";
            var paras = db.MakeInParam("paperid", paperid);
            return Convert.ToBoolean(db.ExecuteScalar(sql, paras));
        }
        /// <summary>
        /// Writes the RandomTest flag on the paper table, not on testsetting. Returns true only if
        /// a paper with this id was updated.
        /// </summary>
        public static bool SetRandomTest_(int paperID, bool randomTest)
        {
            string sql = "update PAPER set RandomTest=@randomTest where paperid=@paperid";
            var db = DBUtil.GetInstance();
            DbParameter[] paras = new DbParameter[]
            {
                db.MakeInParam("paperid",paperID),
                db.MakeInParam("randomTest",randomTest),
            };
            int res = db.ExecuteNonQuery(sql, paras);
            if (res > 0)
            {
                return true;
            }
            return false;
        }
    }
}
