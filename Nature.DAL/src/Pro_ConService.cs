/*
 * Reads and changes the PROBLEMSCONTENTS links between problems and content items, and counts
 * problems per content item or per course by joining CONTENT and COURSE. Each method gets the
 * helper from DBUtil.GetInstance() and keeps no state of its own. Single ids go in as parameters.
 * Lists of ids arrive as comma-separated strings and pass through ToIdList, which rebuilds them
 * from parsed numbers before they are placed in the SQL text. Several count methods turn any
 * failure into 0, and AddProblemContents logs failures through Logger and returns false.
 */
namespace Nature.DAL
{
    using Nature.DAL.Util;
    using Nature.Model;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;

    public class Pro_ConService
    {
        public static List<PROBLEMSCONTENTS> GetAllProblemContents()
        {
            string cmdText = "select PROBLEMID, CONTENTID from PROBLEMSCONTENTS";
            IDBHelper instance = DBUtil.GetInstance();
            List<PROBLEMSCONTENTS> list = new List<PROBLEMSCONTENTS>();
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText);
            foreach (DataRow row in dataTable.Rows)
            {
                PROBLEMSCONTENTS item = new PROBLEMSCONTENTS();
                // Both columns are parsed from their string form, so a database null, which prints
                // as an empty string, makes int.Parse throw.
                item.ProblemID = int.Parse(row[0].ToString());
                item.ContentID = int.Parse(row[1].ToString());
                list.Add(item);
            }
            return list;
        }

        public static PROBLEMSCONTENTS GetProblemContentsByProID(int proid)
        {
            // Rows are sorted by content level, highest first, and only the first row is read. A
            // problem linked to several contents therefore yields the link whose content has the
            // highest level. Returns null when the problem has no links.
            string cmdText = "select PROBLEMID,pc.CONTENTID from PROBLEMSCONTENTS pc inner join CONTENT c on pc.CONTENTID=c.CONTENTID where pc.Problemid = @problemid order by c.level desc ";
            IDBHelper instance = DBUtil.GetInstance();
            PROBLEMSCONTENTS problemscontents = new PROBLEMSCONTENTS();
            using (IDataReader reader = instance.ExecuteReader(cmdText, new DbParameter[] { instance.MakeInParam("problemid", proid) }))
            {
                if (reader.Read())
                {
                    problemscontents.ProblemID = int.Parse(reader[0].ToString());
                    problemscontents.ContentID = int.Parse(reader[1].ToString());
                    reader.Close();
                    return problemscontents;
                }
                reader.Close();
            }
            return null;
        }

        public static int GetTotalproblemsByContentID(int contentid)
        {
            IDBHelper instance = DBUtil.GetInstance();
            string cmdText = "select count(1) from PROBLEMSCONTENTS where contentid = @contentid";
            // Any failure, including a database error, is caught and reported as 0. Callers cannot
            // tell an error apart from a content item with no problems.
            try
            {
                return Convert.ToInt32(instance.ExecuteScalar(cmdText, new DbParameter[] { instance.MakeInParam("contentid", contentid) }));
            }
            catch
            {
                return 0;
            }
        }

        public static int GetTotalproblemsByCourseID(int courseid)
        {
            IDBHelper instance = DBUtil.GetInstance();
            // count(distinct problemid) counts a problem once even when it is linked to several
            // contents of the same course. For example, if problem 5 is linked to two contents of
            // course 1 and problem 6 to one, the result is 2.
            string cmdText = "select count(distinct problemid) from problemscontents where contentid in (select contentid from content where courseid = @courseid)";
            try
            {
                return Convert.ToInt32(instance.ExecuteScalar(cmdText, new DbParameter[] { instance.MakeInParam("courseid", courseid) }));
            }
            catch
            {
                return 0;
            }
        }

        public static int GetTotalproblemsByCourseIDs(string courseIDs)
        {
            IDBHelper instance = DBUtil.GetInstance();
            string cmdText = "select count(distinct problemid) from problemscontents where contentid in ";
            // The id string is rebuilt by ToIdList, so only whole numbers reach the SQL text. If
            // no ids survive, no course matches and the count is 0.
            cmdText = cmdText + "(select contentid from content where courseid in ( " + ToIdList(courseIDs) + " ))";
            try
            {
                return Convert.ToInt32(instance.ExecuteScalar(cmdText));
            }
            catch
            {
                return 0;
            }
        }

