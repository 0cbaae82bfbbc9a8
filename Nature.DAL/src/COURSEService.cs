/*
 * Reads and writes course records and their links to subjects, users, groups, content and problem
 * features. Most public static methods get an IDBHelper from DBUtil.GetInstance and run SQL with
 * named parameters, a stored procedure or a reader through it. Query methods map each row into a
 * COURSE, and DBUtil.DB2Value turns a NULL description into an empty string. In several queries a
 * link row whose course or subject id is -1 matches every course or subject. ModifyCourseXml
 * stores a course's content XML, then walks it with RefreshContentLevel to rewrite each content
 * row's parent and level. AdjustCourseRelationSubjects runs a change of subject sensitivity inside
 * a transaction on its helper, rebuilding syllabus rows, course-subject links and per-subject
 * feature values.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using System.Collections;

using System.Collections.Generic;
using Nature.DAL.Util;

using Nature.Model;
namespace Nature.DAL
{
    /// <summary>
    /// ЙІФмЃКЪ§ОнДІРэ
    /// </summary>
    public class COURSEService
    {

        /// <summary>
        /// ХаЖЯПЮГЬБрКХЪЧЗёДцдкЃЌTrue:ДцдкЁЂFalseЃКВЛДцдк
        /// </summary>
        /// <param name="courseCode">ПЮГЬБрКХ</param>
        /// <param name="courseID">ПЮГЬID 0:БэЪОЪЧШЋВПЪ§ОнЁЃИјУќжаРўдНЃЌВЛАќРЈЬэМгЕФтПіЕча¾Ьн</param>
        /// <returns>TrueЃКДцдкЁЂFalseЃКВЛДцдк</returns>
        public static bool CheckCourseCode(string courseCode, string courseID)
        {
            // Returns true when some course already uses the code. With an empty courseID every
            // row is checked; otherwise the course with that id is left out, so a course that is
            // being edited does not match itself.
            string sql = "select * from COURSE where courseCode = @courseCode";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            if (string.IsNullOrEmpty(courseID))
            {
                db.Fill(dt, sql, db.MakeParameters("courseCode", courseCode));
            }
            else
            {
                // A non-empty courseID must be numeric, because Convert.ToInt32 throws
                // FormatException otherwise and the exception leaves the method.
                sql += " and COURSEID <>@courseID";
                db.Fill(dt, sql, db.MakeInParam("courseCode", courseCode),
                    db.MakeInParam("courseID", Convert.ToInt32(courseID)));
            }
            
            // Any matching row counts, so a code already held by several rows also gives true.
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        public static int GetCourseBySubID(int subID)
        {
            // Counts the courses whose key subject is subID rather than listing them;
            // ExecuteScalar returns the single count, which is converted to int.
            string sql = "select count(courseID) from course where keySubjectID = @subID";
            IDBHelper db = DBUtil.GetInstance();
            int count = Convert.ToInt32(db.ExecuteScalar(sql, db.MakeInParam("subID", subID)));
            return count;
        }

        public static List<COURSE> GetAllCourses()
        {
            string sql = "Select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID,CreateID from COURSE";
            IDBHelper db = DBUtil.GetInstance();
            List<COURSE> courseList = new List<COURSE>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            COURSE course;
            // Each row becomes a COURSE. A NULL DESCRIPTION becomes an empty string, while a NULL
            // COURSEID or SUBJECTSENSITIVE makes Convert.ToInt32 throw.
            foreach (DataRow row in dt.Rows)
            {
                course = new COURSE();
                course.CourseID = Convert.ToInt32(row["COURSEID"]);
                course.Subjectsensitive = Convert.ToInt32(row["SUBJECTSENSITIVE"]);
                course.Name = row["NAME"].ToString();
                course.Description = DBUtil.DB2Value(row["DESCRIPTION"], "").ToString();
                courseList.Add(course);
            }
            return courseList;
        }
        public static List<COURSE> GetAllCourses(bool bLoadCONTENT)
        {
            // CONTENTHIERARCHY is added to the column list only when bLoadCONTENT is true. For
            // example, false gives "...KEYSUBJECTID,CreateID from COURSE".
            string sql = "Select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID" + (bLoadCONTENT?",CONTENTHIERARCHY":"") + ",CreateID from COURSE";
            IDBHelper db = DBUtil.GetInstance();
            List<COURSE> courseList = new List<COURSE>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            COURSE course;
            foreach (DataRow row in dt.Rows)
            {
                course = new COURSE();
                course.CourseID = Convert.ToInt32(row["COURSEID"]);
                course.Subjectsensitive = Convert.ToInt32(row["SUBJECTSENSITIVE"]);
                // The read is guarded by the same flag, because row["CONTENTHIERARCHY"] throws
                // ArgumentException when that column was not selected.
                if (bLoadCONTENT)
                {
                    course.Contenthieyarchy = row["CONTENTHIERARCHY"].ToString();
                }
                course.Name = row["NAME"].ToString();
                course.Description = DBUtil.DB2Value(row["DESCRIPTION"], "").ToString();
                courseList.Add(course);
            }
            return courseList;
        }
        /// <summary>
        /// гУааЗЈЫЕУїФГАрФГПЮФП
        /// </summary>
        public static List<COURSE> GetCoursesByUserID(int userID, int subID)
        {
            List<COURSE> list = new List<COURSE>();
            DataTable dt = new DataTable();
            IDBHelper db = DBUtil.GetInstance();
            string sql = "";
            // With subID 0 there is no subject filter. The user only has to reach the course,
            // either directly through CoursesUsers or through a GroupUser group that is linked in
            // CoursesGroups.
            if (subID == 0)
            {
                sql = "select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID,CourseCode from Course where courseid in ";
                // A CoursesUsers or CoursesGroups row with courseid -1 matches every course, so
                // such a row gives the user all courses. UNION merges both paths and drops
                // duplicates, and the outer IN returns each course once.
                sql+=" (Select distinct c.COURSEID from Course c,CoursesUsers cu where (c.Courseid = cu.Courseid or cu.courseid = -1) ";
                sql+=" and cu.UserID = @userID ";
                sql+=" union ";
                sql+=" Select distinct c.COURSEID from Course c,GroupUser gu,CoursesGroups cg where ";
                sql+=" ((c.Courseid = cg.Courseid or cg.courseid = -1) and (gu.Groupid =cg.Groupid) and (gu.Userid = @userID)))";
                db.Fill(dt, sql, db.MakeParameters("userID", userID));
            }
            else
            {
                sql = "select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID,CourseCode from Course where  ";
                // Adds a subject filter: the course must be linked to subID in CoursesSubjects, or
                // have a SubjectID -1 link, which matches any subject.
                sql += "CourseID IN (Select CourseID From CoursesSubjects where SubjectID =@subID or SubjectID=-1) and courseid in ";
                sql += " (Select distinct c.COURSEID from Course c,CoursesUsers cu where (c.Courseid = cu.Courseid or cu.courseid = -1) ";
                sql += " and cu.UserID = @userID ";
                sql += " union ";
                sql += " Select distinct c.COURSEID from Course c,GroupUser gu,CoursesGroups cg where ";
                sql += " ((c.Courseid = cg.Courseid or cg.courseid = -1) and (gu.Groupid =cg.Groupid) and (gu.Userid = @userID)))";
                db.Fill(dt, sql, db.MakeInParam("subID", subID), db.MakeInParam("userID", userID));
            }
            // Columns are read by position in SELECT order (0 id, 1 sensitivity, 2 name, 3
            // description, 5 code), and KeySubjectID is read by name. Reordering the SELECT list
            // means updating these reads too.
            foreach (DataRow row in dt.Rows)
            {
                COURSE course = new COURSE();
                course.CourseID = Convert.ToInt32(row[0]);
                course.Subjectsensitive = Convert.ToInt32(row[1]);
                course.Name = row[2].ToString();
                course.Description = DBUtil.DB2Value(row[3], "").ToString();
                course.CourseCode = row[5].ToString();
                course.KeySubjectID = Convert.ToInt32(row["KeySubjectID"]);
                list.Add(course);
            }
            return list;
        }

        /// <summary>
        /// гУааЗЈЦєгУ, ЛёШЁгУЛЇЫљзщЕФПЮГЬ
        /// </summary>
        public static List<COURSE> GetCoursesByUserID(int userID)
        {
            // subID 0 selects the unfiltered branch of the two-argument overload.
            return COURSEService.GetCoursesByUserID(userID, 0);
        }

        /// <summary>
        /// гУааЗЈЫЕУїФГАрФГПЮФП
        /// </summary>
        public static List<int> GetGroupCoursesByUserID(int userID)
        {
            // Covers only the group path: courses linked to any group the user belongs to, with a
            // courseid -1 link matching every course. DISTINCT returns each id once even when
            // several groups grant it.
            string sql = "Select distinct c.COURSEID from Course c,GroupUser gu,CoursesGroups cg ";
            sql += " where ((c.Courseid = cg.Courseid or cg.courseid = -1) and (gu.Groupid =cg.Groupid) and (gu.Userid = @userID))";
            IDBHelper db = DBUtil.GetInstance();
            List<int> aList = new List<int>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql, db.MakeInParam("userID", userID));
            foreach (DataRow row in dt.Rows)
            {
                aList.Add(Convert.ToInt32(row[0]));
            }
            return aList;
        }

        public static List<COURSE> GetCoursesBySubID(int subID)
        {
            string sql = "";
            DataTable dt = new DataTable();
            IDBHelper db = DBUtil.GetInstance();
            // subID 0 returns every course; otherwise only courses linked to that subject or to
            // subject -1 are returned.
            if (subID == 0)
            {
                sql = "Select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID,CreateID from Course";
                db.Fill(dt, sql);
            }
            else
            {
                sql = "Select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID,CreateID from Course where CourseID IN (Select CourseID From CoursesSubjects where SubjectID =@subid or SubjectID=-1)";
                db.Fill(dt, sql, db.MakeInParam("subid", subID));
            }
            List<COURSE> list = new List<COURSE>();
            foreach (DataRow row in dt.Rows)
            {
                COURSE course = new COURSE();
                course.CourseID = Convert.ToInt32(row[0]);
                course.Subjectsensitive = Convert.ToInt32(row[1]);
                course.Name = row[2].ToString();
                course.Description = DBUtil.DB2Value(row[3], "").ToString();
                course.KeySubjectID = Convert.ToInt32(row[4]);
                // A NULL CreateID maps to 0, while KEYSUBJECTID at index 4 must be non-null for
                // Convert.ToInt32.
                course.CreateID = Convert.ToInt32(DBUtil.DB2Value(row[5], 0));
                list.Add(course);
            }
            return list;
        }

        /// <param name="courseIDs">вбО­ДцдкЕФПЮГЬ</param> 
        public static List<COURSE> GetCoursesBySubID(int subID, string courseIDs)
        {
            string sql = "";
            DataTable dt = new DataTable();
            IDBHelper db = DBUtil.GetInstance();
            // ToIdList keeps only the parts that parse as integers, so "4, 9,abc" becomes "4,9".
            // Input with no integer part becomes "", and the checks below then add no NOT IN
            // clause.
            courseIDs = string.IsNullOrEmpty(courseIDs) ? courseIDs : ToIdList(courseIDs);
            if (subID == 0)
            {
                sql = "Select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID from Course ";
                if (!string.IsNullOrEmpty(courseIDs))
                {
                    // Courses whose ids are in the rebuilt list are left out of the result.
                    sql += " where CourseID not in (" + courseIDs + ")";
                }
                db.Fill(dt, sql);
            }
            else
            {
                sql = "Select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID from Course ";
                sql += " where CourseID IN (Select CourseID From CoursesSubjects where SubjectID =@subid or SubjectID=-1) ";
                if (!string.IsNullOrEmpty(courseIDs))
                {
                    sql += " and CourseID not in (" + courseIDs + ")";
                }
                db.Fill(dt, sql, db.MakeInParam("subid", subID));
            }
            List<COURSE> list = new List<COURSE>();
            foreach (DataRow row in dt.Rows)
            {
                COURSE course = new COURSE();
                course.CourseID = Convert.ToInt32(row[0]);
                course.Subjectsensitive = Convert.ToInt32(row[1]);
                course.Name = row[2].ToString();
                course.Description = DBUtil.DB2Value(row[3], "").ToString();
                course.KeySubjectID = Convert.ToInt32(row[4]);
                list.Add(course);
            }
            return list;
        }
        public static List<COURSE> GetCoursesBySubID(int subID, int groupID)
        {
              string sql = "";
            DataTable dt = new DataTable();
            IDBHelper db = DBUtil.GetInstance();
            if (subID == 0)
            {
                sql = "Select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID from Course ";
                // Leaves out courses already linked to groupID in CoursesGroups; with subID 0 no
                // subject filter applies.
                sql += " where CourseID not in (select CourseID from CoursesGroups where GroupID = @groupID)";
                db.Fill(dt, sql, db.MakeParameters("groupID", groupID));
            }
            else
            {
                sql = "Select COURSEID,SUBJECTSENSITIVE,NAME,DESCRIPTION,KEYSUBJECTID from Course where CourseID IN (Select CourseID From CoursesSubjects where SubjectID =@subid or SubjectID=-1)";
                // Both filters combine: the course must be linked to subID or to -1, and not yet
                // linked to the group.
                sql += " and CourseID not in (select CourseID from CoursesGroups where GroupID = @groupID)";
                db.Fill(dt, sql, db.MakeInParam("subid", subID),db.MakeInParam("groupID",groupID));
            }
            List<COURSE> list = new List<COURSE>();
            foreach (DataRow row in dt.Rows)
            {
                COURSE course = new COURSE();
                course.CourseID = Convert.ToInt32(row[0]);
                course.Subjectsensitive = Convert.ToInt32(row[1]);
                course.Name = row[2].ToString();
                course.Description = DBUtil.DB2Value(row[3], "").ToString();
                course.KeySubjectID = Convert.ToInt32(row[4]);
                list.Add(course);
            }
            return list;
        }

        public static string GetCourseNameByContentID(int conid)
        {
            // The subquery finds the course that owns the content. An unknown content id gives no
            // row, and the method then returns null rather than the empty string result starts
            // with.
            string sql = "select [name] from course where courseid = (select courseid from content where contentid =@conid)";
            string result = "";
            IDBHelper db = DBUtil.GetInstance();
            System.Data.IDataReader dr = db.ExecuteReader(sql, db.MakeInParam("conid", conid));
            try
            {
                if (dr.Read())
                {
                    result = dr[0].ToString();
                    dr.Close();
                    dr.Dispose();
                    return result;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
            finally
            {
                // The finally block releases the reader also when Read or a column read throws
                // before the explicit Close.
                if (dr != null)
                    dr.Dispose();
            }
        }

        public static COURSE GetCourseById(int courseid)
        {
            // Columns are read below by index, so their order here fixes what dr[0] to dr[6] mean.
            String sql = "select COURSEID,SUBJECTSENSITIVE, CONTENTHIERARCHY,NAME,DESCRIPTION,LASTUPDATED,KEYSUBJECTID from COURSE where COURSEID=@COURSEID";
            IDBHelper db = DBUtil.GetInstance();
            System.Data.IDataReader dr = db.ExecuteReader(sql, db.MakeInParam("COURSEID", courseid));
            try
            {
                // Returns null for an unknown id.
                if (dr.Read())
                {
                    COURSE course = new COURSE();
                    course.CourseID = Convert.ToInt32(dr[0]);
                    course.Subjectsensitive = Convert.ToInt32(dr[1]);
                    course.Contenthieyarchy = dr[2].ToString();
                    course.Name = dr[3].ToString();
                    course.Description = DBUtil.DB2Value(dr[4], "").ToString();
                    // LASTUPDATED is set by ModifyCourse but not by AddCourse, so a newly added
                    // course row may hold NULL here, read as DateTime.MinValue.
                    course.Lastupdated = Convert.ToDateTime(DBUtil.DB2Value(dr[5], DateTime.MinValue));
                    // KEYSUBJECTID must be non-null, because Convert.ToInt32 throws on DBNull; the
                    // finally block still disposes the reader in that case.
                    course.KeySubjectID = Convert.ToInt32(dr[6]);
                    dr.Close();
                    dr.Dispose();
                    return course;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
            finally
            {
                if (dr != null)
                    dr.Dispose();
            }
        }

        /// <summary>
        /// ИјгкИќаТПЮГЬНсЙЙЪ§ОнЕФнЃїДЅЗЂвГУц
        /// </summary>
        public static string GetContentHierarchy(int courseid)
        {
            // Returns the stored XML text. A NULL column gives "" because DBNull.ToString returns
            // an empty string, and an unknown course gives null.
            String sql = "select CONTENTHIERARCHY from COURSE where COURSEID=@COURSEID";
            string String_Xml = null;
            IDBHelper db = DBUtil.GetInstance();
            System.Data.IDataReader dr = db.ExecuteReader(sql, db.MakeInParam("COURSEID", courseid));
            try
            {
                if (dr.Read())
                {
                    String_Xml = dr[0].ToString();
                    dr.Close();
                    dr.Dispose();
                    return String_Xml;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
            finally
            {
                if (dr != null)
                    dr.Dispose();
            }
        }

        /// <summary>
        /// ХаЖЯПЮГЬУћГЦЪЧЗёДцдк
        /// </summary>
        public static bool CheckCourseNameExist(string name, string id)
        {
            // Follows the same rule as CheckCourseCode, applied to NAME: a non-empty id leaves
            // that course out and must be numeric.
            string sql = "select * from COURSE where NAME = @name";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            if (string.IsNullOrEmpty(id))
            {
                db.Fill(dt, sql, db.MakeInParam("name", name));
            }
            else
            {
                sql += " and COURSEID <>@ID";
                db.Fill(dt, sql, db.MakeInParam("name", name), db.MakeInParam("ID", Convert.ToInt32(id)));
            }
       
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ШыПтвЛИіПЮГЬ
        /// </summary>
        public static int AddCourse(COURSE course)
        {
            // Created is filled from the database clock through getdate() rather than from the
            // COURSE object.
            string sql = "insert into COURSE (KEYSUBJECTID,SUBJECTSENSITIVE,MULTISUBJECT,CONTENTHIERARCHY,NAME,DESCRIPTION,CourseCode,CreateID,Created) values (@KEYSUBJECTID,@SUBJECTSENSITIVE,@MULTISUBJECT,@CONTENTHIERARCHY,@NAME,@DESCRIPTION,@CourseCode,@CreateID,getdate())";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] pArray = { db.MakeInParam("KEYSUBJECTID", course.KeySubjectID),
                                  db.MakeInParam("SUBJECTSENSITIVE", course.Subjectsensitive),
                                  db.MakeInParam("MULTISUBJECT", course.Multisubject),
                                  db.MakeInParam("CONTENTHIERARCHY", course.Contenthieyarchy),
                                  db.MakeInParam("NAME", course.Name),
                                  db.MakeInParam("DESCRIPTION", DBUtil.Null2DB(course.Description)),
                                  db.MakeInParam("CreateID", DBUtil.Null2DB(course.CreateID)),
                                  db.MakeInParam("CourseCode", DBUtil.Null2DB(course.CourseCode)) 
                                 };
            // Appending SELECT @@IDENTITY makes the same batch return the identity value the
            // insert generated. ExecuteScalar reads that first column of the first row, and
            // Convert.ToInt32 turns it into the new COURSEID.
            sql += " SELECT @@IDENTITY";
            int newCourseID = Convert.ToInt32(db.ExecuteScalar(sql, pArray));
            return newCourseID;
        }

        /// <summary>
        /// ЩОГ§ЗЈЙцЛђепЪЧПЮГЬ
        /// </summary>
        public static bool DelCourse(int courseid)
        {
            try
            {
                // Deletion is left to the stored procedure. The method returns true whenever the
                // call completes, whatever count it reports; any exception is logged with its
                // message and turned into false.
                string procedure = "sp_drop_course";
                IDBHelper db = DBUtil.GetInstance();
                int count = db.ExecuteProcedure(procedure, db.MakeInParam("courseid", courseid));
                return true;
            }
            catch (Exception ex)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "COURSEService", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// аоИФвЛИіПЮГЬ
        /// </summary>
        public static bool ModifyCourse(COURSE course)
        {
            // Updates the editable fields and stamps LASTUPDATED. CONTENTHIERARCHY, CreateID and
            // Created are not touched here; ModifyCourseXml writes the hierarchy.
            string sql = "update COURSE set KEYSUBJECTID=@KEYSUBJECTID,SUBJECTSENSITIVE=@SUBJECTSENSITIVE,MULTISUBJECT=@MULTISUBJECT,NAME=@NAME,DESCRIPTION=@DESCRIPTION,courseCode = @courseCode,LASTUPDATED=getdate() where COURSEID=@COURSEID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] pArray = { db.MakeInParam("COURSEID", course.CourseID),
                                  db.MakeInParam("KEYSUBJECTID", course.KeySubjectID),
                                  db.MakeInParam("SUBJECTSENSITIVE", course.Subjectsensitive),
                                  db.MakeInParam("MULTISUBJECT", course.Multisubject),            
                                  db.MakeInParam("courseCode", course.CourseCode),
                                  db.MakeInParam("NAME", course.Name),            
                                  db.MakeInParam("DESCRIPTION", DBUtil.Null2DB(course.Description)) };
            int count=db.ExecuteNonQuery(sql, pArray);
            // False means no row matched COURSEID, for example when the course no longer exists.
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// аоИФвЛИіПЮГЬНсЙЙXML
        /// </summary>
        public static bool ModifyCourseXml(int courseid, string newXml)
        {
            // The XML is stored first, and the content tree is refreshed only when the update
            // matched a course.
            string sql = "update COURSE set CONTENTHIERARCHY=@CONTENTHIERARCHY where COURSEID=@COURSEID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] pArray = { db.MakeInParam("CONTENTHIERARCHY", newXml), db.MakeInParam("COURSEID", courseid) };
            int count = db.ExecuteNonQuery(sql, pArray);
            if (count > 0)
            {
                bool result = true;
                XmlDocument doc = new XmlDocument();
                // LoadXml throws XmlException on malformed text. By then the UPDATE above has
                // already run, and the exception leaves the method.
                doc.LoadXml(newXml);
                XmlNode nod = doc.DocumentElement;

                // Each direct child of the root is a top-level content item and starts with parent
                // 0 and level 0. The root element itself is not written to CONTENT.
                foreach (XmlNode chnod in nod.ChildNodes)
                {
                    // &= does not short-circuit, so later nodes are still updated after one update
                    // fails. The result is true only when every update matched a row.
                    result &= RefreshContentLevel(chnod, 0, 0);
                }
                return result;
            }
            else
                return false;

        }

        /// <summary>
        /// Sets this node's content row to the given parent and level, then recurses into its
        /// children with this node's ID as their parent and level + 1. Example: &lt;r&gt;&lt;n
        /// ID="5"&gt;&lt;n ID="7"/&gt;&lt;/n&gt;&lt;/r&gt; gives content 5 parent 0 level 0, and
        /// content 7 parent 5 level 1.
        /// </summary>
        private static bool RefreshContentLevel(XmlNode node, int parentid, int iLevel)
        {
            bool result = false;
            // Every node below the root, at any depth, must be an element with an integer ID
            // attribute. Text and comment nodes have null Attributes, and a missing attribute
            // makes GetNamedItem return null; either case throws here.
            int contentid = Convert.ToInt32(node.Attributes.GetNamedItem("ID").Value);

            string sql = "update CONTENT set PARENTCONTENTID=@PARENTCONTENTID,LEVEL=@LEVEL where CONTENTID=@CONTENTID";
            IDBHelper db = DBUtil.GetInstance();
            DbParameter[] pArray = { db.MakeInParam("PARENTCONTENTID", parentid), db.MakeInParam("LEVEL", iLevel), db.MakeInParam("CONTENTID", contentid) };
            int count = db.ExecuteNonQuery(sql, pArray);
            // A node succeeds only when its row exists, and its children's results are ANDed into
            // it.
            result = (count > 0);
            foreach (XmlNode csubnod in node.ChildNodes)
            {
                result &= RefreshContentLevel(csubnod, contentid, iLevel + 1);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds a comma-separated id list from the integer parts only, trimming spaces and
        /// dropping anything else. The invariant culture keeps the output as plain digits. Example:
        /// " 3,x, 12" gives "3,12", and input with no integer part gives "".
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> idList = new List<string>();
            foreach (string part in ids.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    idList.Add(id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            return string.Join(",", idList.ToArray());
        }

        /// <summary>
        /// зљБйEИФЙиСЊПЮФП
        /// </summary>
        /// <param name="courseid">ВйзїПЮГЬ</param>
        /// <param name="oldSubjectSensitive">ЕБЧАЙиСЊаджЪ        </param>
        /// <param name="newSubjectSensitive">аТЙиСЊаджЪ</param>
        /// <param name="oldKeySubjectID">ЕБЧАШЋСЊЕФПЮФПID</param>
        /// <param name="relationSubjectsStr">аТЙиСЊПЮФПIDжЎМфгУЖЖКХСЌНгЕФзжЗћДЎ</param>
        public static bool AdjustCourseRelationSubjects(int courseid, int oldSubjectSensitive, int newSubjectSensitive ,int oldKeySubjectID,string relationSubjectsStr)
        {
            // Handles three changes of subject sensitivity: 0 to 1, 1 to 0 and 1 to 1. Any other
            // pair runs no branch but still commits and returns true.
            string sql = "";
            IDBHelper db = DBUtil.GetInstance();

            // Statements run through db below are committed or rolled back together. Any
            // exception, such as a non-numeric entry in relationSubjectsStr, logs the stack trace,
            // rolls back and returns false.
            db.BeginTransaction();
            try
            {
                // 0 to 1: the course moves from the single -1 subject to the subjects listed in
                // relationSubjectsStr.
                if (oldSubjectSensitive == 0 && newSubjectSensitive == 1)
                {
                    ArrayList alist = new ArrayList();
                    string[] subs = relationSubjectsStr.Split(',');
                    bool bresult = false;
                    // For each content of the course, its time is read and kept at the same index
                    // in alist before that content's syllabus rows are deleted, so the rebuilt
                    // rows can reuse it. A null time is kept as 0.
                    List<int> ils = CONTENTService.GetIDsByCouID(courseid);
                    for (int i = 0; i < ils.Count; i++)
                    {
                        object time = SYSLLABUSService.GetTime(ils[i]);
                        float floattime = 0;
                        if (time != null)
                        {
                            floattime = float.Parse(SYSLLABUSService.GetTime(ils[i]));
                        }
                        alist.Add(floattime);
                        bresult = SYSLLABUSService.DelSyllabusByConID(ils[i]);
                    }

                    // Creates one syllabus row per content and subject, with the kept time as
                    // default weight and requirement 0. Contents 10 and 11 with "2,3" give four
                    // rows: 10/2, 10/3, 11/2 and 11/3.
                    for (int i = 0; i < ils.Count; i++)
                    {
                        for (int j = 0; j < subs.Length; j++)
                        {
                            SYSLLABUS syllabus = new SYSLLABUS();
                            SUBJECT subject = new SUBJECT();
                            CONTENT content = new CONTENT();
                            content.ContentID = ils[i] ;
                            subject.SubjectID = Convert.ToInt32(subs[j]);
                            syllabus.Content = content;
                            syllabus.Subject = subject;
                            syllabus.Defaultweight = float.Parse(alist[i].ToString());
                            syllabus.Requirement = 0;
                            bresult = SYSLLABUSService.AddSyllabus(syllabus);
                        }
                    }
                    // The course-subject links are replaced by exactly the listed subjects.
                    bool bresult1 = Cour_SubService.DelCourseSubjectsByCouID(courseid);
                    for (int i = 0; i < subs.Length; i++)
                    {
                        bresult = Cour_SubService.AddCourseSubjects(courseid, Convert.ToInt32(subs[i]));
                    }
                    // Copies each value stored under subject -1, for subject-sensitive features of
                    // the course's problems, to every listed subject. This must run before the
                    // delete below, which removes those -1 source rows.
                    sql = "insert into problemsfeatures (problemid,featureid,subjectid,value)\n\r select distinct pf.problemid,f.featureid ,s.subjectid,pf.value\n\r from problemsfeatures pf,problemscontents pc ,content ct ,course co,subject s,feature f\n\r where pf.problemid=pc.problemid and f.featureid=pf.featureid\n\r and pc.contentid=ct.contentid and ct.courseid=co.courseid\n\r and co.courseid=@courseid and f.subjectsensitive=1 and pf.subjectid=-1 and s.subjectid in ("
                                + ToIdList(relationSubjectsStr) + ")";

                    db.ExecuteNonQuery(sql, db.MakeInParam("courseid", courseid));
                    // Then removes the -1 rows of subject-sensitive features for this course's
                    // problems, leaving only the per-subject copies.
                    sql = " delete from problemsfeatures \n\r from problemsfeatures inner join problemscontents pc on problemsfeatures.problemid=pc.problemid\n\r inner join content ct on pc.contentid=ct.contentid inner join course co on ct.courseid=co.courseid\n\r inner join feature f on f.featureid= problemsfeatures.featureid\n\r where co.courseid=@courseid and f.subjectsensitive=1 and problemsfeatures.subjectid = -1";
                    db.ExecuteNonQuery(sql, db.MakeInParam("courseid", courseid));
                }
                
                // 1 to 0: the course collapses back to the single subject -1.
                if (oldSubjectSensitive == 1 && newSubjectSensitive == 0)
                {
                    ArrayList alist = new ArrayList();
                    bool bresult = false; 
                    bool bresult1 = false;
                    List<int> ils = CONTENTService.GetIDsByCouID(courseid);
                    for (int i = 0; i < ils.Count; i++)
                    {
                        object time = SYSLLABUSService.GetTime(ils[i]);
                        float floattime = 0;
                        if (time != null)
                        {
                            floattime = float.Parse(SYSLLABUSService.GetTime(ils[i]));
                        }
                        alist.Add(floattime);
                        bresult = SYSLLABUSService.DelSyllabusByConID(ils[i]);
                    }

                    // Creates one syllabus row per content under subject -1, with the kept weight.
                    for (int i = 0; i < ils.Count; i++)
                    {
                            SYSLLABUS syllabus = new SYSLLABUS();
                            SUBJECT subject = new SUBJECT();
                            CONTENT content = new CONTENT();
                            content.ContentID =  ils[i] ;
                            subject.SubjectID = -1;
                            syllabus.Content = content;
                            syllabus.Subject = subject;
                            syllabus.Defaultweight = float.Parse(alist[i].ToString());
                            syllabus.Requirement = 0;
                            bresult1 = SYSLLABUSService.AddSyllabus(syllabus);
                    }

                    bool bresult2 = Cour_SubService.DelCourseSubjectsByCouID(courseid);
                    // The links become a single -1 entry.
                    bool bresult3 = Cour_SubService.AddCourseSubjects(courseid, -1);
                    // Values of subject-sensitive features stored under oldKeySubjectID become the
                    // -1 values; values held for other subjects are not carried over.
                    sql = "insert into problemsfeatures (problemid,featureid,subjectid,value)\n\r select distinct pf.problemid,f.featureid ,-1,pf.value\n\r from problemsfeatures pf,problemscontents pc ,content ct ,course co,feature f\n\r where pf.problemid=pc.problemid and f.featureid=pf.featureid \n\r and pc.contentid=ct.contentid and ct.courseid=co.courseid\n\r and co.courseid=@courseid and f.subjectsensitive=1 and pf.subjectid=@keysubjectid";

                    db.ExecuteNonQuery(sql, db.MakeInParam("courseid", courseid), db.MakeInParam("keysubjectid", oldKeySubjectID));
                    // Then every non -1 row of those features for this course's problems is
                    // removed. This must follow the copy, which reads the oldKeySubjectID rows.
                    sql = "delete from problemsfeatures\n\r from problemsfeatures inner join problemscontents pc on problemsfeatures.problemid=pc.problemid\n\r inner join content ct on pc.contentid=ct.contentid inner join course co on ct.courseid=co.courseid\n\r inner join feature f on f.featureid= problemsfeatures.featureid\n\r where co.courseid=@courseid and f.subjectsensitive=1 and problemsfeatures.subjectid <>-1";

                    db.ExecuteNonQuery(sql, db.MakeInParam("courseid", courseid));
                }
                
                // 1 to 1: the syllabus is rebuilt for the new list as in the 0 to 1 branch, and
                // feature values change only for subjects that were added or removed.
                if (oldSubjectSensitive == 1 && newSubjectSensitive == 1)
                {
                    ArrayList alist = new ArrayList();
                    string[] subs = relationSubjectsStr.Split(',');
                    bool bresult = false;
                    List<int> ils = CONTENTService.GetIDsByCouID(courseid);
                    for (int i = 0; i < ils.Count; i++)
                    {
                        object time = SYSLLABUSService.GetTime(ils[i]);
                        float floattime = 0;
                        if (time != null)
                        {
                            floattime = float.Parse(SYSLLABUSService.GetTime(ils[i]));
                        }
                        alist.Add(floattime);
                        bresult = SYSLLABUSService.DelSyllabusByConID(ils[i]);
                    }
                    for (int i = 0; i < ils.Count; i++)
                    {
                        for (int j = 0; j < subs.Length; j++)
                        {
                            SYSLLABUS syllabus = new SYSLLABUS();
                            SUBJECT subject = new SUBJECT();
                            CONTENT content = new CONTENT();
                            content.ContentID =  ils[i];
                            subject.SubjectID = Convert.ToInt32(subs[j]);
                            syllabus.Content = content;
                            syllabus.Subject = subject;
                            syllabus.Defaultweight = float.Parse(alist[i].ToString());
                            syllabus.Requirement = 0;
                            bresult = SYSLLABUSService.AddSyllabus(syllabus);
                        }
                    }
                    List<string> slist = new List<string>();
                    // The current links are read before DelCourseSubjectsByCouID removes them,
                    // because the comparison below needs the old list.
                    sql = "select subjectid from CoursesSubjects where CourseID=@courseid";
                    DataTable dt = new DataTable();
                    
                    db.Fill(dt, sql, db.MakeInParam("courseid", courseid));
                    foreach (DataRow row in dt.Rows)
                    {
                        slist.Add(Convert.ToString(row[0]));
                    }
                    bool bresult1 = Cour_SubService.DelCourseSubjectsByCouID(courseid);
                    for (int i = 0; i < subs.Length; i++)
                    {
                        bresult = Cour_SubService.AddCourseSubjects(courseid, Convert.ToInt32(subs[i]));
                    }
                    // dataoutslist1 collects subjects that are in the new list but not the old
                    // one; dataoutslist2 keeps old ones missing from the new list. Both are
                    // compared as strings. Example: old {2,3} and new "3,4" give added {4} and
                    // removed {2}.
                    List<string> dataoutslist1 = new List<string>();
                    List<string> dataoutslist2 = new List<string>(slist);
                    foreach (string si in subs)
                    {
                        string subsitem = si;
                        if (!slist.Contains(subsitem))
                        {
                            dataoutslist1.Add(subsitem);
                        }
                    }
                    foreach (string si in subs)
                    {
                        string subsitem = si;
                        if (dataoutslist2.Contains(subsitem))
                        {
                            dataoutslist2.Remove(subsitem);
                        }
                    }
                    if (dataoutslist1.Count > 0)
                    {
                        // Added subjects receive copies of the -1 values of subject-sensitive
                        // features for the course's problems.
                        sql = "insert into problemsfeatures (problemid,featureid,subjectid,value)\n\r select distinct pf.problemid,f.featureid ,s.subjectid,pf.value\n\r from problemsfeatures pf,problemscontents pc ,content ct ,course co,subject s,feature f\n\r where pf.problemid=pc.problemid and f.featureid=pf.featureid\n\r and pc.contentid=ct.contentid and ct.courseid=co.courseid\n\r and co.courseid=@courseid and f.subjectsensitive=1 and pf.subjectid=-1 and s.subjectid in ("
                                    + string.Join(",", dataoutslist1.ToArray()) + ")";
                        db.ExecuteNonQuery(sql, db.MakeInParam("courseid", courseid));
                    }
                    if (dataoutslist2.Count > 0)
                    {
                        // Rows held under removed subjects are deleted for those features.
                        sql = " delete from problemsfeatures \n\r from problemsfeatures inner join problemscontents pc on problemsfeatures.problemid=pc.problemid\n\r inner join content ct on pc.contentid=ct.contentid inner join course co on ct.courseid=co.courseid\n\r inner join feature f on f.featureid= problemsfeatures.featureid\n\r where co.courseid=@courseid and f.subjectsensitive=1 and problemsfeatures.subjectid in (" + string.Join(",", dataoutslist2.ToArray()) + ")";

                        db.ExecuteNonQuery(sql, db.MakeInParam("courseid", courseid));
                    }

                }
                // Reached only when no step threw; the commit does not depend on the boolean
                // values the service calls returned.
                db.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "COURSEService.AdjustCourseRelationSubjects",ex.StackTrace);
                db.RollbackTransaction();
                return false;
            }
        }

        public static bool InsertFeatureDefaltValues(int courseid, int featureid, float defaultValue)
        {
            try
            {
                // Inserts one row per distinct problem of the course's content and per subject
                // linked to the course, each with featureid and defaultValue; 3 problems and
                // subjects 2 and 5 give 6 rows. DISTINCT stops a problem that is linked to several
                // contents from being inserted twice per subject.
                string sql = "insert into PROBLEMSFEATURES (ProblemID,FeatureID,SubjectID,Value)\n\rselect distinct pc.ProblemID,@featureid,cs.SubjectID,@defaultvalue \n\rfrom problemscontents pc ,content ct ,course co,coursessubjects cs\n\rwhere pc.contentid=ct.contentid and ct.courseid=co.courseid\n\rand cs.courseid=co.courseid and co.courseid=@courseid";
                IDBHelper db = DBUtil.GetInstance();
                db.ExecuteNonQuery(sql, db.MakeInParam("courseid", courseid), db.MakeInParam("featureid", featureid), db.MakeInParam("defaultvalue", defaultValue));
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is reported only as false.
                return false;
            }
        }


        public static bool DeleteFeatureValues(int courseid, int featureid)
        {

            try
            {
                // Removes the feature's values for every problem of the course, but only when the
                // feature's system flag is not 1. For a system feature nothing is deleted, and the
                // method still returns true.
                string sql = "delete from problemsfeatures from problemsfeatures pf,problemscontents pc,content c , feature f\n\r where pf.problemid=pc.problemid and pc.contentid=c.contentid and c.courseid=@courseid and f.featureid=pf.featureid and f.system<>1 and pf.featureid=@featureid";
                IDBHelper db = DBUtil.GetInstance();

                db.ExecuteNonQuery(sql, db.MakeInParam("courseid", courseid), db.MakeInParam("featureid", featureid));
                return true;
            }
            catch (Exception ex)
            {
                // As with the insert above, a failure shows up only as false.
                return false;
            }
        }


    }
}
