/*
 * Reads and writes topic rows of the CONTENT table, which belong to a course and may nest under a
 * parent topic through PARENTCONTENTID and LEVEL. Methods that build CONTENT objects fetch the
 * owning course with COURSEService.GetCourseById, once per returned row. Two lookups take a
 * comma-separated id string, which ToIdList reduces to integers before it goes into an IN clause;
 * the other methods bind their values as parameters. Topic ids come back from AddContent and feed
 * the lookups, edits and the stored-procedure delete.
 */
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Data;
using System.Data.Common;
using Nature.Model;
using Nature.DAL.Util;

namespace Nature.DAL
{
    /// <summary>
    /// 主题类
    /// </summary>
    public class CONTENTService
    {
        #region 主题的增删查改
        //获得所有主题
        public static List<CONTENT> GetAllContents()
        {
            // Reads the whole table with no filter, and each row then costs one extra course
            // query.
            string commandText = "select CONTENTID,NAME,DESCRIPTION, LASTUPDATED,PARENTCONTENTID,LEVEL,COURSEID from CONTENT";

            int courseId = 0;

            IDBHelper helper = DBUtil.GetInstance();

            List<CONTENT> contents = new List<CONTENT>();

            DataTable dt = new DataTable();

            helper.Fill(dt, commandText);

            foreach (DataRow row in dt.Rows)
            {
                CONTENT content = new CONTENT();

                content.ContentID = Convert.ToInt32(row[0]);

                content.Name = row[1].ToString();

                content.Description = DBUtil.DB2Value(row[2], "").ToString();

                content.Lastupdated = Convert.ToDateTime(row[3]);

                // A null parent becomes 0 through DB2Value.
                content.ParentContentId = Convert.ToInt32(DBUtil.DB2Value(row[4], 0));

                content.Level = Convert.ToInt32(row[5]);

                courseId = Convert.ToInt32(row[6]);

                content.Course = COURSEService.GetCourseById(courseId);

                contents.Add(content);
            }

            return contents;
        }
        /// <summary>
        /// Returns the complement: ids of the course's topics that are not in contentIDs, as a
        /// comma-separated string. With topics 1, 2, 3 and 4 in the course and contentIDs "1,3",
        /// the query yields rows 2 and 4 and the result is "2,4".
        /// </summary>
        public static string GetContentByID(string contentIDs, int courseID) //传入矢量，用于获得那些主题是开放的，这样教师开放新主题非常容易
        {
            // ToIdList rewrites the caller's text into plain integers before it is spliced into
            // the SQL; only courseID is a bound parameter.
            string commandText = "select ContentID from content where contentid not in (" + ToIdList(contentIDs) + ") and courseid = @courseID";

            IDBHelper helper = DBUtil.GetInstance();

            string contentid = string.Empty;

            DataTable dtIDs = new DataTable();

            helper.Fill(dtIDs, commandText, helper.MakeInParam("courseID", courseID));

            if (dtIDs.Rows.Count > 0)
            {
                foreach (DataRow IDrow in dtIDs.Rows)
                    contentid = contentid + IDrow[0].ToString() + ",";
                
                // Drops the trailing comma left by the loop; this runs only when there is at least
                // one row, so an empty result stays "" and Substring never gets a negative length.
                contentid = contentid.Substring(0, contentid.Length - 1);
            }

            return contentid;
        }
        public static CONTENT GetContentByID(int contentid)
        {
            string commandText = "select " +
                               "CONTENTID,NAME,DESCRIPTION,LASTUPDATED,"+
                               " LEVEL,COURSEID,PARENTCONTENTID "+
                               "from CONTENT where CONTENTID=@CONTENTID";

            int courseId = 0;

            IDBHelper helper = DBUtil.GetInstance();

            using (IDataReader reader = helper.ExecuteReader(commandText,
                helper.MakeParameters("CONTENTID", contentid)))
            {
                // Returns null when no topic has this id.
                if (reader.Read())
                {
                    CONTENT content = new CONTENT();
                    content.ContentID = Convert.ToInt32(reader[0]);
                    
                    content.Name = reader[1].ToString();

                    content.Description = DBUtil.DB2Value(reader[2], "").ToString();

                    content.Lastupdated = Convert.ToDateTime(reader[3]);

                    content.Level = Convert.ToInt32(reader[4]);

                    courseId = Convert.ToInt32(reader[5]);

                    content.ParentContentId = Convert.ToInt32(DBUtil.DB2Value(reader[6],0));

                    reader.Close();
                    reader.Dispose();

                    // The course is fetched only after the reader is closed, so the second query
                    // does not run while this one is still open.
                    content.Course= COURSEService.GetCourseById(courseId);

                    return content;
                }

                reader.Close();
                reader.Dispose();

                return null;
            }
        }
        /// <summary>
        /// Builds a backslash-separated path: course name, then the names of every topic linked to
        /// the problem in ascending LEVEL. With topics A (level 1) and B (level 2) in course Bio
        /// the result is "Bio\A\B\", trailing backslash included.
        /// </summary>
        public static string GetConIdNameByproID(int problemid) //把主题和问题进行关联
        {
            string commandText = "select COURSEID,NAME from content where contentid in ";

            commandText +=" (select distinct contentid from problemscontents where problemid = @problemid) ORDER BY LEVEL ASC";

            IDBHelper helper = DBUtil.GetInstance();
            string contentName = "";

            int courseid=0;
           
            DataTable dt = new DataTable();

            helper.Fill(dt, commandText, helper.MakeParameters("problemid", problemid));

            foreach (DataRow row in dt.Rows)
            {
                contentName = contentName + row[1].ToString() + "\\";

                // Each row overwrites the course id, so only the last row's course is used as the
                // prefix.
                courseid = Convert.ToInt32(row[0]);
            }

            // With no linked topics the result is an empty string; with names but a course id of 0
            // the bare topic names are returned without a course query.
            if (courseid != 0 && contentName!="")
            {
                contentName = COURSEService.GetCourseById(courseid).Name + "\\"+contentName;
            }

            return contentName;
        }
        public static int GetCourseID(int contentid)
        {
            string commandText = "select COURSEID from CONTENT where contentid = @contentid";

            int courseId = 0;

            IDBHelper helper = DBUtil.GetInstance();

            using (IDataReader reader = helper.ExecuteReader(commandText,
                helper.MakeParameters("CONTENTID", contentid)))
            {
                // A found row gives its course id; an unknown topic id gives -1.
                if (reader.Read())
                {
                    courseId = Convert.ToInt32(reader[0].ToString());

                    reader.Close();
                    reader.Dispose();

                    return courseId;
                }

                reader.Close();
                reader.Dispose();

                return -1;
            }
        }
        /// <summary>
        /// Ids of all topics in the course, nested ones included; an unknown course gives an empty
        /// list.
        /// </summary>
        public static List<int> GetIDsByCouID(int courseid)
        {
            string commandText = "select CONTENTID from CONTENT where COURSEID=@COURSEID";

            IDBHelper helper = DBUtil.GetInstance();

            List<int> contentIds = new List<int>();

            DataTable dt = new DataTable();

            helper.Fill(dt, commandText, helper.MakeParameters("COURSEID", courseid));

            foreach (DataRow row in dt.Rows)
                contentIds.Add(Convert.ToInt32(row[0]));

            return contentIds;
        }
        /// <summary>
        /// Returns only rows whose stored PARENTCONTENTID equals 0, that is, the top-level topics
        /// of the listed courses.
        /// </summary>
        public static List<CONTENT> GetContentsByCouID(string couIDs)
        {
            // ToIdList keeps only parsable integers. If none parse, no course matches and the list
            // comes back empty.
            string commandText = "select CONTENTID,NAME,DESCRIPTION, LASTUPDATED,PARENTCONTENTID,LEVEL,COURSEID  from CONTENT where courseid  in (" + ToIdList(couIDs) + ") and parentcontentid = 0";

            int courseId = 0;

            IDBHelper helper = DBUtil.GetInstance();

            List<CONTENT> contents = new List<CONTENT>();

            DataTable dt = new DataTable();

            helper.Fill(dt, commandText);

            foreach (DataRow row in dt.Rows)
            {
                CONTENT content = new CONTENT();

                content.ContentID = Convert.ToInt32(row[0]);

                content.Name = row[1].ToString();

                content.Description = DBUtil.DB2Value(row[2], "").ToString();

                content.Lastupdated = Convert.ToDateTime(row[3]);

                content.ParentContentId = Convert.ToInt32(DBUtil.DB2Value(row[4], 0));

                content.Level = Convert.ToInt32(row[5]);

                courseId = Convert.ToInt32(row[6]);

                content.Course = COURSEService.GetCourseById(courseId);

                contents.Add(content);
            }

            return contents;
        }
        public static string GetContentName(int contentid, int courseid)
        {
            string commandText = "select [name] from CONTENT " +
                                 "Where CONTENTID=@CONTENTID and COURSEID=@COURSEID";

            IDBHelper helper = DBUtil.GetInstance();

            string name = "";

            using (IDataReader reader = helper.ExecuteReader(commandText,
                helper.MakeInParam("COURSEID",courseid),
                helper.MakeInParam("CONTENTID", contentid)))
            {
                // Matches on both topic id and course id, so a topic id under another course gives
                // null.
                if (reader.Read())
                {
                    name = reader[0].ToString();

                    reader.Close();
                    reader.Dispose();

                    return name;
                }

                reader.Close();
                reader.Dispose();

                return null;
            }
        }
        //根据主题的id 获取主题名称
        public static string GetContentName(int contentid)
        {
            string commandText = "select [name] from CONTENT " +
                                 "Where CONTENTID=@contentid";

            IDBHelper helper = DBUtil.GetInstance();

            object o_name = helper.ExecuteScalar(commandText, helper.MakeInParam("contentid", contentid));

            // null when no topic has this id, as in the two-argument lookup.
            return o_name == null ? null : o_name.ToString();
        }
        /// <summary>
        /// content.Course must be set, since its CourseID is read; LEVEL and LASTUPDATED are not
        /// supplied, so the row gets whatever the table provides for them.
        /// </summary>
        public static int AddContent(CONTENT content)//插入各个主题信息 。
        {
            string commandText = "insert into CONTENT (COURSEID,NAME,DESCRIPTION,PARENTCONTENTID) "+
                                 "values (@COURSEID,@NAME,@DESCRIPTION,@PARENTCONTENTID)";

            IDBHelper helper = DBUtil.GetInstance();

            DbParameter[] dbParams = {helper.MakeInParam("COURSEID",content.Course.CourseID),
                                        helper.MakeInParam("NAME",content.Name),
                                        helper.MakeInParam("DESCRIPTION",DBUtil.Null2DB(content.Description)),
                                        helper.MakeInParam("PARENTCONTENTID",DBUtil.Zero2DB(content.ParentContentId)),
                                     };

            // 增加返回主键值的SQL语句

            commandText = commandText + " SELECT @@IDENTITY";
            // Appending SELECT @@IDENTITY makes ExecuteScalar return the key generated by the
            // insert, which becomes the new topic's id.
            int newId = Convert.ToInt32(helper.ExecuteScalar(commandText, dbParams));

            return newId;
        }
        //删除主题  调用SQL存储过程
        public static bool DelContent(int contentid)      /// 删除课程中的主题信息 
        {
            // The deletion is delegated to this stored procedure, called with the topic id.
            string commandText = "sp_drop_content";

            IDBHelper helper = DBUtil.GetInstance();

            int result = helper.ExecuteProcedure(commandText, helper.MakeInParam("contentid", contentid));

            // The helper is closed explicitly after the procedure call; no other method in this
            // class does so.
            helper.Close();

            // True whenever the call returns without throwing; the count in result is not
            // consulted.
            return true;
        }
        public static bool ModifyContent(CONTENT content)
        {
            // Only the name and timestamp change; course, parent, level and description keep their
            // values.
            string commandText = "update CONTENT set NAME=@NAME,LASTUPDATED=getdate()" + 
                                 " where CONTENTID=@CONTENTID";

            IDBHelper helper = DBUtil.GetInstance();

            DbParameter[] dbParams = {helper.MakeInParam("CONTENTID",content.ContentID),
                                        helper.MakeInParam("NAME", content.Name)
                                     };

            int result = helper.ExecuteNonQuery(commandText, dbParams);

            // False when no topic has the id.
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Splits on commas, trims each part and keeps only those that parse as integers, rejoining
        /// them in canonical form; for example " 4, x,07" becomes "4,7", and a list with no integer,
        /// null included, becomes DALUtil.NoIDs.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> parts = new List<string>();

            if (ids != null)
            {
                foreach (string part in ids.Split(','))
                {
                    int id;
                    // TryParse also accepts a leading sign and rejects values outside the int
                    // range, so "-5" is kept and an overlong number is dropped.
                    if (int.TryParse(part.Trim(), out id))
                        parts.Add(id.ToString());
                }
            }

            return parts.Count > 0 ? string.Join(",", parts.ToArray()) : DALUtil.NoIDs;
        }
        #endregion

    }
}
