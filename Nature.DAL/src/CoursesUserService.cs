/*
 * Maps users to courses through the CoursesUsers link table, using static methods that each get a
 * helper from DBUtil.GetInstance, run one parameterised statement and convert the result. Reads
 * return whole link rows or a list of IDs from one column. Writes return a boolean for whether any
 * row was affected. The methods share no state, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nature.DAL.Util;
using System.Data.Common;
using Nature.Model;

namespace Nature.DAL
{
   public class CoursesUserService
    {
        /// <summary>
        /// Loads every link row. The three columns are read by position, so the select list must
        /// keep the order UserID, CourseID, Role, and the Role column is stored in RoleID. A NULL
        /// in any of them makes Convert.ToInt32 throw.
        /// </summary>
        public static List<CoursesUsers> GetCoursesUsers()
        {
            string sql = "select UserID,CourseID,Role from CoursesUsers";
            IDBHelper dbh = DBUtil.GetInstance();
            List<CoursesUsers> CoursesUsersList = new List<CoursesUsers>();
            DataTable dt = new DataTable();
            dbh.Fill(dt, sql);
            foreach (DataRow dr in dt.Rows)
            {
                CoursesUsers courseUser = new CoursesUsers();
                courseUser.UserID = Convert.ToInt32(dr[0]);
                courseUser.CourseID = Convert.ToInt32(dr[1]);
                courseUser.RoleID = Convert.ToInt32(dr[2]);
                CoursesUsersList.Add(courseUser);
            }
            return CoursesUsersList;
        }

       
        /// <summary>
        /// 根据UserID查询包括的classes
        /// </summary>
        public static List<int> GetCoursesByuserID(int userID)
        {
            string sql = "select CourseID from CoursesUsers where  UserID=@userID";
            IDBHelper dbh = DBUtil.GetInstance();
            List<int> courseIDs = new List<int>();
            DataTable dt = new DataTable();
            dbh.Fill(dt, sql, dbh.MakeParameters("userID", userID));
            // A user with no courses gives an empty list, and duplicate link rows appear as
            // repeated IDs.
            foreach (DataRow dr in dt.Rows)
            {
                courseIDs.Add(Convert.ToInt32(dr[0]));
            }

            return courseIDs;
        }


        /// <summary>
        /// 根据体班级查询该班级包括的人员
        /// </summary>
        public static List<int> GetUsersBycourseID(int courseID)
        {
            string sql = "select UserID from CoursesUsers where CourseID = @CourseID";
            IDBHelper dbh = DBUtil.GetInstance();
            List<int> userIDs = new List<int>();
            DataTable dt = new DataTable();
            dbh.Fill(dt, sql, dbh.MakeParameters("CourseID", courseID));
            foreach (DataRow dr in dt.Rows)
            {
                userIDs.Add(Convert.ToInt32(dr[0]));
            }
            return userIDs;
        }


        /// <summary>
        /// 给课程添加用户
        /// </summary>
        public static bool AddCourseUser(int userID, int courseID)
        {
            // Only the two IDs are written; Role is not part of this insert.
            string sql = "insert into CoursesUsers (UserID,CourseID) values (@UserID,@CourseID)";
            IDBHelper dbh = DBUtil.GetInstance();
            DbParameter[] pl = new DbParameter[] {
                    dbh.MakeInParam("UserID", userID),
                    dbh.MakeInParam("CourseID", courseID)
                };
            int iRes = dbh.ExecuteNonQuery(sql, pl);
            // Convert.ToBoolean on the affected-row count gives true for any non-zero value, such
            // as 1 after a single insert, and false for 0.
            return Convert.ToBoolean( iRes);
        }

        /// <summary>
        /// 删除课程用户
        /// </summary>
        public static bool DelCourseUser(int userID, int courseID)
        {
            string sql = "delete from CoursesUsers where UserID = @userID and CourseID = @courseID";
            IDBHelper dbh = DBUtil.GetInstance();
            DbParameter[] pl = new DbParameter[] {
                  dbh.MakeInParam("userID", userID),
                  dbh.MakeInParam("courseID", courseID)
            };
            int iRes = dbh.ExecuteNonQuery(sql, pl);
            // True when at least one link matched both IDs; removing a pair that is not present
            // returns false rather than throwing.
            if (iRes > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes every course link of one user and returns false when no row matched that user.
        /// </summary>
        public static bool DelCourseUserByuserID(int userID)
        {

            string sql = "delete from CoursesUsers  where UserID = @userID";
            IDBHelper dbh = DBUtil.GetInstance();

            int iRes = dbh.ExecuteNonQuery(sql, dbh.MakeParameters("userID", userID));
            if (iRes > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes every user link of one course and returns false when no row matched that course.
        /// </summary>
        public static bool DelCourseUserBycourseID(int courseID)
        {

            string sql = "delete from CoursesUsers  where CourseID = @courseID";
            IDBHelper dbh = DBUtil.GetInstance();

            int iRes = dbh.ExecuteNonQuery(sql, dbh.MakeParameters("courseID", courseID));
            if (iRes > 0)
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
