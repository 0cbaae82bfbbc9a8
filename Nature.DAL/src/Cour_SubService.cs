/*
 * Reads and writes the COURSESSUBJECTS link table, which pairs course IDs with subject IDs. Each
 * method gets a helper from DBUtil.GetInstance and passes the ID as a named parameter to one SQL
 * statement. It then either maps the returned DataTable rows into objects or IDs, or turns the
 * affected-row count into a bool. No state is kept between calls, so the methods need no
 * particular call order.
 */
using System;
using System.Collections.Generic;
using Nature.Model;
using Nature.DAL.Util;
using System.Data;
using System.Data.Common;

namespace Nature.DAL
{
    public class Cour_SubService
    {
        /// <summary>
        /// 根据课本ID获得科目ID
        /// </summary>
        public static List<COURSESSUBJECTS> GetCourseSubjectByCourseID(int courseid)
        {
            // Column order matters: the loop below reads columns by position, so 0 is LASTUPDATED,
            // 1 is COURSEID and 2 is SUBJECTID.
            string sql = "select LASTUPDATED,COURSEID, SUBJECTID from COURSESSUBJECTS where COURSEID=@COURSEID";

            IDBHelper db = DBUtil.GetInstance();
            List<COURSESSUBJECTS> courseSubjects = new List<COURSESSUBJECTS>();
            DataTable dt = new DataTable();
            // The name given to MakeInParam matches the @COURSEID placeholder without its @ sign.
            db.Fill(dt, sql,new DbParameter[]{
                    db.MakeInParam("COURSEID",courseid)
             });
            COURSESSUBJECTS courseSubject;
            // An unknown course gives no rows, so the method returns an empty list rather than
            // null.
            foreach (DataRow row in dt.Rows)
            {
                courseSubject = new COURSESSUBJECTS();
                courseSubject.Lastupdated = Convert.ToDateTime(row[0]);
                courseSubject.CourseID = Convert.ToInt32(row[1]);
                courseSubject.SubjectID = Convert.ToInt32(row[2]);
                courseSubjects.Add(courseSubject);
            }
            return courseSubjects;
        }
        /// <summary>
        /// 根据科目ID查询课本ID信息
        /// </summary>
        public static List<COURSESSUBJECTS> GetCourseSubjectBySubjectID(int subjectid)
        {
            // Uses the same positional layout as GetCourseSubjectByCourseID but filters by
            // subject, so one subject can yield many course links.
            string sql = "select LASTUPDATED,COURSEID,SUBJECTID from COURSESSUBJECTS where SUBJECTID=@SUBJECTID";

            IDBHelper db = DBUtil.GetInstance();
            List<COURSESSUBJECTS> courseSubjects = new List<COURSESSUBJECTS>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql, new DbParameter[]{
                    db.MakeInParam("SUBJECTID",subjectid)
             });
            COURSESSUBJECTS courseSubject;
            foreach (DataRow row in dt.Rows)
            {
                courseSubject = new COURSESSUBJECTS();
                courseSubject.Lastupdated = Convert.ToDateTime(row[0]);
                courseSubject.CourseID = Convert.ToInt32(row[1]);
                courseSubject.SubjectID = Convert.ToInt32(row[2]);
                courseSubjects.Add(courseSubject);
            }
            return courseSubjects;
        }

        /// <summary>
        /// [预添加修改用方法] 查询课本对应的科目list
        /// </summary>
        public static List<int> GetSubjectIDs(int courseid)
        {
            // Only the subject column is selected, and the placeholder is named courid here, so
            // the parameter below must use that same name.
            string sql = "select SUBJECTID from COURSESSUBJECTS where COURSEID=@courid";

            IDBHelper db = DBUtil.GetInstance();
            List<int> subjectIDs = new List<int>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql,new DbParameter[]{
                    db.MakeInParam("courid",courseid)
             });
            // Example: if the course is linked to subjects 3 and 7, the result holds 3 and 7 in
            // the order the database returns them.
            foreach (DataRow row in dt.Rows)
            {
                subjectIDs.Add(Convert.ToInt32(row[0]));
            }
            return subjectIDs;

        }

        /// <summary>
        /// 新增课本_科目的关系
        /// </summary>
        public static bool AddCourseSubjects(int courseid, int subjectid)
        {
            // LASTUPDATED is not supplied, so its value on the new row is left to the database.
            string sql = "insert into COURSESSUBJECTS (COURSEID,SUBJECTID) values (@COURSEID,@SUBJECTID)";

            IDBHelper db = DBUtil.GetInstance();
            int resultInt = db.ExecuteNonQuery(sql, new DbParameter[]{
                    db.MakeInParam("COURSEID",courseid), db.MakeInParam("SUBJECTID",subjectid)
             });
            // True means at least one row was inserted; database errors are not caught here and
            // reach the caller.
            if (resultInt > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        ///  按课本id删除课本_科目的关系
        /// </summary>
        public static bool DelCourseSubjectsByCouID(int courseid)
        {
            string sql = "delete from COURSESSUBJECTS where COURSEID=@COURSEID";
            IDBHelper db = DBUtil.GetInstance();
            int resultInt = db.ExecuteNonQuery(sql, new DbParameter[]{
                    db.MakeInParam("COURSEID",courseid)
             });
            // A course with no links deletes zero rows and so returns false, even though nothing
            // failed.
            if (resultInt > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
