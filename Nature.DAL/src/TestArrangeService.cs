/*
 * Reads and writes exam sessions in the testarrange table, along with the paper design time limit
 * and the teststudent rows tied to a session. Every method gets its own helper from
 * DBUtil.GetInstance(), runs one parameterised SQL batch and maps the result by hand into
 * TestArrange or PAPERDESIGN objects, so no state is shared between calls. A lookup that finds
 * nothing returns null, 0, an empty list or a default-filled object, depending on the method.
 * Deleting a session and deleting its students are separate calls, so callers choose the order and
 * run both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Nature.DAL.Util;
using Nature.Model;


namespace Nature.DAL
{
    /// <summary>
    /// Only GetTestArrange is an instance method; every other member is static and can be called
    /// without creating the service.
    /// </summary>
    public class TestArrangeService
    {
        /// <summary>
        /// 根据PaperID获取考试安排信息
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public List<TestArrange> GetTestArrange(int paperid)
        {
            // The left join keeps a session whose AdminUserID has no userinfo row, and isnull on
            // both name parts keeps the display name, as in GetTestArrangeByID.
            string strsql = "SELECT [TestArrangeID], [PaperID], isnull(userinfo.chinesename,'')+ '(' + isnull(userinfo.name,'') + ')' as AdminUserName,AdminUserID,[TestArrangeName], [TestBeginTime], [TestEndTime], [BeginTestFlag], [AlreadyTest], [IsFreeTimeStart], [IsInRandomGroup],(select count(*) from teststudent where teststudent.TestArrangeid=testArrange.testarrangeid) as StudentCount FROM [TESTARRANGE]";
            strsql += " left join userinfo on testarrange.adminuserid=userinfo.userid where PaperID=@PaperID";
            List<TestArrange> testarrange = new List<TestArrange>();
            System.Data.DataTable table = new System.Data.DataTable();
            IDBHelper helper = DBUtil.GetInstance();
            helper.Fill(table, strsql, helper.MakeInParam("PaperID", paperid));
            // Each result row becomes one TestArrange; a paper with no sessions gives an empty
            // list, never null.
            foreach (DataRow ro in table.Rows)
            {
                TestArrange t = new TestArrange();
                // Columns 0 to 7 are read by position, so the first eight entries of the SELECT
                // list must keep this order; the columns after them are read by name or alias.
                t.TestArrangeID = Convert.ToInt32(ro[0]);
                t.PaperID = Convert.ToInt32(ro[1]);
                t.AdminUserName = ro[2].ToString();
                t.AdminUserID = Convert.ToInt32(DBUtil.DB2Value(ro[3], 0)); 
                t.TestArrangeName = ro[4].ToString();
                t.TestBeginTime = Convert.ToDateTime(ro[5]);
                t.TestEndTime = Convert.ToDateTime(ro[6]);
                t.BeginTestFlag = Convert.ToBoolean(ro[7]);
                t.AlreadyTest = Convert.ToBoolean(ro["AlreadyTest"]);
                t.IsFreeTimeStart = Convert.ToInt32(DBUtil.DB2Value(ro["IsFreeTimeStart"], 0));
                t.IsInRandomGroup = 0; // 默认取消控制抽签
                // StudentCount comes from the correlated subquery over teststudent, so a session
                // with no enrolled students yields 0 rather than null.
                t.Studentcount = Convert.ToInt32(ro["StudentCount"]);
                testarrange.Add(t);
            }
            return testarrange;
        }
         /// <summary>
         /// 根据考试安排ID获取考试安排信息
        /// </summary>
        /// <param name="testArrangeID"></param>
        /// <returns></returns>
        public static Nature.Model.TestArrange GetTestArrangeByID(int testArrangeID)
        {
            string strsql = "SELECT [TestArrangeID], [PaperID], isnull(userinfo.chinesename,'')+ '(' + isnull(userinfo.name,'') + ')' as AdminUserName,AdminUserID,[TestArrangeName], [TestBeginTime], [TestEndTime], [BeginTestFlag], [AlreadyTest], [IsFreeTimeStart], [IsInRandomGroup],(select count(*) from teststudent where teststudent.TestArrangeid=testArrange.testarrangeid) as StudentCount FROM [TESTARRANGE]";
            strsql += " left join userinfo on testarrange.adminuserid=userinfo.userid where TestArrangeID=@testArrangeID";

            IDBHelper helper = DBUtil.GetInstance();

            using (IDataReader dr = helper.ExecuteReader(strsql, helper.MakeParameters("testArrangeID",testArrangeID)))
            {
                // Only the first row is read, and it is mapped by column name, so the SELECT order
                // does not matter here; when no row matches, the reader is closed and null is
                // returned.
                if (dr.Read())
                {
                    TestArrange t = new TestArrange();
                    t.TestArrangeID = Convert.ToInt32(dr["TestArrangeID"]);
                    t.PaperID = Convert.ToInt32(dr["PaperID"]);
                    t.AdminUserName = dr["AdminUserName"].ToString();
                    // Under the left join the session row still appears without a matching user; an
                    // unset AdminUserID reads as 0.
                    t.AdminUserID = Convert.ToInt32(DBUtil.DB2Value(dr["AdminUserID"], 0));
                    t.TestArrangeName = dr["TestArrangeName"].ToString();
                    t.TestBeginTime = Convert.ToDateTime(dr["TestBeginTime"]);
                    t.TestEndTime = Convert.ToDateTime(dr["TestEndTime"]);
                    t.BeginTestFlag = Convert.ToBoolean(dr["BeginTestFlag"]);
                    t.AlreadyTest = Convert.ToBoolean(dr["AlreadyTest"]);
                    t.IsFreeTimeStart = Convert.ToInt32(DBUtil.DB2Value(dr["IsFreeTimeStart"], 0));
                    t.IsInRandomGroup = 0; // 默认取消控制抽签
                    t.Studentcount = Convert.ToInt32(dr["StudentCount"]);
                    return t;
                }
                dr.Close();
                dr.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 根据PaperID找到考试名称的TestArrange类型集合
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static List<TestArrange> GetArrangeNameList(int paperid)
        {
            string strsql = "select testarrangeid,testarrangename from testarrange where paperid=@paperid";
            List<TestArrange> testlist = new List<TestArrange>();
            System.Data.DataTable table = new System.Data.DataTable();
            IDBHelper helper = DBUtil.GetInstance();
            helper.Fill(table, strsql, helper.MakeInParam("paperid", paperid));
            foreach (DataRow row in table.Rows)
            {
                // Only the ID and name are filled; every other property keeps the default value of
                // a new TestArrange.
                TestArrange t = new TestArrange();
                t.TestArrangeID = Convert.ToInt32(row[0]);
                t.TestArrangeName = row[1].ToString();
                testlist.Add(t);
            }
            return testlist;
        }

        /// <summary>
        /// 根据指定的PagerID查询最晚的考试结束时间
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static TestArrange GetTestArrangeTime(int paperid)
        {
            // Selects the session whose end time equals the latest end time among the paper's
            // sessions; when two sessions tie on that time, both rows come back and only the first
            // one in the table is used.
            string sql = "select * from testarrange"
                            + " where paperid=@paperid"
                            + " and testendtime=(select max(testendtime)"
                            + " from testarrange where paperid=@paperid)";
            System.Data.DataTable table = new System.Data.DataTable();
            IDBHelper helper = DBUtil.GetInstance();
            helper.Fill(table, sql, helper.MakeInParam("paperid", paperid));
            TestArrange testarrange = new TestArrange();
            // With no session for the paper, the method returns the empty object created above
            // rather than null, so callers see an ID of 0 and default dates.
            if (table.Rows.Count != 0)
            {
                // select * is read by position, so indexes 0, 3, 4, 5, 6 and 7 depend on the
                // physical column order of testarrange; reordering the table's columns shifts what
                // lands in each property.
                testarrange.TestArrangeID = Convert.ToInt32(table.Rows[0][0]);
                testarrange.TestArrangeName = table.Rows[0][3].ToString();
                testarrange.TestBeginTime = Convert.ToDateTime(table.Rows[0][4]);
                testarrange.TestEndTime = Convert.ToDateTime(table.Rows[0][5]);
                // The flags pass through ToString before Convert.ToBoolean, which parses the text
                // "True" or "False" that a boolean value prints as.
                testarrange.BeginTestFlag = Convert.ToBoolean(table.Rows[0][6].ToString());
                testarrange.AlreadyTest = Convert.ToBoolean(table.Rows[0][7].ToString());
            }
            return testarrange;
        }

        /// <summary>
        /// 根据PaperID 得到试题总用时
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static PAPERDESIGN GetPaperTotalTime(int paperid)
        {
            // The paper is linked to its design through paperdesignid, as in GetTimellocated.
            string sql = "select timeallocated,paper.dateused,paper.datestarted,paper.dateended from paperdesign pd"
                            + " inner join paper on pd.paperdesignid = paper.paperdesignid where paper.paperid=@paperid";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("PaperID",paperid)
            };
            using (IDataReader dr = helper.ExecuteReader(sql, parms))
            {
                if (dr.Read())
                {
                    PAPERDESIGN design = new PAPERDESIGN();
                    // TimeAllocated is parsed from the value's text, so the stored value must
                    // print as a plain integer.
                    design.TimeAllocated = int.Parse(dr[0].ToString());
                    design.DateUsed = Convert.ToDateTime(dr[1]);
                    // A missing start or end date becomes the current time, while DateUsed has no
                    // such fallback and is converted directly.
                    design.DateStarted = Convert.ToDateTime(DBUtil.DB2Value(dr[2], DateTime.Now));
                    design.Dateended = Convert.ToDateTime(DBUtil.DB2Value(dr[3], DateTime.Now));
                    dr.Close();
                    dr.Dispose();
                    // Returns the design of the first matching row; a paper without a linked
                    // design gives null.
                    return design;
                }
                dr.Close();
                dr.Dispose();
                return null;
            }
        }

        /// <summary>
        /// 根据PaperID查询有几场考试安排数
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static int GetTestArrangeNumber(int paperid)
        {
            string sql = "select count(testarrangeid) from testarrange where paperid=@paperid";
            IDBHelper helper = DBUtil.GetInstance();
            using (IDataReader dr = helper.ExecuteReader(sql, helper.MakeInParam("paperid", paperid)))
            {
                // count() always produces one row, so a paper with no sessions returns that row's
                // 0, and the 0 below is reached only if the reader yields nothing.
                if (dr.Read())
                {
                    int number = Convert.ToInt32(dr[0]);
                    dr.Close();
                    dr.Dispose();
                    return number;
                }
                dr.Close();
                dr.Dispose();
                return 0;
            }
        }

        /// <summary>
        /// 根据PaperID得到PaperdesignID
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static int GetPaperBypaperdesignid(int paperid)
        {
            string sql = "select paperdesignid from paper where paperid=@paperid";
            IDBHelper helper = DBUtil.GetInstance();
            using (IDataReader dr = helper.ExecuteReader(sql, helper.MakeInParam("PaperID", paperid)))
            {
                // Returns 0 when no paper has this ID.
                if (dr.Read())
                {
                    int paperdesignid = Convert.ToInt32(dr[0]);
                    dr.Close();
                    dr.Dispose();
                    return paperdesignid;
                }
                dr.Close();
                dr.Dispose();
                return 0;
            }
        }

        /// <summary>
        /// 根据PaperId获取原始总用时
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static int GetTimellocated(int paperid)
        {
            // When the paper does not exist, the subquery yields null, no design row matches, and
            // the method returns 0.
            string sql = "select timeallocated from paperdesign where paperdesignid=(select paperdesignid from paper where paperid=@paperid)";
            IDBHelper helper = DBUtil.GetInstance();
            using (IDataReader dr = helper.ExecuteReader(sql, helper.MakeInParam("PaperID", paperid)))
            {
                if (dr.Read())
                {
                    int number = Convert.ToInt32(dr[0]);
                    dr.Close();
                    dr.Dispose();
                    return number;
                }
                dr.Close();
                dr.Dispose();
                return 0;
            }
        }

        /// <summary>
        /// 获取paperid最大的testarrangeid
        /// </summary> 
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static int GetTestArrangeId(int paperid)
        {
            // max() over no rows yields DBNull, and DB2Value turns it into 0, which matches the
            // value returned for no row.
            string sql = "select max(testarrangeid) as testarrangeid from testarrange where paperid=@paperid";
            IDBHelper helper = DBUtil.GetInstance();
            using (IDataReader dr = helper.ExecuteReader(sql, helper.MakeInParam("PaperID", paperid)))
            {
                if (dr.Read())
                {
                    int number = Convert.ToInt32(DBUtil.DB2Value(dr[0], 0));
                    dr.Close();
                    dr.Dispose();
                    return number;
                }
                dr.Close();
                dr.Dispose();
                return 0;
            }
        }

        /// <summary>
        /// 修改PaperDesign表，根据PaperdesignID更新TimeAllocate
        /// </summary>
        /// <param name="paperdesignid"></param>
        /// <param name="timeallocated"></param>
        /// <returns></returns>
        public static bool UpdatePaperBypaperdesignid(int paperdesignid, int timeallocated)
        {
            string sql = "update paperdesign set timeallocated=@timeallocated where paperdesignid=@paperdesignid";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("paperdesignid", paperdesignid),
                helper.MakeInParam("timeallocated",timeallocated)
            };
            int count = helper.ExecuteNonQuery(sql, parms);
            // True means at least one paperdesign row changed; the new time replaces the old one
            // outright, and false means no design has that ID.
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加考试安排
        /// 
        /// 2014.09.11 做如下修改：
        /// 1）添加“是否允许延时考试”功能。
        /// 2）添加负责人ID。不是必须填写项。
        /// 
        /// 2014.10.20 增加试卷管理员用户ID
        /// </summary>
        /// <param name="paperid"></param>
        /// <param name="arrangenname"></param>
        /// <param name="startime"></param>
        /// <param name="endtime"></param>
        /// <returns></returns>
        public static int AddArrange(int paperid, string arrangenname, DateTime startime, DateTime endtime, int IsFreeTimeStart, int adminuserid)
        {
            // The batch runs the insert and then selects @@IDENTITY, the last identity value
            // generated in the connection's session; ExecuteScalar returns the first column of the
            // first row, which is that value. Columns not listed in the insert take whatever the
            // table supplies for them.
            string sql = "insert into testarrange(paperid,testarrangename,isfreetimestart,testbegintime,testendtime,adminuserid) values(@paperid,@testarrangename,@isfreetimestart,@testbegintime,@testendtime,@adminuserid) select @@IDENTITY";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[] { 
                helper.MakeInParam("paperid",paperid),
                helper.MakeInParam("testarrangename",arrangenname),
                helper.MakeInParam("isfreetimestart",IsFreeTimeStart),
                helper.MakeInParam("testbegintime",startime),
                helper.MakeInParam("testendtime",endtime),
                helper.MakeInParam("adminuserid",adminuserid)
            };
            // The new arrangement's ID.
            int newid = Convert.ToInt32(helper.ExecuteScalar(sql, parms));
            return newid;
        }

        /// <summary>
        /// 修改考场名称和时间
        /// 
        /// 2014.09.11做如下修改：
        ///     1）添加是否允许提前考试/延时考试的功能。
        ///     2）添加考试负责人功能。
        /// 2014.10.20 增加试卷管理员用户ID
        /// </summary>
        /// <param name="testarrangeid"></param>
        /// <param name="arrangenname"></param>
        /// <param name="startime"></param>
        /// <param name="endtime"></param>
        /// <returns></returns>
        public static bool UpdateArrange(int testarrangeid, string arrangenname, DateTime startime, DateTime endtime, int IsFreeTimeStart, int adminUserID, int paperid)
        {
            // Matching on both testarrangeid and paperid means an ID that belongs to another paper
            // changes nothing, and the method then returns false.
            string sql = "update TestArrange set testArrangeName=@testArrangeName,testbegintime=@testbegintime,testendtime=@testendtime,isfreetimestart=@isfreetimestart,adminUserID=@adminUserID "
                            + "where testarrangeid=@testarrangeid and paperid=@paperid";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] parms = new DbParameter[]{
                helper.MakeInParam("testarrangeid",testarrangeid),
                helper.MakeInParam("testarrangename",arrangenname),
                helper.MakeInParam("isfreetimestart",IsFreeTimeStart),
                helper.MakeInParam("testbegintime",startime),
                helper.MakeInParam("testendtime",endtime),
                helper.MakeInParam("adminUserID",adminUserID),
                helper.MakeInParam("paperid",paperid)
            };
            int count = helper.ExecuteNonQuery(sql, parms);
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据TestArrange的Id删除改行
        /// </summary>
        /// <param name="testArrangeID"></param>
        /// <returns></returns>
        public static bool DeleteArrange(int testArrangeID)
        {
            // Only the session row is removed; its teststudent rows stay until DeleteStudentPerson
            // is called for the same ID.
            string sql = "delete from testarrange where testarrangeid=@testarrangeid";
            IDBHelper helper = DBUtil.GetInstance();
            int i = helper.ExecuteNonQuery(sql, helper.MakeInParam("testarrangeid", testArrangeID));
            if (i > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据TestArrnageid删除TestStudent里的内容
        /// </summary>
        /// <param name="testArrangeID"></param>
        /// <returns></returns>
        public static bool DeleteStudentPerson(int testArrangeID)
        {
            string sql = "delete from teststudent where testarrangeid=@testarrangeid";
            IDBHelper helper = DBUtil.GetInstance();
            int i = helper.ExecuteNonQuery(sql, helper.MakeInParam("testarrangeid", testArrangeID));
            // Returns false when the session had no students, even though nothing went wrong.
            if (i > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据PaperID查询个数
        /// </summary>
        /// <param name="paperid"></param>
        /// <param name="Num">1表示Arrange个数，2表示Student个数</param>
        /// <returns></returns>
        public static int GetArrangeOrStudentsCount(int paperid, int Num)
        {
            string sql = string.Empty;

            // Num 1 counts sessions; any other value, not only 2, counts teststudent rows for the
            // paper. Example: two sessions with 15 and 20 students give 2 for Num 1 and 35 for Num
            // 2. count(testarrangeid) skips teststudent rows whose testarrangeid is null.
            if (Num == 1)
            {
                sql = "select count(testarrangeid) as ArrangeCount from testarrange where paperid=@paperid";
            }
            else
            {
                sql = "select count(testarrangeid) as Studentcount from teststudent where paperid=@paperid";
            }
            IDBHelper helper = DBUtil.GetInstance();
            using (IDataReader dr = helper.ExecuteReader(sql, helper.MakeInParam("PaperID", paperid)))
            {
                if (dr.Read())
                {
                    int count = Convert.ToInt32(dr[0]);
                    dr.Close();
                    dr.Dispose();
                    return count;
                }
                dr.Close();
                dr.Dispose();
                return 0;
            }
        }
        /// <summary>
        /// Lists the sessions a student is enrolled in and has not yet submitted whose time window
        /// covers the current moment.
        /// </summary>
        public static List<Nature.Model.TestArrange> GetTestArrangeByStudentID(int studentUserID)
        {
            // The window is strict at both ends and uses the database server's clock: a session
            // from 09:00 to 11:00 appears after 08:30 and drops out at 11:00. Joining TestStudent
            // on both PaperID and TestArrangeID keeps only sessions the student is enrolled in,
            // and CommitStatus 0 or null counts as not yet submitted.
            string sql = "select p.Name as PaperName,ta.TestArrangeID,ta.PaperID,ta.TestArrangeName,ta.TestBeginTime,ta.TestEndTime  " +
              "from TestArrange ta  " +
              "inner join Paper p on p.PaperID=ta.PaperID  " +
              "inner join TestStudent ts on ta.PaperID=ts.PaperID and ta.TestArrangeID=ts.TestArrangeID  " +
              "where ts.StudentUserID=@userid and (ts.CommitStatus = 0 or ts.CommitStatus is null)  " +//此时没有提交
              "and getdate()>DATEADD(minute,-30,ta.TestBeginTime)  " +//考试前30分钟界面弹出显示
              "and getdate()<ta.TestEndTime  ";//时间一定小于考试结束时间
            List<Nature.Model.TestArrange> list = new List<TestArrange>();
            System.Data.DataTable table = new System.Data.DataTable();
            IDBHelper helper = DBUtil.GetInstance();
            helper.Fill(table, sql, helper.MakeInParam("userid", studentUserID));
            foreach (DataRow ro in table.Rows)
            {
                TestArrange ta = new TestArrange();
                ta.TestArrangeID = Convert.ToInt32(ro["TestArrangeID"]);
                // The display name joins paper and session names, for example "Math--Morning";
                // only the ID, PaperID and this name are filled.
                ta.TestArrangeName = ro["PaperName"].ToString() + "--" + ro["TestArrangeName"].ToString();
                ta.PaperID = Convert.ToInt32(ro["PaperID"]);
                list.Add(ta);
            }
            return list;
        }
    }
}
