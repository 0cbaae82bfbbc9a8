/*
 * Reads and changes the CoursesGroups table, which pairs group ids with course ids, through the
 * IDBHelper that DBUtil.GetInstance returns. Each static method builds its own SQL text and
 * fetches a fresh helper. Queries fill a DataTable and map its rows into ints, COURSEGROUP or
 * COURSE objects. Inserts and deletes run a non-query and turn the affected-row count into a bool.
 * No state is kept between calls, so the methods can be called in any order.
 */
namespace Nature.DAL
{
    using Nature.DAL.Util;
    using Nature.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class CourseGroupService
    {
        /// <summary>
        /// Returns every pair with no filter. The loop reads columns by position, so dr[0] and
        /// dr[1] depend on GroupID coming before CourseID in the select list.
        /// </summary>
        public static List<COURSEGROUP> GetAllCourseGroups()
        {
            string cmdText = "select GroupID,CourseID from CoursesGroups";
            IDBHelper dBHelper = DBUtil.GetInstance();
            List<COURSEGROUP> groupCourse = new List<COURSEGROUP>();
            DataTable dt = new DataTable();
            dBHelper.Fill(dt, cmdText);
            foreach (DataRow dr in dt.Rows)
            {
                COURSEGROUP c = new COURSEGROUP();
                c.GroupID = Convert.ToInt32(dr[0]);
                c.CourseID = Convert.ToInt32(dr[1]);
                groupCourse.Add(c);
            }
            return groupCourse;
        }

        /// <summary>
        /// Returns the raw CourseID values stored for the group, so a -1 row comes back as -1 here
        /// rather than being expanded as it is in GetCourseByGroupID.
        /// </summary>
        public static List<int> GetCoursesByGroupID(int groupID)
        {
            string cmdText = "select CourseID from CoursesGroups where GroupID = @groupID";
            IDBHelper dBHelper = DBUtil.GetInstance();
            List<int> courseIDs = new List<int>();
            DataTable dt = new DataTable();
            dBHelper.Fill(dt,cmdText,dBHelper.MakeParameters("groupID",groupID));
            foreach (DataRow dr in dt.Rows)
            {
                courseIDs.Add(Convert.ToInt32(dr[0]));
            }
            return courseIDs;
        }

        /// <summary>
        /// Reverse lookup of GetCoursesByGroupID; an unmatched courseID yields an empty list, not
        /// null.
        /// </summary>
        public static List<int> GetGroupsByCourseID(int courseID)
        {
            string cmdText = "select GroupID from CoursesGroups where CourseID = @courseID";
            IDBHelper dBHelper = DBUtil.GetInstance();
            List<int> groupIDs = new List<int>();
            DataTable dt = new DataTable();
            dBHelper.Fill(dt, cmdText, dBHelper.MakeParameters("courseID", courseID));
            foreach (DataRow dr in dt.Rows)
            {
                groupIDs.Add(Convert.ToInt32(dr[0]));
            }
            return groupIDs;
        }

        public static List<COURSE> GetCourseByGroupID(int groupID)
        {
            string cmdText = "";
            List<COURSE> courses = new List<COURSE>();
            DataTable dt = new DataTable();
            IDBHelper dBHelper = DBUtil.GetInstance();
           
            // A CoursesGroups row whose CourseID is -1 satisfies the join for every Course row, so
            // a group holding such a row gets every course back.
            cmdText = "Select distinct c.COURSEID,c.SUBJECTSENSITIVE,c.NAME,c.DESCRIPTION,c.KEYSUBJECTID from Course c,CoursesGroups cg ";
            // distinct keeps a course once when the group has both a -1 row and a row for it.
            cmdText += " where (c.Courseid = cg.Courseid or cg.Courseid = -1) and cg.GroupID = @groupID";
            
            dBHelper.Fill(dt, cmdText, dBHelper.MakeParameters("groupID", groupID));
            foreach (DataRow dr in dt.Rows)
            {
                COURSE course = new COURSE();
                course.CourseID = Convert.ToInt32(dr[0]);
                course.Subjectsensitive = Convert.ToInt32(dr[1]);
                // Text columns use ToString, so a NULL Name or Description becomes an empty
                // string. A NULL in an integer column would make Convert.ToInt32 throw.
                course.Name = dr[2].ToString();
                course.Description = dr[3].ToString();
                course.KeySubjectID = Convert.ToInt32(dr[4]);               
                courses.Add(course);
            }
            return courses;
        }

        /// <summary>
        /// Returns true when the insert reports at least one affected row. The method does not
        /// check for an existing identical pair first.
        /// </summary>
        public static bool AddCourseGroup(int groupID, int coureseID)
        {
            string cmdText = "insert into CoursesGroups (GroupID,CourseID) values (@GroupID,@CourseID)";
            IDBHelper dBHelper = DBUtil.GetInstance();
            int count = dBHelper.ExecuteNonQuery(
                cmdText,
                 dBHelper.MakeInParam("GroupID", groupID),
                 dBHelper.MakeInParam("CourseID", coureseID)  
                );

            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes one group-course pair; false means no row matched, for example when the pair was
        /// never added.
        /// </summary>
        public static bool DelCourseGroup(int groupID, int courseID)
        {
            string cmdText = "delete from CoursesGroups where GroupID = @GroupID and CourseID = @CourseID";
            IDBHelper dBHelper = DBUtil.GetInstance();
            int count = dBHelper.ExecuteNonQuery(
                cmdText,
                 dBHelper.MakeInParam("GroupID", groupID),
                 dBHelper.MakeInParam("CourseID", courseID)
                );

            if (count > 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Drops every course link of the group in one statement. A group with no links gives a
        /// count of 0 and so returns false, not an error.
        /// </summary>
        public static bool DelCourseGroupByGroupID(int groupID)
        {
            string cmdText = "delete from CoursesGroups  where GroupID = @GroupID";
            IDBHelper dBHelper = DBUtil.GetInstance();
            int count = dBHelper.ExecuteNonQuery(cmdText,dBHelper.MakeParameters("GroupID", groupID));

            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as DelCourseGroupByGroupID but keyed on the course, clearing it from every group at
        /// once.
        /// </summary>
        public static bool DelCourseGroupByCourseID(int courseID)
        {
            string cmdText = "delete from CoursesGroups  where CourseID = @courseID";
            IDBHelper dBHelper = DBUtil.GetInstance();
            int count = dBHelper.ExecuteNonQuery(cmdText, dBHelper.MakeParameters("courseID", courseID));

            if (count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