        public static Dictionary<int, int> GetTotalproblems(string problems)
        {
            string cmdText = "Select DISTINCT count(a.ProblemID),b.CONTENTID from problemscontents a,CONTENT b";
            cmdText = cmdText + " Where a.contentID = b.contentID and a.PROBLEMID IN (" + ToIdList(problems) + ") Group By b.CONTENTID";
            IDBHelper instance = DBUtil.GetInstance();
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText);
            foreach (DataRow row in dataTable.Rows)
            {
                // Rows are grouped by content id, so each key appears once and Dictionary.Add
                // never meets a duplicate. The key is the content id, and the value is how many of
                // the given problems link to that content.
                dictionary.Add(Convert.ToInt32(row[1].ToString()), Convert.ToInt32(row[0].ToString()));
            }
            return dictionary;
        }

        public static SortedList GetTotalproblemValues(string problems)
        {
            string cmdText = "select contentid, PROBLEMID FROM problemscontents WHERE PROBLEMID IN (" + ToIdList(problems) + ")";
            IDBHelper instance = DBUtil.GetInstance();
            // MySort never reports two keys as equal, so SortedList.Add accepts the same content
            // id more than once. Each link produces one entry, keyed by content id, with the
            // problem id as its value.
            SortedList list = new SortedList(new MySort());
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText);
            foreach (DataRow row in dataTable.Rows)
            {
                list.Add(Convert.ToInt32(row[0].ToString()), Convert.ToInt32(row[1].ToString()));
            }
            return list;
        }

        public static bool CourseContainsProblems(int courseid)
        {
            IDBHelper instance = DBUtil.GetInstance();
            string cmdText = "select count(*) from problemscontents as pc inner join content as c ";
            cmdText = cmdText + "on pc.contentid = c.contentid and c.[level]=0 and c.courseid = @courseID";
            // Only links to content at level 0 count. The method returns true when the course has
            // at least one such link.
            if (Convert.ToInt32(instance.ExecuteScalar(cmdText, new DbParameter[] { instance.MakeInParam("courseID", courseid) })) > 0)
            {
                return true;
            }
            return false;
        }

        public static bool AddProblemContents(int problemid, int conid)
        {
            try
            {
                IDBHelper instance = DBUtil.GetInstance();
                string procedureName = "sp_Update_ProblemsContents";
                DbParameter[] values = new DbParameter[] { instance.MakeInParam("PROBLEMID", problemid), instance.MakeInParam("CONTENTID", conid) };
                // The stored procedure receives the problem and content ids. A true result only
                // means it ran without throwing. An exception is logged with its message under
                // "Pro_ConService" and turned into false.
                instance.ExecuteProcedure(procedureName, values);
                return true;
            }
            catch (Exception exception)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "Pro_ConService", exception.Message);
                return false;
            }
        }

        public static bool DelProblemContents(int problemid, int conid)
        {
            string cmdText = "delete from PROBLEMSCONTENTS where PROBLEMID=@PROBLEMID and CONTENTID=@CONTENTID";
            IDBHelper instance = DBUtil.GetInstance();
            // Returns true when a link row matched both ids and was removed.
            if (instance.ExecuteNonQuery(cmdText, new DbParameter[] { instance.MakeInParam("PROBLEMID", problemid), instance.MakeInParam("CONTENTID", conid) }) > 0)
            {
                return true;
            }
            return false;
        }

        public static List<int> GetExistedProblemsInContent(string strProblemIDs, int contentID)
        {
            // A null or empty list becomes "0", which ToIdList passes through unchanged, so the IN
            // list is "0" rather than DALUtil.NoIDs. The result holds only those given ids that
            // are already linked to contentID.
            if (string.IsNullOrEmpty(strProblemIDs))
            {
                strProblemIDs = "0";
            }
            string cmdText = "select distinct problemid from ProblemsContents where contentid=@contentid and problemID in ( " + ToIdList(strProblemIDs) + ")";
            IDBHelper instance = DBUtil.GetInstance();
            List<int> list = new List<int>();
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText, new DbParameter[] { instance.MakeInParam("contentid", contentID) });
            foreach (DataRow row in dataTable.Rows)
            {
                list.Add(Convert.ToInt32(row["problemid"]));
            }
            return list;
        }

        public static List<int> GetNoProblemCourseIDs()
        {
            List<int> list = new List<int>();
            // Returns each course for which none of its contents appears in problemscontents. A
            // course with no content rows at all is included as well.
            string cmdText = "select courseid from course where courseid not in ( select courseid from content where exists ";
            cmdText = cmdText + "(select contentid from problemscontents where problemscontents.contentid=content.contentid))";
            IDBHelper instance = DBUtil.GetInstance();
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText);
            foreach (DataRow row in dataTable.Rows)
            {
                list.Add(Convert.ToInt32(row["courseid"]));
            }
            return list;
        }

        public static DataTable GetTotalProblemsByContentIDs(string contentIDs, int contentLevel)
        {
            string cmdText = "select pc.contentid,count(*) as TotalCount,sum(value) as TotalSum from problemscontents pc ";
            cmdText = cmdText + " inner join content ct on pc.contentid=ct.contentid ";
            // Only problems that have a problemsfeatures row with featureid 2 are counted.
            // TotalSum adds up the value column of those rows.
            cmdText = cmdText + " inner join problemsfeatures pf on pc.problemid=pf.problemid and featureid=2";
            cmdText = cmdText + " where ";
            // For a level below 3, the filter keeps contents at exactly that level plus childless
            // contents at a lower level. For example, level 2 keeps level-2 contents and childless
            // contents below level 2. From level 3 up, it keeps any content that is no other
            // content's parent. contentLevel is an int, so concatenating it adds only digits.
            if (contentLevel < 3)
            {
                cmdText = cmdText + "  (ct.level=" + contentLevel + "  or (ct.Level<" + contentLevel + "and ct.contentid not in (select parentcontentid from content)  ))";
            }
            else
            {
                cmdText = cmdText + "  ct.contentid not in (select parentcontentid from content) ";
            }
            // The problem set is every problem linked to any of the given contents. Each such
            // problem is then counted under every one of its own contents that passes the level
            // filter, not only under the given ones.
            cmdText = cmdText + " and pc.problemid in (select problemid from problemscontents where contentid in (" + ToIdList(contentIDs) + "))";
            cmdText = cmdText + " group by pc.contentid order by pc.contentid";
            IDBHelper instance = DBUtil.GetInstance();
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText);
            return dataTable;
        }

        public static DataTable StatProblemCountByCourseIDs(string courseIDs)
        {
            // Inner joins drop courses with no linked problems, so a requested course id can be
            // absent from the table rather than showing a count of 0. Each problem counts once per
            // course.
            string cmdText = "select c.courseid,c.[name],count(distinct problemid) as Count from ";
            cmdText = cmdText + "course c  inner join content ct ";
            cmdText = cmdText + "on c.courseid=ct.courseid inner join problemscontents pc on ";
            cmdText = cmdText + "pc.contentid=ct.contentid where c.courseid in ";
            cmdText = cmdText + "(" + ToIdList(courseIDs) + ") group by c.courseid,c.[name] order by c.courseid";
            IDBHelper instance = DBUtil.GetInstance();
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText);
            return dataTable;
        }

        /// <summary>
        /// Keeps each comma-separated piece that parses as a long after spaces and single quotes
        /// are trimmed from it. Other pieces are dropped without an error. For example, "3, '7',x"
        /// becomes "3,7". Input with no id, null or empty included, gives DALUtil.NoIDs.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(ids))
            {
                foreach (string part in ids.Split(','))
                {
                    long id;
                    if (long.TryParse(part.Trim(' ', '\''), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        list.Add(id.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            return list.Count > 0 ? string.Join(",", list) : DALUtil.NoIDs;
        }
    }


    /// <summary>
    /// Compare returns -1 for every pair, so no two keys are ever treated as equal. This is what
    /// lets GetTotalproblemValues add repeated content ids.
    /// </summary>
    public class MySort : IComparer
    {
        public int Compare(object x, object y)
        {
            return -1;
        }
    }
}
