/*
 * Reads and writes which reviewing teachers are assigned to a paper, using three tables:
 * paperteacher, paperteacherproblem (teacher-to-problem links) and paperteacherstudent
 * (teacher-to-student links), plus lookups in userinfo and teststudent. Each method gets a helper
 * from DBUtil.GetInstance() and binds named parameters with MakeInParam. It then does one of three
 * things: fills a DataTable and maps rows into model objects, reads one value through a data
 * reader, or runs ExecuteNonQuery and returns whether the reported row count is positive. A
 * problemid or studentuserid of -1 marks a teacher assigned to the whole paper's problems or
 * students. SaveTeacher writes these markers, and IsAllStudents, IsAllProblems,
 * DeleteStudentByTeacher and DeleteProblemsByTeacher test for them or remove them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Collections.Generic;
using Nature.DAL.Util;
using Nature.Model;

namespace Nature.DAL
{
    /// <summary>
    /// Every member is static and the class has no fields, so callers need no instance. Results
    /// depend only on the rows in the database at the time of each call.
    /// </summary>
    public class BatchVolumeSetService
    {
        /// <summary>
        /// 查询批阅老师
        /// </summary>
        public static List<USERINFO> GetSingleTeachBatchSet(int right)
        {
            // The UNION joins two routes to the same right: roles held by the user directly, and
            // roles held through one of the user's groups. Plain UNION drops duplicates, so a user
            // who holds the right both ways appears once. The second fragment begins with a space,
            // and without it "union" would run into "select". The one @rightid parameter is used
            // by both halves.
            string sqlstr = "select distinct u.* from userinfo u inner join userrole ur on u.userid=ur.userid inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=@rightid union";
            sqlstr += " select distinct u1.* from userinfo u1 inner join groupuser gu on gu.userid=u1.userid inner join grouprole gr on gu.groupid=gr.groupid";
            sqlstr += " inner join rolesrights rr2 on gr.roleid=rr2.roleid where rr2.rightid=@rightid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            db.Fill(dt, sqlstr, db.MakeInParam("rightid", right));
            List<USERINFO> list = new List<USERINFO>();
            foreach (DataRow item in dt.Rows)
            {
                USERINFO userinfo = new USERINFO();
                // Columns are read by position from u.*. Index 0 is taken as the user id, 2 as the
                // name and 5 as the Chinese name, so these indexes follow the column order of the
                // userinfo table.
                userinfo.UserID = Convert.ToInt32(item[0]);
                userinfo.Name = item[2].ToString();
                userinfo.ChineseName = item[5].ToString();
                list.Add(userinfo);
            }
            return list;
        }

        /// <summary>
        /// 添加批阅老师\
        /// 修改
        /// </summary>
        public static bool SaveTeacher(int paperid,int teacherID)
        {
            
            // One command text first deletes the teacher's rows for this paper from all three
            // tables, then inserts fresh ones. The new paperteacher row has a null ScoreRule. The
            // problem and student rows hold -1, meaning every problem and every student. Calling
            // it again for the same pair resets the assignment to this state, not adding to it.
            string sqlstr = " delete PAPERTEACHER where paperid=@paperid and teacherUserid=@teacherUserid delete PaperTeacherProblem where paperid=@paperid and teacherUserid=@teacherUserid delete PaperTeacherStudent where paperid=@paperid and teacherUserid=@teacherUserid";
                   sqlstr+=" insert into PAPERTEACHER(paperid,teacherUserid,ScoreRule) values(@paperid,@teacherUserid,Null) insert into PaperTeacherProblem(paperid,teacherUserid,ProblemID) values(@paperid,@teacherUserid,-1)";
                   sqlstr+=" insert into PaperTeacherStudent(paperid,teacherUserid,studentUserid) values(@paperid,@teacherUserid,-1)";

            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("paperid",paperid),db.MakeInParam("teacherUserid",teacherID)};
            // The method returns true when the helper reports a positive count. The inserts run
            // whether or not the deletes matched anything.
            int i = db.ExecuteNonQuery(sqlstr, para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }



        /// <summary>
        /// 查询批阅老师列表
        /// </summary>
        /// <param name="paperid">卷子Id</param>
        public static List<USERINFO> GetBatcTeacherList(int paperid)
        {
            // Both link tables are joined only through the teacher id, so each teacher gives one
            // row per pairing of a problem row with a student row. For example, 2 problem rows and
            // 3 student rows give 6 rows. The same user therefore repeats in the list, once per
            // pair. A teacher missing from either link table is left out by the inner joins.
            string sqlstr = "select us.userid,us.name,us.chinesename, ptp.problemid,pts.studentuserid from userinfo us inner join paperteacherproblem ptp on us.userid=ptp.teacheruserid ";
            sqlstr += " inner join paperteacherstudent pts on us.userid=pts.teacheruserid where pts.paperid=@paperid and ptp.paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<USERINFO> list = new List<USERINFO>();
            db.Fill(dt, sqlstr, db.MakeInParam("paperid", paperid));
            foreach (DataRow item in dt.Rows)
            {
                USERINFO userinfo = new USERINFO();
                userinfo.UserID = Convert.ToInt32(item[0]);
                userinfo.Name = item[1].ToString();
                userinfo.ChineseName = item[2].ToString();
                // ProblemId or StudentUserId may be the -1 marker rather than a real id.
                // Convert.ToInt32 throws if the column holds DBNull.
                userinfo.ProblemId = Convert.ToInt32(item[3]);
                userinfo.StudentUserId = Convert.ToInt32(item[4]);
                list.Add(userinfo);
            }
            return list;
        }

        /// <summary>
        /// 查询是否是批阅老师学生，题目
        /// </summary>
        public static List<PaperTeacherStudent> GetTeacherAreStu(int paperid,int teacheruserid)
        {
            // select * is mapped by position: 0 as paper id, 1 as teacher id, 2 as student id. An
            // empty list means the teacher has no student links on this paper, so callers can test
            // Count to check the assignment.
            string sqlstr = "select * from paperteacherstudent where paperid=@paperid and teacheruserid=@teacheruserid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<PaperTeacherStudent> list = new List<PaperTeacherStudent>();
            DbParameter[] para ={ db.MakeInParam("paperid",paperid),db.MakeInParam("teacheruserid", teacheruserid) };
            db.Fill(dt, sqlstr,para);
            foreach (DataRow item in dt.Rows)
            {
                PaperTeacherStudent paperteacherstudent = new PaperTeacherStudent();
                paperteacherstudent.PaperID = Convert.ToInt32(item[0]);
                paperteacherstudent.TeacherUserID = Convert.ToInt32(item[1]);
                paperteacherstudent.StudentUserID = Convert.ToInt32(item[2]);
                list.Add(paperteacherstudent);
            }
            return list;
        }


        /// <summary>
        ///  查询是否是批阅老师学生，题目
        /// </summary>
        public static List<PaperTeacherProblem> GetTeacherAreProblem(int teacheruserid, int paperid)
        {
            // The arguments here come teacher first, then paper, which is the reverse of
            // GetTeacherAreStu. Callers that pass positional ints must follow this order. Columns
            // are mapped by position: paper, teacher, problem.
            string sqlstr = "select * from paperteacherproblem  where teacheruserid=@teacheruserid and paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<PaperTeacherProblem> list = new List<PaperTeacherProblem>();
            DbParameter[] para ={db.MakeInParam("teacheruserid",teacheruserid) ,db.MakeInParam("paperid",paperid) };
            db.Fill(dt, sqlstr,para);
            foreach (DataRow item in dt.Rows)
            {
                PaperTeacherProblem paperteacherproblem = new PaperTeacherProblem();
                paperteacherproblem.PaperID = Convert.ToInt32(item[0]);
                paperteacherproblem.TeacherUserID = Convert.ToInt32(item[1]);
                paperteacherproblem.ProblemID = Convert.ToInt32(item[2]);
                list.Add(paperteacherproblem);
            }
            return list;
        }

        /// <summary>
        /// 查询试卷中的批阅老师
        /// </summary>
        public static List<PaperTeacherStudent> GetPaperAreTeacher(int paperid)
        {
            // Teachers are taken from the student link table only, so a teacher with problem links
            // but no student link is not returned. Each object has only TeacherUserID set; PaperID
            // and StudentUserID keep their defaults.
            string sqlstr = "select distinct teacheruserid from paperteacherstudent where paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<PaperTeacherStudent> list = new List<PaperTeacherStudent>();
            db.Fill(dt, sqlstr, db.MakeInParam("paperid", paperid));
            foreach (DataRow item in dt.Rows)
            {
                PaperTeacherStudent paperteacherstudent = new PaperTeacherStudent();
                paperteacherstudent.TeacherUserID = Convert.ToInt32(item[0]);
                list.Add(paperteacherstudent);
            }
            return list;
        }

      

        /// <summary>
        /// 根据测试安排查询学生
        /// </summary>
        public static List<USERINFO> GetUserinfoBytestArrange(int paperid,int testarrangeid)
        {

            // Returns the students listed in teststudent for this exact pair of test arrangement
            // and paper. Each row supplies id, name and Chinese name in that column order.
            string sqlstr = "select uf.userid,uf.name,uf.chinesename from userinfo uf inner join teststudent ts on uf.userid=ts.studentuserid  where ts.testarrangeid=@testarrangeid and ts.paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<USERINFO> list = new List<USERINFO>();
            DbParameter[] para ={db.MakeInParam("paperid",paperid) ,db.MakeInParam("testarrangeid",testarrangeid) };
            db.Fill(dt, sqlstr,para);
            foreach (DataRow item in dt.Rows)
            {
                USERINFO userinfo = new USERINFO();
                userinfo.UserID = Convert.ToInt32(item[0]);
                userinfo.Name = item[1].ToString();
                userinfo.ChineseName = item[2].ToString();
                list.Add(userinfo);
            }
            return list;
        }


        /// <summary>
        ///根据老师的userid删除
        /// </summary>
        public static bool DeleteBatcTeachers(int teacherid,int paperid)
        {
            // Three deletes in one command remove the teacher's problem links, then student links,
            // then the paperteacher row, all for the given paper. It returns false when nothing
            // was reported deleted, for example when the teacher had no rows on this paper.
            string sqlstr = "delete paperteacherproblem where TeacherUserID=@TeacherUserID and paperid=@paperid \n delete paperteacherstudent where TeacherUserID=@TeacherUserID and paperid=@paperid\n delete from paperteacher where TeacherUserID=@TeacherUserID and paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("TeacherUserID",teacherid),db.MakeInParam("paperid",paperid)};
            int i = db.ExecuteNonQuery(sqlstr, para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// 根据卷子ID查询批阅的题目
        /// </summary>
        public static List<PaperTeacherProblem> GetTeacherProblemByProblemID(int paperid)
        {
            // Filters on paper id only and returns every teacher-problem link of the paper, -1
            // markers included. Columns are read by position: paper, teacher, problem.
            string sqlstr = "select * from paperteacherproblem where paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<PaperTeacherProblem> list = new List<PaperTeacherProblem>();
            db.Fill(dt, sqlstr, db.MakeInParam("paperid", paperid));
            foreach (DataRow item in dt.Rows)
            {
                PaperTeacherProblem paperteacherproblem=new PaperTeacherProblem();
                paperteacherproblem.PaperID = Convert.ToInt32(item[0]);
                paperteacherproblem.TeacherUserID = Convert.ToInt32(item[1]);
                paperteacherproblem.ProblemID = Convert.ToInt32(item[2]);
                list.Add(paperteacherproblem);
            }
            return list;
        }

        /// <summary>
        /// 根据卷子ID查询批阅的学生
        /// </summary>
        public static List<PaperTeacherStudent> GetTeacherStudentByStudentUserID(int paperid)
        {
            // Filters on paper id only and returns every teacher-student link of the paper, -1
            // markers included. Columns are read by position: paper, teacher, student.
            string sqlstr = "select * from paperteacherstudent where paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<PaperTeacherStudent> list = new List<PaperTeacherStudent>();
            db.Fill(dt, sqlstr, db.MakeInParam("paperid", paperid));
            foreach (DataRow item in dt.Rows)
            {
                PaperTeacherStudent paperteacherstudent = new PaperTeacherStudent();
                paperteacherstudent.PaperID = Convert.ToInt32(item[0]);
                paperteacherstudent.TeacherUserID = Convert.ToInt32(item[1]);
                paperteacherstudent.StudentUserID = Convert.ToInt32(item[2]);
                list.Add(paperteacherstudent);
            }
            return list;
        }


        /// <summary>
        /// 根据卷子ID查询批阅的老师
        /// </summary>
        public static List<PaperTeacher> GetTeacher(int paperid)
        {
            // Only the id columns are selected, so ScoreRule is not loaded into the returned
            // objects.
            string sqlstr = "select Paperid,teacheruserid from paperteacher where paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<PaperTeacher> list = new List<PaperTeacher>();
            db.Fill(dt, sqlstr, db.MakeInParam("paperid", paperid));
            foreach (DataRow item in dt.Rows)
            {
                PaperTeacher paperteacher = new PaperTeacher();
                paperteacher.PaperID = Convert.ToInt32(item[0]);
                paperteacher.TeacherUserID = Convert.ToInt32(item[1]);
                list.Add(paperteacher);
            }
            return list;
        }

        /// <summary>
        /// 根据老师id查询老师名字
        /// </summary>
        public static USERINFO GetTeacherName(int teacherid)
        {
            // Expects exactly one matching user. If no row matches, dt.Rows[0] throws instead of
            // returning null. A DBNull name becomes an empty string through ToString.
            string sqlstr = "select userid,name,chinesename from userinfo where userid=@userid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            USERINFO userinfo = new USERINFO();
            db.Fill(dt, sqlstr, db.MakeInParam("userid", teacherid));
            userinfo.UserID = Convert.ToInt32(dt.Rows[0][0]);
            userinfo.Name = dt.Rows[0][1].ToString();
            userinfo.ChineseName = dt.Rows[0][2].ToString();
            return userinfo;
        }


        /// <summary>
        /// 根据学生id查询学生名字
        /// </summary>
        public static USERINFO GetStudentName(int studentid)
        {
            // Runs the same userinfo query as GetTeacherName. The only difference is the argument
            // name, so any user id works.
            string sqlstr = "select userid,name,chinesename from userinfo where userid=@userid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            USERINFO userinfo = new USERINFO();
            db.Fill(dt, sqlstr, db.MakeInParam("userid", studentid));
            userinfo.UserID = Convert.ToInt32(dt.Rows[0][0]);
            userinfo.Name = dt.Rows[0][1].ToString();
            userinfo.ChineseName = dt.Rows[0][2].ToString();
            return userinfo;
        }


        /// <summary>
        /// 根据卷子ID查询已经选了多少学生,101
        /// </summary>
        public static int GetStudentNumber(int paperid)
        {
            // Counts teststudent rows for the paper across all test arrangements. Duplicate
            // student ids are counted each time and null ids are skipped. An aggregate query
            // always returns one row, so the 0 fallback applies only if Read finds nothing.
            string sqlstr = "select count(studentuserid) from testStudent where paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            using (IDataReader result = db.ExecuteReader(sqlstr, db.MakeInParam("paperid", paperid)))
            {
                if (result.Read())
                {


                    // The reader is closed and disposed before returning. The using block disposes
                    // it again on exit, and a second dispose is allowed.
                    int  count = Convert.ToInt32(result[0]);
                    result.Close();
                    result.Dispose();
                    return count;

                }
                result.Close();
                result.Dispose();
                return 0;

            }
        }


        /// <summary>
        /// 根据批阅老师的userid选择全部学生的（是安排批阅界面）数量
        /// </summary>
        public static int GetStudentByTeacheruserid(int teacheruserid, int paperid)
        {
            // Counts this teacher's student links on the paper. A teacher assigned to the whole
            // class by the -1 marker counts as 1, not as the class size.
            string sqlstr = "select count(studentuserid) from paperteacherstudent where teacherUserid=@teacherUserid and paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("teacherUserid", teacheruserid) ,db.MakeInParam("paperid",paperid) };
            using (IDataReader result = db.ExecuteReader(sqlstr,para))
            {
                if (result.Read())
                {


                    int count = Convert.ToInt32(result[0]);
                    result.Close();
                    result.Dispose();
                    return count;

                }
                result.Close();
                result.Dispose();
                return 0;

            }
        }


        /// <summary>
        /// 根据批阅老师的userid选择全部问题的（是按布置批阅界面）数量
        /// </summary>
        public static int GetProblemByTeacheruserid(int teacheruserid, int paperid)
        {
            // Counts this teacher's problem links on the paper. An all-problems -1 marker row
            // counts as 1.
            string sqlstr = "select count(problemid) from paperteacherproblem where teacherUserid=@teacherUserid and paperid=@paperid";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para ={ db.MakeInParam("teacherUserid", teacheruserid) ,db.MakeInParam("paperid",paperid)};
            using (IDataReader result = db.ExecuteReader(sqlstr,para))
            {
                if (result.Read())
                {


                    int count = Convert.ToInt32(result[0]);
                    result.Close();
                    result.Dispose();
                    return count;

                }
                result.Close();
                result.Dispose();
                return 0;

            }
        }


        /// <summary>
        /// 查询某卷子全班同学批阅老师的信息
        /// </summary>
        public static int IsAllStudents(int teacheruserid, int paperid)
        {
            // Only the -1 marker row can match, so the value read back is always -1. The method
            // returns -1 when the teacher is assigned to all students of the paper, and 0
            // otherwise.
            string sqlstr = "select studentuserid from paperteacherstudent where paperid=@paperid and teacherUserid=@teacherUserid and studentuserid=-1";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para ={ db.MakeInParam("teacherUserid", teacheruserid) ,db.MakeInParam("paperid",paperid)};
            using (IDataReader result = db.ExecuteReader(sqlstr, para))
            {
                if (result.Read())
                {


                    int count = Convert.ToInt32(result[0]);
                    result.Close();
                    result.Dispose();
                    return count;

                }
                result.Close();
                result.Dispose();
                return 0;

            }
        }


        /// <summary>
        /// 查询某卷子全班问题批阅老师的信息
        /// </summary>
        public static int IsAllProblems(int teacheruserid, int paperid)
        {

            // Same test as IsAllStudents but on problems. It returns -1 when the all-problems
            // marker exists for this teacher and paper, and 0 otherwise.
            string sqlstr = "select Problemid from paperteacherproblem where paperid=@paperid and teacherUserid=@teacherUserid and problemid=-1";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para ={ db.MakeInParam("teacherUserid", teacheruserid) ,db.MakeInParam("paperid",paperid)};
            using (IDataReader result = db.ExecuteReader(sqlstr, para))
            {
                if (result.Read())
                {


                    int count = Convert.ToInt32(result[0]);
                    result.Close();
                    result.Dispose();
                    return count;

                }
                result.Close();
                result.Dispose();
                return 0;

            }
        }

        /// <summary>
        /// 查询一个老师时候批阅过全班的题目
        /// </summary>
        public static int IsAllProblems(int teacheruserid)
        {

            // This overload ignores the paper. It returns -1 if the teacher holds an all-problems
            // marker on any paper, and 0 otherwise.
            string sqlstr = "select problemid from paperteacherproblem where teacherUserid=@teacherUserid and problemid=-1";
            IDBHelper db = DBUtil.GetInstance();
            using (IDataReader result = db.ExecuteReader(sqlstr, db.MakeInParam("teacherUserid", teacheruserid)))
            {
                if (result.Read())
                {


                    int count = Convert.ToInt32(result[0]);
                    result.Close();
                    result.Dispose();
                    return count;

                }
                result.Close();
                result.Dispose();
                return 0;

            }

        }


        /// <summary>
        /// 向PaperTeacher表添加数据
        /// </summary>
        public static bool InsertIntoPaperTeacher(int paperid, int teacherid)
        {
            // Inserts without checking for an existing row. Whether a repeat insert for the same
            // pair fails or adds a second row depends on the table's keys. ScoreRule is not set by
            // this statement.
            string sqlstr = "insert into paperteacher(paperid,teacheruserid) values(@paperid,@teacherid)";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("paperid",paperid) ,db.MakeInParam("teacherid",teacherid) };
             int i=db.ExecuteNonQuery(sqlstr,para);
             if (i > 0)
             {
                 return true;
             }
             else
             {
                 return false;
             }
    
        }


        /// <summary>
        /// 添加批阅老师
        /// </summary>
        public static bool AddBatcTeacher(int paperid, int teacherid, int studentid)
        {
            // The insert has no column list, so the values are bound to the table's columns in
            // order: paper, teacher, student. Passing -1 as studentid adds the all-students
            // marker.
            string sqlstr = "insert into paperteacherstudent values(@paperid,@teacherid,@studentid)";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("paperid", paperid), db.MakeInParam("teacherid",teacherid),db.MakeInParam("studentid",studentid) };
            int i = db.ExecuteNonQuery(sqlstr, para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        
        }


        /// <summary>
        /// 添加批阅老学生是问题的老师
        /// </summary>
        public static bool AddProblemBatcTeacher(int paperid, int teacherid, int problemid)
        {
            // No column list here either, so the values map to paper, teacher and problem in table
            // order. A problemid of -1 adds the all-problems marker.
            string sqlstr = "insert into paperteacherproblem values(@paperid,@teacherid,@problemid)";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("paperid",paperid ),db.MakeInParam("teacherid",teacherid),db.MakeInParam("problemid",problemid) };
            int i = db.ExecuteNonQuery(sqlstr, para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        
        }


        /// <summary>
        ///根据学生表id删除
        /// </summary>
        public static bool DeleteBystudentid(int studentid)
        {
            // Removes the student's links on every paper and for every teacher, not just one
            // assignment.
            string sqlstr = "delete paperteacherstudent where studentuserid=@studentid ";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("studentid",studentid) };
            int i = db.ExecuteNonQuery( sqlstr,para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        ///根据卷子id和老师id删除全班学生的批阅记录
        /// </summary>
        public static bool DeleteStudentByTeacher(int paperid, int teacherid)
        {
            // Deletes only the -1 marker row, so links to single students for the same teacher and
            // paper stay in place. It returns false if the marker did not exist.
            string sqlstr = "delete paperteacherstudent where paperid=@paperid and teacherUserid=@teacherUserid and studentuserid=-1 ";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("paperid",paperid) ,db.MakeInParam("teacherUserid",teacherid) };
            int i = db.ExecuteNonQuery(sqlstr, para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        
        }

        /// <summary>
        ///批量删除
        /// </summary>
        public static bool DeleteProblemsByTeacher(int paperid, int teacherid)
        {
            // Deletes only the all-problems marker for this teacher and paper, and links to single
            // problems remain. It returns false when no marker row was present.
            string sqlstr = "delete paperteacherproblem where paperid=@paperid and teacherUserid=@teacherUserid and problemid=-1 ";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("paperid",paperid),db.MakeInParam("teacherUserid",teacherid) };
            int i = db.ExecuteNonQuery(sqlstr, para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        ///根据problemid删除
        /// </summary>
        public static bool DeleteByProblemid(int problemid)
        {
            // Deletes every link to this problem id, whichever paper or teacher it belongs to.
            string sqlstr = "delete paperteacherproblem where problemid=@problemid ";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("problemid",problemid) };
            int i = db.ExecuteNonQuery( sqlstr,para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Narrows the delete to one teacher, but it still applies across all papers that link this
        /// student to that teacher.
        /// </summary>
        public static bool DeleteBystudentid(int studentid, int teacherid)
        {
            string sqlstr = "delete paperteacherstudent where studentuserid=@studentid and teacheruserid=@teacheruserid";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para ={ db.MakeInParam("studentid",studentid),db.MakeInParam("teacheruserid",teacherid) };
            int i = db.ExecuteNonQuery(sqlstr, para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        
        }


        /// <summary>
        /// 根据卷子id来删除批阅老师
        /// </summary>
        public static bool DeleteTeacherByPaperId(int paperid)
        {
            // Clears only the student links of the paper. Problem links and paperteacher rows
            // remain; DeleteProblemisTeacherPaperId handles the problem links.
            string sqlstr = "delete paperteacherstudent where paperid=@paperid ";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("paperid",paperid) };
            int i = db.ExecuteNonQuery(sqlstr, para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 根据卷子id来删除题目批阅老师
        /// </summary>
        public static bool DeleteProblemisTeacherPaperId(int paperid)
        {
            // Clears every problem link of the paper, -1 markers included. Student links and
            // paperteacher rows are left as they are.
            string sqlstr = "delete paperteacherproblem where paperid=@paperid ";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] para = { db.MakeInParam("paperid",paperid) };
            int i = db.ExecuteNonQuery( sqlstr,para);
            if (i > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 批阅学生的老师
        /// </summary>
        public static List<PaperTeacherStudent> GetStudentList(int studentid)
        {
            // Returns every link naming this student, across all papers and teachers. Columns are
            // mapped by position: paper, teacher, student.
            string sqlstr = "select * from paperteacherstudent where studentuserid=@studentuserid";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<PaperTeacherStudent> list = new List<PaperTeacherStudent>();
            db.Fill(dt, sqlstr,db.MakeInParam("studentuserid", studentid));
            foreach (DataRow item in dt.Rows)
            {
                PaperTeacherStudent paperteacherstudent=new PaperTeacherStudent();
                paperteacherstudent.PaperID = Convert.ToInt32(item[0]);
                paperteacherstudent.TeacherUserID = Convert.ToInt32(item[1]);
                paperteacherstudent.StudentUserID = Convert.ToInt32(item[2]);
                list.Add(paperteacherstudent);
            }
            return list;
        }


        /// <summary>
        /// 根据批阅状况表（卷子id，问题id）查询是那个老师批阅那个某卷状况，
        /// </summary>
       public static List<USERINFO> GetTeacherByProblemID(int paperID, int problemID)
{
 // Matches the exact problem id. A teacher assigned to all problems through the -1 marker is not
 // returned for a real problem id unless problemID itself is -1.
 string sqlstr = "select userid,[name],chinesename from userinfo u inner join PaperTeacherProblem ptp on ptp.TeacherUserID=u.UserID where ptp.paperid=@paperid and ptp.problemid=@problemid";
 IDBHelper db = DBUtil.GetInstance();
 DataTable dt = new DataTable();
 List<USERINFO> list = new List<USERINFO>();
 db.Fill(dt, sqlstr, db.MakeInParam("paperid", paperID), db.MakeInParam("problemid", problemID));
 foreach (DataRow item in dt.Rows)
 {
  USERINFO userinfo = new USERINFO();
  // Unlike the other readers, this one reads columns by name. The Chinese name goes through
  // DBUtil.DB2Value with "" as the fallback for a missing value.
  userinfo.UserID = Convert.ToInt32(item["userid"]);
  userinfo.Name = Convert.ToString(item["name"]);
  userinfo.ChineseName = Convert.ToString(DBUtil.DB2Value(item["chinesename"],""));
  list.Add(userinfo);
 }
 return list;
}

    }
}
