/*
 * Reads and writes exercise problems and their links to contents, courses, feature values and
 * problem groups through SQL text run on an IDBHelper from DBUtil.GetInstance(). Query methods
 * fill a DataTable or read a data reader, then map each row to a PROBLEM; several also fill
 * caller-supplied dictionaries keyed by problem id with feature values read in the same query.
 * Comma-separated id lists go through SafeIntList before being pasted into IN or TOP clauses,
 * while scalar filters are bound as named parameters. Paging methods take TOP limit rows that are
 * NOT IN a TOP start subquery repeating the same joins, filters and order. The write methods keep
 * a problem group's XML hierarchy in step with the problems that point at the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nature.DAL.Util;
using Nature.Model;
using System.Xml;
using System.Data;
using System.Data.Common;


namespace Nature.DAL
{
    /// <summary>
    /// Stateless static service with no fields. Every method asks DBUtil.GetInstance() for its own
    /// helper, so no call order is needed between methods.
    /// </summary>
    public class PROBLEMService
    {
        /// <summary>
        /// Rebuilds a comma-separated list so that it holds only integer text. Each piece is
        /// trimmed and kept when int.TryParse accepts it; the rest are dropped. For example, " 5,
        /// 12 ,abc,-3" becomes "5,12,-3". The result is pasted straight into SQL, so every list
        /// argument passed to IN or TOP in this class goes through here first.
        /// </summary>
        private static string SafeIntList(string ids)
        {
            // Null and empty input come back unchanged, so callers that test for emptiness before
            // building a clause still see the same value.
            if (string.IsNullOrEmpty(ids))
            {
                return ids;
            }
            List<string> parts = new List<string>();
            foreach (string part in ids.Split(','))
            {
                int value;
                // TryParse allows a leading sign and rejects values outside the Int32 range, so
                // "99999999999" is dropped rather than wrapped.
                if (int.TryParse(part.Trim(), out value))
                {
                    parts.Add(value.ToString());
                }
            }
            // When no piece parses, the joined result is the empty string.
            return string.Join(",", parts.ToArray());
        }

        /// <summary>
        /// Loads every problem row. bLoadDetails decides whether the DETAILS column is selected and
        /// copied; when it is false, Details keeps its default value on each PROBLEM.
        /// </summary>
        public static List<PROBLEM> GetAllProblems(bool bLoadDetails)
        {
            // With bLoadDetails true the text is "select PROBLEMID, PROBLEMGROUPID ,DETAILS,
            // SCRIPTS from PROBLEM"; with false the DETAILS column is left out of the select list
            // altogether.
            string sql = "select PROBLEMID, PROBLEMGROUPID " + (bLoadDetails ? ",DETAILS" : "")
                + ", SCRIPTS from PROBLEM"
                ;

            IDBHelper dbHelper = DBUtil.GetInstance();
            List<PROBLEM> problems = new List<PROBLEM>();

            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql);

            PROBLEM p;
            foreach (DataRow dr in dt.Rows)
            {
                p = new PROBLEM();
                // A null PROBLEMGROUPID becomes 0 through DB2Value. Elsewhere in this class 0
                // means "no group": AddProblem omits the column when the value is 0, and
                // DelProblem and CopyProblems act on groups only when it is above 0.
                p.Problemid = int.Parse(dr["PROBLEMID"].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr["PROBLEMGROUPID"], 0));
                // Must stay tied to the same flag as the select list. When DETAILS is not
                // selected, the DataTable has no such column and indexing it would throw.
                if (bLoadDetails)
                {
                    p.Details = dr["DETAILS"].ToString();
                }
                // A null SCRIPTS becomes the empty string, not null.
                p.Scripts = DBUtil.DB2Value(dr["SCRIPTS"], "").ToString();

                problems.Add(p);

            }
            return problems;
        }
        /// <summary>
        /// Finds the course of the first content linked to the problem through problemscontents. It
        /// returns 0 when the problem has no links. MoveProblems compares this value with the
        /// target course to decide whether feature values must be re-mapped.
        /// </summary>
        public static int GetCourseByProblemID(int problemID)
        {
            string sql = "select distinct COURSEID from content where contentid in (select distinct contentid from problemscontents where problemid = @problemID) ";
            IDBHelper dbHelper = DBUtil.GetInstance();
            int courseID = 0;
            using (IDataReader r = dbHelper.ExecuteReader(sql, dbHelper.MakeInParam("problemID", problemID)))
            {
                // Only the first row is read. When links span several courses, which course is
                // returned depends on the row order the database yields, since the query has no
                // order by.
                if (r.Read())
                {
                    courseID = Convert.ToInt32(r[0]);
                }
            }
            return courseID;
        }

        /// <summary>
        /// Loads one problem with all five stored columns, or returns null when no row has that id.
        /// </summary>
        public static PROBLEM GetProblem(int problemid)
        {
            string sql = "select PROBLEMID, PROBLEMGROUPID, DETAILS, SCRIPTS, LASTUPDATED from PROBLEM"
                + " where PROBLEMID=@PROBLEMID";

            IDBHelper dbHelper = DBUtil.GetInstance();
            using (IDataReader r = dbHelper.ExecuteReader(sql, dbHelper.MakeInParam("PROBLEMID", problemid)))
            {
                if (r.Read())
                {
                    PROBLEM p = new PROBLEM();
                    // Fields are read by column name here, so the column order of the select list
                    // does not matter.
                    p.Problemid = int.Parse(r["PROBLEMID"].ToString());
                    p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(r["PROBLEMGROUPID"], 0));
                    p.Details = r["DETAILS"].ToString();
                    p.Scripts = DBUtil.DB2Value(r["SCRIPTS"], "").ToString();
                    // LASTUPDATED is converted through its string form with Convert.ToDateTime,
                    // which parses using the current culture.
                    p.Lastupdated = Convert.ToDateTime(r["LASTUPDATED"].ToString());
                    // The reader is closed and disposed before each return; the enclosing using
                    // block disposes it again on exit.
                    r.Close();
                    r.Dispose();
                    return p;
                }
                r.Close();
                r.Dispose();
                return null;
            }
        }
        /// <summary>
        /// Returns the problems whose ids appear in UserProblem under the given FavoriteID. Because
        /// the subquery is an IN test, a problem is returned once even when several UserProblem
        /// rows name it.
        /// </summary>
        public static List<PROBLEM> GetProblemByFavoriteID(int favoriteID)
        {
            // select * is read by position below, so the first four physical columns of the
            // problem table are taken as id, group, details and scripts. Lastupdated and CreateID
            // are not set on these objects.
            string sql = "select * from problem where problemid in (select problemID from UserProblem where FavoriteID = @favoriteid)";
            IDBHelper dbHelper = DBUtil.GetInstance();

            List<PROBLEM> problems = new List<PROBLEM>();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql, dbHelper.MakeInParam("favoriteid", favoriteID));
            PROBLEM p;
            foreach (DataRow dr in dt.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                problems.Add(p);
            }
            return problems;
        }
        /// <summary>
        /// Loads full rows for a comma-separated id list, ordered by id. Ids with no row are simply
        /// missing from the result, and an id repeated in the list still yields one row, because IN
        /// matches each row once.
        /// </summary>
        public static List<PROBLEM> GetProblemDetails(string problemIDs)
        {
            string sql = "select PROBLEMID,PROBLEMGROUPID,DETAILS,SCRIPTS,LASTUPDATED,CreateID from Problem where problemid in (" + SafeIntList(problemIDs) + ") order by ProblemID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();
            List<PROBLEM> problems = new List<PROBLEM>();
            dbHelper.Fill(table, sql);
            PROBLEM p;
            foreach (DataRow dr in table.Rows)
            {
                p = new PROBLEM();
                // Columns are read by position and follow the order of the select list above: 0
                // id, 1 group, 2 details, 3 scripts, 4 last updated, 5 creator.
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                problems.Add(p);
            }
            return problems;
        }
        /// <summary>
        /// Returns one page of problems that the user answered wrongly in finished practices,
        /// ordered by feature-1 value, then group, then id. For each row it adds the wrong-answer
        /// count to feature1 and the feature-1 value (TYPE) to feature2. Both dictionaries are
        /// filled with Add and are not cleared here, so they must arrive without these problem ids.
        /// </summary>
        public static List<PROBLEM> GetErrorProblems(int userID, string contentIDs, string partitionIDs, string start, string limit, string greaterThan, string lessThan, Dictionary<int, int> feature1, Dictionary<int, double> feature2)
        {
            string sql = string.Empty;
            string wherestr = string.Empty;
            List<PROBLEM> problems = new List<PROBLEM>();
            DataTable table = new DataTable();
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<DbParameter> dbParams = new List<DbParameter>();
            // limit and start are passed through SafeIntList, so only integer text reaches TOP.
            // For example, limit "10" and start "20" return rows 21 to 30 of the ordered set.
            sql = "select top " + SafeIntList(limit) + " p.PROBLEMID,p.PROBLEMGROUPID,p.DETAILS,p.SCRIPTS,p.LASTUPDATED,p.CreateID,pfType.value as TYPE,errCount from Problem p";
            // Only the feature-1 row stored for SubjectID -1 is joined. Its value is selected as
            // TYPE, and problems without such a row drop out of the inner join.
            sql += " inner join problemsfeatures pfType on pfType.problemid=p.problemid and pfType.featureid=1 and pfType.SubjectID=-1";
            // A partition joins only when its minimum equals the problem's feature value exactly,
            // so the value has to sit on a partition's lower bound for the problem to appear.
            sql += " inner join featurepartition fp on fp.featureid=pfType.featureid and fp.minimum=pfType.value";
            // The derived table counts practiceResult rows with Right = 0 per problem, over
            // finished practices of @userID. For example, three wrong results across two finished
            // practices give errCount 3. The group by gives one row per problem.
            sql += " inner join (select distinct(pr.problemid),count(*) as errCount from practiceResult as pr";
            sql += "  inner join practice as p on p.practiceid = pr.practiceid";
            sql += " where p.Finished = 1 and pr.[Right] = 0 and p.userid = @userID";
            sql += " group by pr.problemid) as result on p.Problemid= result.Problemid";
            // The NOT IN subquery repeats the same joins under the same aliases, so the ids it
            // skips are the first start rows of the very set the outer query pages through.
            sql += " where  p.problemid not in (";
            sql += " select top " + SafeIntList(start) + " p.PROBLEMID from Problem p ";
            sql += " inner join problemsfeatures pfType on pfType.problemid=p.problemid and pfType.featureid=1 and pfType.SubjectID=-1";
            sql += " inner join featurepartition fp on fp.featureid=pfType.featureid and fp.minimum=pfType.value";
            sql += " inner join (select distinct(pr.problemid),count(*) as errCount from practiceResult as pr";
            sql += "  inner join practice as p on p.practiceid = pr.practiceid";
            sql += " where p.Finished = 1 and pr.[Right] = 0 and p.userid = @userID";
            sql += " group by pr.problemid) as result on p.Problemid= result.Problemid";

            // wherestr is built once and appended both inside the skip subquery and to the outer
            // query. Its aliases p, fp and errCount resolve in either scope, so both sides filter
            // alike.
            if (!string.IsNullOrEmpty(contentIDs))
            {
                wherestr += " and p.problemid in (select problemid from problemscontents where contentid in (" + SafeIntList(contentIDs) + ") )";
            }
            if (!string.IsNullOrEmpty(partitionIDs))
            {
                wherestr += " and fp.featurepartitionid in (" + SafeIntList(partitionIDs) + ")";
            }
            // greaterThan and lessThan are inclusive bounds on errCount. With "2" and "5",
            // problems with 2 to 5 wrong answers remain. Convert.ToInt32 throws on text that is
            // not an integer.
            if (!string.IsNullOrEmpty(greaterThan))
            {
                wherestr += " and errCount >=@greaterThan";
                dbParams.Add(dbHelper.MakeInParam("greaterThan", Convert.ToInt32(greaterThan)));
            }
            if (!string.IsNullOrEmpty(lessThan))
            {
                wherestr += " and errCount <=@lessThan";
                dbParams.Add(dbHelper.MakeInParam("lessThan", Convert.ToInt32(lessThan)));
            }
            // @userID appears in both derived tables, and this one parameter serves both of them.
            dbParams.Add(dbHelper.MakeInParam("userID", userID));
            // The "where 1=1" lets wherestr, whose pieces all start with " and", be appended
            // unchanged.
            sql += "  where 1=1 " + wherestr;
            // This closes the NOT IN subquery with the same order as the outer query, so page
            // boundaries line up.
            sql += " order by pfType.value,p.PROBLEMGROUPID,p.PROBLEMID)";
            sql += wherestr;
            sql += " order by pfType.value,p.PROBLEMGROUPID,p.PROBLEMID";
            dbHelper.Fill(table, sql, dbParams.ToArray());
            PROBLEM p;
            foreach (DataRow dr in table.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                problems.Add(p);
                // Reads by column name, so the errCount and TYPE columns must stay in the select
                // list. A problem id already present in a dictionary makes Add throw.
                feature1.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToInt32(dr["errCount"]));
                feature2.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToDouble(dr["TYPE"]));
            }
            return problems;
        }
        /// <summary>
        /// Counts rows of the same error joins as GetErrorProblems, without paging. Content
        /// filtering here goes through a joined problemscontents row rather than an IN subquery.
        /// Filters are bound as in the paged query.
        /// </summary>
        public static int GetErrorCount(int userID, string contentIDs, string partitionIDs, string greaterThan, string lessThan)
        {
            string sql = string.Empty;
            string wherestr = string.Empty;
            List<PROBLEM> problems = new List<PROBLEM>();
            DataTable table = new DataTable();
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<DbParameter> dbParams = new List<DbParameter>();
            sql = "select count(*) from Problem p inner join problemscontents pc on pc.problemid=p.problemid";
            sql += " inner join problemsfeatures pfType on pfType.problemid=p.problemid and pfType.featureid=1 and pfType.SubjectID=-1";
            sql += " inner join featurepartition fp on fp.featureid=pfType.featureid and fp.minimum=pfType.value";
            sql += " inner join (select distinct(pr.problemid),count(*) as errCount from practiceResult as pr";
            sql += "  inner join practice as p on p.practiceid = pr.practiceid";
            sql += " where p.Finished = 1 and pr.[Right] = 0 and p.userid = @userID";
            sql += " group by pr.problemid) as result on p.Problemid= result.Problemid";
            // Each optional filter adds " where " if it is the first condition, otherwise " and ".
            // The resulting text is the same in any combination of filters.
            if (!string.IsNullOrEmpty(contentIDs))
            {
                if (string.IsNullOrEmpty(wherestr))
                {
                    wherestr += " where ";
                }
                else
                {
                    wherestr += " and ";
                }
                // The content ids are sanitized by SafeIntList before being pasted into the IN
                // list.
                wherestr += " pc.contentid in (" + SafeIntList(contentIDs) + ")";
            }
            if (!string.IsNullOrEmpty(partitionIDs))
            {
                if (string.IsNullOrEmpty(wherestr))
                {
                    wherestr += " where ";
                }
                else
                {
                    wherestr += " and ";
                }
                wherestr += " fp.featurepartitionid in (" + SafeIntList(partitionIDs) + ")";
            }
            if (!string.IsNullOrEmpty(greaterThan))
            {
                if (string.IsNullOrEmpty(wherestr))
                {
                    wherestr += " where ";
                }
                else
                {
                    wherestr += " and ";
                }
                // As in GetErrorProblems, both errCount bounds are inclusive.
                wherestr += " errCount >=@greaterThan";
                dbParams.Add(dbHelper.MakeInParam("greaterThan", Convert.ToInt32(greaterThan)));
            }
            if (!string.IsNullOrEmpty(lessThan))
            {
                if (string.IsNullOrEmpty(wherestr))
                {
                    wherestr += " where ";
                }
                else
                {
                    wherestr += " and ";
                }
                wherestr += " errCount <=@lessThan";
                dbParams.Add(dbHelper.MakeInParam("lessThan", Convert.ToInt32(lessThan)));
            }
            // userID is always bound, because both copies of the derived error table reference
            // @userID whatever filters were chosen.
            dbParams.Add(dbHelper.MakeInParam("userID", userID));
            sql += wherestr;
            // Convert.ToInt32 on the scalar count turns the first column of the first row into the
            // return value.
            int i = Convert.ToInt32(dbHelper.ExecuteScalar(sql, dbParams.ToArray()));
            return i;
        }
        /// <summary>
        /// Returns one page of problems saved in UserProblem, either for one FavoriteID or, when
        /// favoriteID is 0, for any UserProblem row whose FavoriteID is numeric. The page is
        /// ordered by feature-1 value, group, then id. feature1 is cleared and then receives each
        /// problem's feature-1 value (TYPE).
        /// </summary>
        public static List<PROBLEM> GetMarkProblems(int favoriteID, string partitionIDs, string contentIDs, string limit, string start, Dictionary<int, double> feature1)
        {
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();

            // Clearing first means the Add calls below start from an empty dictionary for this
            // call.
            feature1.Clear();
            List<PROBLEM> problems = new List<PROBLEM>();
            // The TOP select is kept apart from the joins and where text so that the same tail can
            // be reused inside the skip subquery.
            string select = "select top  " + SafeIntList(limit) + "  p.PROBLEMID,p.PROBLEMGROUPID,p.DETAILS,p.SCRIPTS,p.LASTUPDATED,p.CreateID,pfType.value as TYPE from Problem p ";
            string sql = " inner join problemsfeatures pfType on pfType.problemid=p.problemid and pfType.featureid=1 and pfType.SubjectID=-1";
            sql += " inner join featurepartition fp on fp.featureid=pfType.featureid and fp.minimum=pfType.value";
            // The skip subquery takes the top `start` ids of the same joins, filters and order as
            // the outer query, so a page begins after the first `start` rows.
            // A problem is read once however many UserProblem rows match it.
            sql += " where p.problemid in (select ua.problemid from UserProblem ua where 1=1 ";
            // With favoriteID 0 the test is ISNUMERIC > 0, which keeps rows whose FavoriteID the
            // server sees as numeric and excludes null.
            if (favoriteID != 0)
            {
                sql += " and ua.FavoriteID = @favoriteID ";
            }
            else
            {
                sql += " and ISNUMERIC(ua.FavoriteID)>0 ";
            }
            sql += ")";
            // The content and partition filters are applied together and only when both lists are
            // non-empty. If just one is given, neither is applied.
            if (!string.IsNullOrEmpty(partitionIDs) && !string.IsNullOrEmpty(contentIDs))
            {
                sql += " and p.problemid in (select problemid from problemscontents where contentid in (" + SafeIntList(contentIDs) + ")) and fp.featurepartitionid in (" + SafeIntList(partitionIDs) + ")";
            }
            string order = " order by pfType.value,p.PROBLEMGROUPID,p.PROBLEMID";
            // Gives "select top L ... from Problem p <joins where> and p.PROBLEMID not in (select
            // top S p.PROBLEMID from Problem p <joins where> order...) order...". Inside the
            // subquery, alias p names the inner Problem. With limit "10" and start "0" the
            // subquery skips nothing.
            sql = select + sql + " and p.PROBLEMID not in (select top " + SafeIntList(start) + " p.PROBLEMID from Problem p " + sql + order + ")" + order;
            // @favoriteID is bound only when the text references it, that is when favoriteID is
            // not 0.
            if (favoriteID != 0)
            {
                dbHelper.Fill(table, sql, dbHelper.MakeInParam("favoriteID", favoriteID));
            }
            else
            {
                dbHelper.Fill(table, sql);
            }
            PROBLEM p;
            foreach (DataRow dr in table.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                problems.Add(p);
                // A repeated problem id in the result would make Add throw; the IN subquery on
                // UserProblem keeps each problem at one row unless it has several matching
                // partitions.
                feature1.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToDouble(dr["TYPE"]));

            }
            return problems;
        }
        /// <summary>
        /// Loads the problems linked to one content, ordered by feature-1 value then group, so
        /// members of a group sit next to each other within one value. feature1 gets the feature-1
        /// value (TYPE) and feature2 the feature-2 value (MARK), both from SubjectID -1 rows.
        /// Problems missing either row drop out of the inner joins.
        /// </summary>
        public static List<PROBLEM> GetProblemsByContentID(int contentID, Dictionary<int, double> feature1, Dictionary<int, double> feature2)
        {
            string sql = "select p.PROBLEMID,p.PROBLEMGROUPID,p.DETAILS,p.SCRIPTS,p.LASTUPDATED,p.CreateID,pfType.value as TYPE,pfMark.value as MARK from Problem p";
            sql += " inner join problemscontents pc on pc.problemid=p.problemid";
            sql += " inner join problemsfeatures pfType on pfType.problemid=p.problemid and pfType.featureid=1 and pfType.SubjectID=-1";
            sql += " inner join problemsfeatures pfMark on pfMark.problemid=p.problemid and pfMark.featureid=2 and pfMark.SubjectID=-1";
            sql += " where pc.contentid=@contentid order by pfType.value,p.PROBLEMGROUPID";

            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();

            // Both dictionaries are emptied here, so the caller's earlier contents are lost and
            // only this content's problems remain.
            feature1.Clear();
            feature2.Clear();
            List<PROBLEM> problems = new List<PROBLEM>();
            dbHelper.Fill(table, sql, dbHelper.MakeInParam("contentid", contentID));
            PROBLEM p;
            foreach (DataRow dr in table.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                problems.Add(p);
                feature1.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToDouble(dr["TYPE"]));
                feature2.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToDouble(dr["MARK"]));

            }
            return problems;
        }
        /// <summary>
        /// Plain overload: it returns the problems linked to the content without feature data or
        /// partition filtering. It has no order by, so row order is whatever the database yields. A
        /// problem linked twice to the same content would come back twice.
        /// </summary>
        public static List<PROBLEM> GetProblemsByContentID(int contentID)
        {
            string sql = "select p.PROBLEMID,p.PROBLEMGROUPID,p.DETAILS,p.SCRIPTS,p.LASTUPDATED,p.CreateID from Problem p " +
                " inner join problemscontents pc on pc.problemid=p.problemid where pc.contentid=@contentid ";


            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();

            List<PROBLEM> problems = new List<PROBLEM>();
            dbHelper.Fill(table, sql, dbHelper.MakeInParam("contentid", contentID));
            PROBLEM p;
            foreach (DataRow dr in table.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                problems.Add(p);
            }
            return problems;
        }
        /// <summary>
        /// Returns problems linked to any of the contents and whose feature-1 value is the minimum
        /// of one of the listed partitions, with TYPE and MARK put into the two dictionaries. Both
        /// lists are pasted in without an emptiness check, so callers must supply both.
        /// </summary>
        public static List<PROBLEM> GetProblemsBySearch(string contentIDs, string partitionIDs, Dictionary<int, double> feature1, Dictionary<int, double> feature2)
        {
            string sql = "select p.PROBLEMID,p.PROBLEMGROUPID,p.DETAILS,p.SCRIPTS,p.LASTUPDATED,p.CreateID,pfType.value as TYPE,pfMark.value as MARK from Problem p";
            sql += " inner join problemsfeatures pfType on pfType.problemid=p.problemid and pfType.featureid=1 and pfType.SubjectID=-1";
            sql += " inner join problemsfeatures pfMark on pfMark.problemid=p.problemid and pfMark.featureid=2 and pfMark.SubjectID=-1";
            sql += " inner join featurepartition fp on fp.featureid=pfType.featureid and fp.minimum=pfType.value";
            // The content test is an IN subquery, so a problem linked to several of the listed
            // contents still appears once per matching partition.
            sql += " where p.problemid in (select problemid from problemscontents where contentid in (" + SafeIntList(contentIDs) + ") ) and fp.featurepartitionid in (" + SafeIntList(partitionIDs) + ")";
            sql += "order by pfType.value,p.PROBLEMGROUPID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();

            feature1.Clear();
            feature2.Clear();
            List<PROBLEM> problems = new List<PROBLEM>();
            dbHelper.Fill(table, sql);
            PROBLEM p;
            foreach (DataRow dr in table.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                problems.Add(p);
                feature1.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToDouble(dr["TYPE"]));
                feature2.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToDouble(dr["MARK"]));
            }
            return problems;
        }
        /// <summary>
        /// Loads the problems for an id list, ordered by id, with no feature joins. Ids with no row
        /// are skipped, and an id repeated in the list yields one row.
        /// </summary>
        public static List<PROBLEM> GetProblemsByProblemIDs(string problemIDs)
        {
            string sql = "select p.PROBLEMID,p.PROBLEMGROUPID,p.DETAILS,p.SCRIPTS,p.LASTUPDATED,p.CreateID from Problem p " +
                " where p.PROBLEMID in (" + SafeIntList(problemIDs) + ") order by p.PROBLEMID";


            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();


            List<PROBLEM> problems = new List<PROBLEM>();
            dbHelper.Fill(table, sql);
            PROBLEM p;
            foreach (DataRow dr in table.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                problems.Add(p);
            }
            return problems;
        }
        /// <summary>
        /// Overload that also fills TYPE and MARK by id. Its order is feature-1 value then group,
        /// not id. Problems lacking a SubjectID -1 row for feature 1 or for feature 2 are left out
        /// by the inner joins.
        /// </summary>
        public static List<PROBLEM> GetProblemsByProblemIDs(string problemIDs, Dictionary<int, double> feature1, Dictionary<int, double> feature2)
        {
            string sql = "select p.PROBLEMID,p.PROBLEMGROUPID,p.DETAILS,p.SCRIPTS,p.LASTUPDATED,p.CreateID,pfType.value as TYPE,pfMark.value as MARK from Problem p ";
            sql += " inner join problemsfeatures pfType on pfType.problemid=p.problemid and pfType.featureid=1 and pfType.SubjectID=-1";
            sql += " inner join problemsfeatures pfMark on pfMark.problemid=p.problemid and pfMark.featureid=2 and pfMark.SubjectID=-1";
            sql += " where p.PROBLEMID in (" + SafeIntList(problemIDs) + ") order by pfType.value,p.PROBLEMGROUPID";


            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();
            // Both dictionaries are cleared before filling, so keys come only from this query.
            feature1.Clear();
            feature2.Clear();

            List<PROBLEM> problems = new List<PROBLEM>();
            dbHelper.Fill(table, sql);
            PROBLEM p;
            foreach (DataRow dr in table.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                problems.Add(p);
                feature1.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToDouble(dr["TYPE"]));
                feature2.Add(Convert.ToInt32(dr["PROBLEMID"]), Convert.ToDouble(dr["MARK"]));
            }
            return problems;
        }

        /// <summary>
        /// 按搜索条件查询题目编号列表
        /// 
        /// </summary>
        /// <param name="str">传来的选择情况（没包含ITEM）</param>
        /// <param name="contentIDs">多个contentid</param>
        /// <param name="courseid">按课程查询，可能为空（如果课程不为空，则contentid可能为空）</param>
        /// <returns>符合条件的题目List</returns>
        public static List<int> GetSearchedProblemIDs(string str, string contentIDs, string courseid,int subid,string author,DateTime? startTime,DateTime? lastTime)
        {

            // Returns the matching problem ids in ascending order. The base set is problems linked
            // either to the listed contents or, when courseid is given, to any content of that
            // course. str holds '&'-separated groups "featureId,min,max"; each group adds an inner
            // join that requires a feature value within [min, max]. For example, "3,0.5,2&7,1,1"
            // adds join pf0 for feature 3 between 0.5 and 2, and join pf1 for feature 7 equal to
            // 1.
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<int> ids = new List<int>();
            string[] str1 = null; //每一组特征 ,分割
            string problems1 = "";  //大体查询语句第一部分
            string problems2 = "";  //大体查询语句第二部分
            string where = " where 1=1 ";    //大体查询where语句
            string order="";      //大体查询排序语句
            string sql;      //最后执行的查询的语句

            string id = "";          //前端传来的特征id
            string min = "";         //前端传来的特征最小值
            string max = "";         //前端传来的特征最大值

            List<DbParameter> dbParams = new List<DbParameter>();
            //用来接收查询出来的题目SQL语句

            DataTable problemlist1 = new DataTable();
            if (!String.IsNullOrEmpty(str))
            {
                // str1 is set only for a non-empty str; the loop below is guarded by the same
                // test, so it never sees a null array.
                str1 = str.Split('&');
            }
            // The author and creation-time filters are added only in this content branch; when
            // courseid is given they are ignored.
            if (string.IsNullOrEmpty(courseid))
            {

                problems1 = "select p.PROBLEMID from problem p inner join (select distinct problemid from problemscontents where contentid in (select contentid from content where contentid in (" + SafeIntList(contentIDs) + "))) as b on p.problemid = b.problemid";
                // The author is matched by name through userinfo, and the name is bound as a
                // parameter rather than pasted into the text.
                if (!String.IsNullOrEmpty(author))
                {
                    where = " and p.CreateID = (select userID from userinfo where name = @userName) ";
                    dbParams.Add(dbHelper.MakeInParam("userName", author));
                }
                // startTime and lastTime are inclusive bounds on the Created column, and each is
                // bound only when it has a value.
                if (startTime != null)
                {
                    where += " and p.Created >= @startTime ";
                    dbParams.Add(dbHelper.MakeInParam("startTime",startTime));
                }
                if (lastTime != null)
                {
                    where += "and p.Created<=@lastTime";
                    dbParams.Add(dbHelper.MakeInParam("lastTime",lastTime));
                }

            }
            else
            {
                // Course branch: courseid is bound after Convert.ToInt32, which throws on text
                // that is not an integer.
                problems1 = "select p.PROBLEMID from problem p inner join (select distinct problemid from problemscontents where contentid in";
                problems1 += " (select contentid from content where courseid = @courseid)) as b on p.problemid = b.problemid";
                dbParams.Add(dbHelper.MakeInParam("courseid", Convert.ToInt32(courseid)));
            }
            if (!string.IsNullOrEmpty(str))
            {
                for (int i = 0; i < str1.Length; i++)
                {
                    // Each group needs at least three comma parts; fewer makes the indexing throw.
                    // min and max go through float.Parse, which uses the current culture's number
                    // format.
                    string[] str2 = str1[i].Split(',');
                    id = str2[0];
                    min = str2[1];
                    max = str2[2];
                    // A feature row counts when it belongs to the requested subject or is
                    // subject-independent (-1). Join aliases and parameter names carry the group
                    // index i, so groups never clash.
                    problems2 += " inner join problemsfeatures pf" + i + " on pf" + i + ".problemid=p.problemid and ( pf" + i + ".subjectid= @subid " +
                        "or  pf" + i + ".subjectid=-1) and  pf" + i + ".featureid=@feaid" + i + " and  pf" + i + ".value<=@max" + i +
                        " and  pf" + i + ".value>=@min" + i + " ";

                    dbParams.Add(dbHelper.MakeInParam("feaid" + i, Convert.ToInt32(id)));
                    dbParams.Add(dbHelper.MakeInParam("min" + i, float.Parse(min)));
                    dbParams.Add(dbHelper.MakeInParam("max" + i, float.Parse(max)));
                }
                // @subid is bound only when at least one feature group exists, since only those
                // joins reference it.
                dbParams.Add(dbHelper.MakeInParam("subid", subid));
            }

            order = " order by p.problemid asc";

            // The text is put together as base select, then feature joins, then the where clause,
            // then the order by.
            sql = problems1 + problems2 + where + order;

            //存值到problemlist1

            dbHelper.Fill(problemlist1, sql, dbParams.ToArray());

            foreach (DataRow dr in problemlist1.Rows)
            {
                ids.Add(Convert.ToInt32(dr[0]));
            }

            return ids;
        }
        /// <summary>
        /// 按搜索条件查询题目信息
        /// 
        /// </summary>
        /// <param name="str">传来的选择情况（没包含ITEM）</param>
        /// <param name="contentIDs">多个contentid</param>
        /// <param name="courseid">按课程查询，可能为空（如果课程不为空，则contentid可能为空）</param>
        /// <param name="limit">要查询的条数</param>
        /// <param name="start">起始位置</param>
        /// <param name="subid">按知识点查询，可能为空</param>
        /// <returns>符合条件的题目List</returns>
        public static List<PROBLEM> GetSearchInfo(string str, string contentIDs, string courseid, int limit, int start, int subid, string author,DateTime? startTime,DateTime? lastTime)
        {
            // Returns one page of problem rows matching the same filters as GetSearchedProblemIDs,
            // ordered by id. The page is the first limit rows whose ids are not among the first
            // start ids of the same filtered set. limit and start are ints, so only numbers are
            // concatenated into TOP.
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<PROBLEM> ps = new List<PROBLEM>();
            string[] str1 = null;
            string problems1 = "";  //大体查询语句第一部分
            string problems2 = "";  //大体查询语句第二部分
            string problems3 = "";  //查询出前面的id，后用notin语句排除
            string problems4 = "";
            string where = " where 1=1 ";
            string problemwhere = " where 1=1 ";
            string order2 = "";
            string sql;      //最后执行的查询的语句

            string id = "";          //前端传来的特征id
            string min = "";         //前端传来的特征最小值
            string max = "";         //前端传来的特征最大值

            List<DbParameter> dbParams = new List<DbParameter>();

            DataTable problemlist1 = new DataTable();

            if (!String.IsNullOrEmpty(str))
            {
                str1 = str.Split('&');
            }
            if (string.IsNullOrEmpty(courseid))
            {

                // For example, with limit 10 and start 20 the outer TOP 10 takes rows 21 to 30 by
                // id.
                problems1 = "select top " + limit + "" + "  p.PROBLEMID,p.PROBLEMGROUPID,  p.DETAILS, p.SCRIPTS, p.LASTUPDATED,p.CreateID from problem p inner join (select distinct problemid from problemscontents where contentid in (select contentid from content where contentid in (" + SafeIntList(contentIDs) + "))) as b on p.problemid = b.problemid";

                // problems3 opens the NOT IN subquery on alias p2. It is closed only by the ")"
                // that starts outerOrder.
                problems3 = " and p.problemid not in (select top " + start + " p2.problemid from problem p2 inner join (select distinct problemid from problemscontents where contentid in";
                problems3 = problems3 + " (select contentid from content where contentid in (" + SafeIntList(contentIDs) + "))) pc2 on p2.problemid = pc2.problemid";
                if (!String.IsNullOrEmpty(author))
                {
                    where = " and p.CreateID = (select userID from userinfo where name = @userName) ";
                    // problemwhere mirrors the author filter on p2, so that the skipped ids are
                    // drawn from the same filtered set.
                    problemwhere = " and p2.CreateID = (select userID from userinfo where name = @userName) ";
                    dbParams.Add(dbHelper.MakeInParam("userName", author));
                }
                if (startTime != null)
                {
                    where += " and p.Created >= @startTime ";
                    // The time bounds are applied to both p and p2 and share one bound parameter.
                    problemwhere += " and p2.Created >= @startTime ";
                    dbParams.Add(dbHelper.MakeInParam("startTime",startTime));
                }
                if (lastTime != null)
                {
                    where += "and p.Created<=@lastTime";
                    problemwhere += " and p2.Created <=@lastTime ";
                    dbParams.Add(dbHelper.MakeInParam("lastTime",lastTime));
                }

            }
            else
            {
                // The course branch builds the same pair of queries, restricted to the contents of
                // @courseid.
                problems1 = "select top " + limit + "" + "  p.PROBLEMID,p.PROBLEMGROUPID,  p.DETAILS, p.SCRIPTS, p.LASTUPDATED,p.CreateID" +
                    "  from problem p inner join (select distinct problemid from problemscontents where contentid in";
                problems1 = problems1 + " (select contentid from content where courseid = @courseid)) as b on p.problemid = b.problemid";

                problems3 = " and p.problemid not in (select top " + start + " p2.problemid from problem p2 inner join (select distinct problemid from problemscontents where contentid in";
                problems3 = problems3 + " (select contentid from content where courseid = @courseid)) pc2 on p2.problemid = pc2.problemid";
                dbParams.Add(dbHelper.MakeInParam("courseid", Convert.ToInt32(courseid)));
            }
            if (!string.IsNullOrEmpty(str))
            {
                for (int i = 0; i < str1.Length; i++)
                {
                    string[] str2 = str1[i].Split(',');
                    id = str2[0];
                    min = str2[1];
                    max = str2[2];
                    // A "0,0" pair adds no join, so that feature does not constrain the search.
                    // Its three parameters are still bound below even though the text never
                    // references them.
                    if (min.Equals("0") && max.Equals("0"))
                    {

                    }
                    else
                    {
                        problems2 += " inner join problemsfeatures pf" + i + " on pf" + i + ".problemid=p.problemid and ( pf" + i + ".subjectid= @subid " +
                            "or  pf" + i + ".subjectid=-1) and  pf" + i + ".featureid=@feaid" + i + " and  pf" + i + ".value<=@max" + i +
                            " and  pf" + i + ".value>=@min" + i + " ";
                        // The pfs joins repeat the pf joins on p2 and reuse the same @feaid, @min
                        // and @max parameters, so both sides apply identical ranges.
                        problems4 += " inner join problemsfeatures pfs" + i + " on pfs" + i + ".problemid=p2.problemid and ( pfs" + i + ".subjectid= @subid " +
                            "or  pfs" + i + ".subjectid=-1) and  pfs" + i + ".featureid=@feaid" + i + " and  pfs" + i + ".value<=@max" + i +
                            " and  pfs" + i + ".value>=@min" + i + "";
                    }

                    dbParams.Add(dbHelper.MakeInParam("feaid" + i, Convert.ToInt32(id)));
                    dbParams.Add(dbHelper.MakeInParam("min" + i, float.Parse(min)));
                    dbParams.Add(dbHelper.MakeInParam("max" + i, float.Parse(max)));
                }
                dbParams.Add(dbHelper.MakeInParam("subid", subid));
            }

            // The inner order by p2.problemid matches the outer order by p.problemid, so the
            // skipped ids are exactly the lowest start ids of the result.
            order2 = " order by p2.problemid asc";
            string outerOrder = ")order by p.problemid asc";

            // The order is: outer select, its feature joins, its where, then " and p.problemid not
            // in (select top start p2 ... ", the p2 joins, the p2 where, order2, and finally
            // ")order by p.problemid asc".
            sql = problems1 + problems2 + where + problems3 + problems4 + problemwhere + order2 + outerOrder;



            dbHelper.Fill(problemlist1, sql, dbParams.ToArray());

            foreach (DataRow dr in problemlist1.Rows)
            {
                PROBLEM p = new PROBLEM();
                p.Problemid = int.Parse(dr[0].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                p.Details = dr[2].ToString();
                p.Scripts = DBUtil.DB2Value(dr[3], "").ToString();
                p.Lastupdated = Convert.ToDateTime(dr[4].ToString());
                p.CreateID = Convert.ToInt32(DBUtil.DB2Value(dr[5], 0));
                ps.Add(p);
            }

            return ps;
        }

        /// <summary>
        /// 获取页数
        /// </summary>
        /// <param name="str">传来的选择情况（没包含ITEM）</param>
        /// <param name="contentIDs">多个contentid</param>
        /// <param name="courseid">按课程查询，可能为空（如果课程不为空，则contentid可能为空）</param>
        /// <returns>返回页数</returns>
        public static int GetPageCount(string str, string contentIDs, string courseid)
        {
            // Returns the total number of matching problems, not a page count. Feature groups
            // become IN subqueries on problemsfeatures instead of joins, so each problem is
            // counted once. There is no subject test and no author or time filter.
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<PROBLEM> ps = new List<PROBLEM>();
            int count = 0;
            string[] str1 = null;
            string problems1 = "";  //大体查询语句第一部分
            string problems2 = "";  //大体查询语句第二部分

            string sql;      //最后执行的查询的语句

            string id = "";          //前端传来的特征id
            string min = "";         //前端传来的特征最小值
            string max = "";         //前端传来的特征最大值

            List<DbParameter> dbParams = new List<DbParameter>();




            if (!String.IsNullOrEmpty(str))
            {
                str1 = str.Split('&');
            }
            if (string.IsNullOrEmpty(courseid))
            {
                // There is no where keyword here: problems2 pieces start with " and", so they
                // extend the ON clause of the inner join to b, which for an inner join filters the
                // same way a where clause would.
                problems1 = "select count(*) from problem as p inner join (select distinct problemid from problemscontents where contentid in (select contentid from content where contentid in (" + SafeIntList(contentIDs) + ")))";
                problems1 += " as b on p.problemid = b.problemid ";
            }
            else
            {
                problems1 = "select count(*) from problem as p inner join (select distinct problemid from problemscontents where contentid in ";
                problems1 += " (select contentid from content where courseid = @courseid)) as b on p.problemid = b.problemid";
                dbParams.Add(dbHelper.MakeInParam("courseid", Convert.ToInt32(courseid)));
            }
            if (!string.IsNullOrEmpty(str))
            {
                for (int i = 0; i < str1.Length; i++)
                {
                    string[] str2 = str1[i].Split(',');
                    id = str2[0];
                    min = str2[1];
                    max = str2[2];
                    problems2 += " and p.problemid in (select problemid from problemsfeatures pf where";
                    // A "0,0" pair only requires that the problem has a row for that feature,
                    // whatever its value.
                    if (min == "0" && max == "0")
                    {
                        problems2 += " pf.problemid=p.problemid and featureid=@feaid" + i + ")";
                    }
                    else
                    {
                        problems2 += " pf.problemid=p.problemid and featureid=@feaid" + i + " and value<=@max" + i + " and value >=@min" + i + ")";
                    }

                    // Parameters are bound for every group, including "0,0" groups whose range is
                    // not used in the text.
                    dbParams.Add(dbHelper.MakeInParam("feaid" + i, Convert.ToInt32(id)));
                    dbParams.Add(dbHelper.MakeInParam("min" + i, float.Parse(min)));
                    dbParams.Add(dbHelper.MakeInParam("max" + i, float.Parse(max)));
                }
            }
            sql = problems1 + problems2;

            count = Convert.ToInt32(dbHelper.ExecuteScalar(sql, dbParams.ToArray()));

            return count;
        }

        /// <summary>
        /// 获得 前端传来课程或者contendid 的题目总数
        /// </summary>
        /// <param name="contentid">传来的contentid</param>
        /// <param name="courseid">传来的courseid</param>
        /// <returns>返回对应题目总数</returns>
        public static int GetTotalCount(string contentid, string courseid)
        {
            // Counts the problems linked to one content when courseid is empty, or to any content
            // of the course when contentid is empty. When both are given it returns 0. In the
            // first branch an empty contentid makes Convert.ToInt32 throw.
            string sql = "";
            IDBHelper dbHelper = DBUtil.GetInstance();
            int count = 0;
            if (string.IsNullOrEmpty(courseid))
            {
                sql = "select count(*) from problem as a inner join (select distinct problemid from problemscontents where contentid = @contentid) as b on a.problemid = b.problemid";

                count = Convert.ToInt32(dbHelper.ExecuteScalar(sql, dbHelper.MakeInParam("contentid", Convert.ToInt32(contentid))));

            }
            else if (string.IsNullOrEmpty(contentid))
            {
                sql = "select count(*) from problem as a inner join (select distinct problemid from problemscontents where contentid in (select contentid from content where courseid = @courseid)) as b on a.problemid = b.problemid ";

                count = Convert.ToInt32(dbHelper.ExecuteScalar(sql, dbHelper.MakeInParam("courseid", Convert.ToInt32(courseid))));
            }
            else
            {
                count = 0;
            }
            return count;


        }

        /// <summary>
        /// Inserts a problem and returns its new identity. A Problemgroupid of 0 leaves
        /// PROBLEMGROUPID out of the insert, and Created is set to the server's getdate().
        /// ProblemCode is always a fresh Guid made here, so any ProblemCode already set on the
        /// argument is not stored.
        /// </summary>
        public static int AddProblem(PROBLEM problem)
        {
            string cmdText = "";
            DbParameter[] cmdParams = null;
            IDBHelper dbHelper = DBUtil.GetInstance();
            int id;
            if (problem.Problemgroupid == 0)
            {
                cmdText = "insert into PROBLEM(DETAILS,SCRIPTS,CreateID,Created,ProblemCode) values (@DETAILS,@SCRIPTS,@createID,getdate(),@problemCode)";
                cmdParams = new DbParameter[]
                    {
                        dbHelper.MakeInParam("DETAILS",DBUtil.Null2DB(problem.Details)),
                        dbHelper.MakeInParam("SCRIPTS",DBUtil.Null2DB(problem.Scripts)),
                        dbHelper.MakeInParam("CreateID",DBUtil.Null2DB(problem.CreateID)),
                        dbHelper.MakeInParam("problemCode",Guid.NewGuid().ToString())
                    };
            }
            else
            {
                cmdText = "insert into PROBLEM(PROBLEMGROUPID,DETAILS,SCRIPTS,CreateID,Created,ProblemCode) values (@PROBLEMGROUPID,@DETAILS,@SCRIPTS,@createID,getdate(),@problemCode)";
                cmdParams = new DbParameter[]
                    {
                        dbHelper.MakeInParam("PROBLEMGROUPID",DBUtil.Zero2DB(problem.Problemgroupid)),
                        dbHelper.MakeInParam("DETAILS",DBUtil.Null2DB(problem.Details)),
                        dbHelper.MakeInParam("SCRIPTS",DBUtil.Null2DB(problem.Scripts)),
                        dbHelper.MakeInParam("CreateID",DBUtil.Null2DB(problem.CreateID)),
                        dbHelper.MakeInParam("problemCode",Guid.NewGuid().ToString())
                    };
            }

            // Appending SELECT @@IDENTITY to the same batch lets ExecuteScalar return the new id
            // from one round trip. @@IDENTITY is the last identity produced in the session, which
            // can include identities produced by triggers.
            cmdText += " SELECT @@IDENTITY";
            id = Convert.ToInt32(dbHelper.ExecuteScalar(cmdText, cmdParams));

            return id;
        }

        /// <summary>
        /// 只能单个单个删除，因为要判断里面是否有a,b,c,d题目
        /// </summary>
        /// <param name="problemId"></param>
        /// <returns></returns>
        public static bool DelProblem(int problemId)
        {
            // Deletes one problem through the sp_drop_problem procedure, then takes it out of its
            // group's XML hierarchy. The group is deleted when no members remain, otherwise it is
            // saved. Any exception is logged and turned into false; steps that already ran before
            // the exception are not undone here.
            try
            {
                IDBHelper dbHelper = DBUtil.GetInstance();

                #region del problemscontent, problemsfeatures, userproblem
                // The group id is read before the procedure runs, because it is not available from
                // the database once the row is gone.
                PROBLEM p = GetProblem(problemId);
                int problemgroupid = p.Problemgroupid;
                p = null;

                string sql = "sp_drop_problem";

                int count = dbHelper.ExecuteProcedure(sql, dbHelper.MakeInParam("problemid", problemId));
                #endregion
                // Only problems with a positive group id take part in the hierarchy update; 0
                // means ungrouped.
                if (problemgroupid > 0)
                {
                    PROBLEMGROUP problemgroup = PROBLEMGROUPService.GetProblemGroup(problemgroupid);

                    XmlDocument d = new XmlDocument();
                    d.LoadXml(problemgroup.Problemhierarchy);

                    // Selects the direct PROBLEM child whose ID attribute equals the id; problemId
                    // is an int, so only digits enter the XPath. If no element matches,
                    // RemoveChild receives null and throws, which the catch turns into false.
                    System.Xml.XmlElement problemElement = (System.Xml.XmlElement)d.DocumentElement.SelectSingleNode("PROBLEM[@ID='" + problemId + "']");
                    d.DocumentElement.RemoveChild(problemElement);

                    // An empty hierarchy means the group has no problems left, so the group is
                    // removed instead of being saved empty.
                    if (d.DocumentElement.ChildNodes.Count == 0) //该ProblemGroup中的Problem全部被删除了，该ProblemGroup也没有意义了
                    {
                        PROBLEMGROUPService.DelProblemGroup(problemgroupid);
                    }
                    else //该ProblemGroup还有其他Problem
                    {
                        // The edited document is serialized back with OuterXml and stored on the
                        // group.
                        problemgroup.Problemhierarchy = d.OuterXml;
                        PROBLEMGROUPService.ModifyProblemGroup(problemgroup);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "PROBLEMService", e.Message);

                return false;
            }
        }

        /// <summary>
        /// Updates the group, details and scripts of one problem and stamps LASTUPDATED with
        /// getdate(). Returns true when at least one row changed, and false when no row has that
        /// id.
        /// </summary>
        public static bool ModifyProblem(PROBLEM problem)
        {
            string sql = "update PROBLEM set PROBLEMGROUPID=@PROBLEMGROUPID,DETAILS=@DETAILS,SCRIPTS=@SCRIPTS,LASTUPDATED=getdate() where PROBLEMID = @PROBLEMID";

            IDBHelper dbHelper = DBUtil.GetInstance();

            DbParameter[] cmdParams = new DbParameter[]{
                                                dbHelper.MakeInParam("PROBLEMID",problem.Problemid),
                                                dbHelper.MakeInParam("PROBLEMGROUPID",DBUtil.Zero2DB(problem.Problemgroupid)),							 
                                                dbHelper.MakeInParam("DETAILS",problem.Details),
                                                dbHelper.MakeInParam("SCRIPTS",DBUtil.Null2DB(problem.Scripts))
                                            };
            int affected = dbHelper.ExecuteNonQuery(sql, cmdParams);
            if (affected > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the problem ids linked to one content, straight from problemscontents with no
        /// order by. An id linked twice comes back twice.
        /// </summary>
        public static List<int> GetProblemIDsByContentID(int contentID)
        {
            string sql = "select PROBLEMID from problemscontents where contentid=@contentid ";


            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();

            List<int> ids = new List<int>();
            dbHelper.Fill(table, sql, dbHelper.MakeInParam("contentid", contentID));
            foreach (DataRow dr in table.Rows)
            {
                ids.Add(Convert.ToInt32(dr[0]));
            }

            return ids;
        }
        /// <summary>
        /// Returns the distinct problem ids linked to level-0 contents of the course, in ascending
        /// order. Problems linked only to contents at other levels are not included.
        /// </summary>
        public static List<int> GetProblemIDsByCourseID(int courseID)
        {
            string sql = "select distinct problemid from problemscontents pc inner join content ct on pc.contentid=ct.contentid and ct.level=0 where ct.courseid=@courseid order by problemid";

            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();

            List<int> ids = new List<int>();
            dbHelper.Fill(table, sql, dbHelper.MakeInParam("courseid", courseID));
            foreach (DataRow dr in table.Rows)
            {
                ids.Add(Convert.ToInt32(dr[0]));
            }

            return ids;
        }
        /// <summary>
        /// Returns the ids of problems linked to the listed contents whose feature-1 value is the
        /// minimum of a listed partition. problemscontents is joined as rows, so a problem linked
        /// to two listed contents is returned twice.
        /// </summary>
        public static List<int> GetProblemIDsBySearch(string contentIDs, string partitionIDs)
        {
            string sql = "select p.PROBLEMID from Problem p inner join problemscontents pc on pc.problemid=p.problemid inner join problemsfeatures pfType on pfType.problemid=p.problemid and pfType.featureid=1 and pfType.SubjectID=-1 inner join featurepartition fp on fp.featureid=pfType.featureid and fp.minimum=pfType.value where pc.contentid in (" + SafeIntList(contentIDs) + ") and fp.featurepartitionid in (" + SafeIntList(partitionIDs) + ")order by pfType.value,p.PROBLEMGROUPID";


            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable table = new DataTable();

            List<int> ids = new List<int>();
            dbHelper.Fill(table, sql);
            foreach (DataRow dr in table.Rows)
            {
                ids.Add(Convert.ToInt32(dr[0].ToString()));
            }

            return ids;
        }
        /// <summary>
        /// Copies problems into a content as new rows. Each source group is cloned once and the new
        /// problems point to the clones. Feature values are re-mapped onto the target course's
        /// features and subjects, then each cloned group gets a hierarchy that lists only the
        /// copies. Returns true when it finishes; failures surface as exceptions.
        /// </summary>
        public static bool CopyProblems(string problemIDs, int contentID)
        {
            IDBHelper dbHelper = DBUtil.GetInstance();

            Dictionary<int, int> problemIDMap = new Dictionary<int, int>();
            Dictionary<int, int> problemgroupIDMap = new Dictionary<int, int>();

            // Ids are parsed with Convert.ToInt32, which accepts surrounding spaces and throws on
            // other text. The ids must be distinct, since a repeat makes problemIDMap.Add throw
            // after its second copy has already been inserted.
            string[] ps = problemIDs.Split(',');
            int problemID1 = 0;
            int targetProblemID = 0;
            PROBLEM p;
            PROBLEM newProblem;
            foreach (string problemID in ps)
            {
                problemID1 = Convert.ToInt32(problemID);
                p = PROBLEMService.GetProblem(problemID1);
                // A group is cloned before its first member so the new problem can take the new
                // group id right away. Later members of the same group reuse the mapped id.
                if (p.Problemgroupid > 0)
                {
                    if (!problemgroupIDMap.ContainsKey(p.Problemgroupid))
                    {
                        PROBLEMGROUP g = PROBLEMGROUPService.GetProblemGroup(p.Problemgroupid);
                        PROBLEMGROUP g1 = new PROBLEMGROUP();
                        g1.Preamble = g.Preamble;
                        g1.Scripts = g.Scripts;
                        // The clone copies only the preamble and scripts; its hierarchy is filled
                        // in the last loop, after all new problem ids are known.
                        int id = PROBLEMGROUPService.AddProblemGroup(g1);
                        problemgroupIDMap.Add(p.Problemgroupid, id);
                    }
                }
                newProblem = new PROBLEM();
                newProblem.Details = p.Details;
                newProblem.Scripts = p.Scripts;
                // AddProblem binds a fresh Guid of its own, so this value is not the one stored.
                // CreateID is left at its default value.
                newProblem.ProblemCode = Guid.NewGuid().ToString();
                if (p.Problemgroupid > 0)
                {
                    newProblem.Problemgroupid = problemgroupIDMap[p.Problemgroupid];
                }
                targetProblemID = PROBLEMService.AddProblem(newProblem);

                problemIDMap.Add(problemID1, targetProblemID);
                // The copy is linked only to the target content; the source problem's links are
                // not copied.
                Pro_ConService.AddProblemContents(targetProblemID, contentID);
            }

            // The target course, its features, its subjects and its subject-sensitive flag are
            // read once and used for every copied problem.
            int courseID = CONTENTService.GetCourseID(contentID);
            List<FEATURE> features = FEATUREService.GetFeaturesByCouID(courseID.ToString());
            List<int> subjectIDs = Cour_SubService.GetSubjectIDs(courseID);
            bool subjectSensitive = Convert.ToBoolean(COURSEService.GetCourseById(courseID).Subjectsensitive);

            string sql = string.Empty;

            foreach (KeyValuePair<int, int> kvp in problemIDMap)
            {
                int sourceProblemID = kvp.Key;
                int targetProblemID1 = kvp.Value;

                #region Copy Problem Features
                // The key subject of the source problem's course serves as a fallback subject. A
                // query that finds no row returns null from ExecuteScalar, which Convert.ToInt32
                // turns into 0.
                sql = "select keysubjectid from course where courseid in (select distinct courseid from content where contentid in (select contentid from problemscontents where problemid=@problemid))";
                int keySubjectID = Convert.ToInt32(dbHelper.ExecuteScalar(sql, dbHelper.MakeInParam("problemid", sourceProblemID)));
                // All feature rows of the source problem are loaded once and then filtered in
                // memory with DataTable.Select for each feature and subject.
                sql = "select subjectid,featureid,problemid,value from problemsfeatures where problemid=@problemid";
                DataTable dt = new DataTable();
                dbHelper.Fill(dt, sql, dbHelper.MakeInParam("problemid", sourceProblemID));
                foreach (FEATURE f in features)
                {
                    List<int> subjectIDList = new List<int>();
                    // Values are stored per subject only when both the target course and the
                    // feature are subject sensitive; otherwise a single subject -1 is used.
                    if (subjectSensitive && Convert.ToBoolean(f.SubjectSensitive))
                    {
                        subjectIDList.AddRange(subjectIDs);
                    }
                    else
                    {
                        subjectIDList.Add(-1);
                    }
                    double val = 0;
                    foreach (int subjectID in subjectIDList)
                    {
                        DataRow[] drs;
                        // A stored value matches when its subject is the requested one or -1; the
                        // first matching row is used. For feature 4 and subject 12 the filter is
                        // "problemid=… and featureid=4 and (subjectid=-1 or subjectid=12 )".
                        drs = dt.Select("problemid=" + sourceProblemID + " and featureid=" + f.FeatureID + " and (subjectid=-1 or subjectid=" + subjectID + " )");
                        if (drs.Length == 0)
                        {
                            // When nothing matches, the value stored for the source course's key
                            // subject is tried instead, for example subject 5.
                            drs = dt.Select("problemid=" + sourceProblemID + " and featureid=" + f.FeatureID + " and (subjectid=-1 or subjectid=" + keySubjectID + " )");
                        }
                        if (drs.Length > 0)
                        {
                            val = Convert.ToDouble(drs[0]["value"]);
                            // For enumeration features, the partition holding the value is looked
                            // up and registered for the target course if it is not already there,
                            // so the course's partition list covers every copied value.
                            if (f.Type == Convert.ToInt32(FEATURE.FEATURETYPE.Enumeration))
                            {
                                FEATUREPARTITION fp = FEATUREPARTITIONService.GetFeaturePartitonByValue(f.FeatureID, val);
                                int partitionID = fp.FeaturepartitionID;
                                bool exist = Course_FeaService.CheckCourseFeaturePartitionExist(courseID, partitionID);
                                if (!exist)
                                {
                                    Course_FeaService.AddCourseFeaturePartitions(courseID, partitionID, 0);
                                }
                            }
                            Pro_FeaService.SaveProblemFeature(targetProblemID1, f.FeatureID, subjectID, val);
                        }
                        else
                        {
                            // With no source value, scalar features get the feature's default and
                            // other types get no row at all.
                            if (f.Type == Convert.ToInt32(FEATURE.FEATURETYPE.Scalar))
                            {
                                Pro_FeaService.SaveProblemFeature(targetProblemID1, f.FeatureID, subjectID, f.DefaultValue);
                            }
                        }
                    }
                }
                #endregion
            }

            #region Copy ProblemGroup Information
            // Rebuilds each cloned group's hierarchy after all copies exist, so old ids can be
            // translated to new ones.
            foreach (KeyValuePair<int, int> kvp in problemgroupIDMap)
            {
                int sourceProblemgroupID = kvp.Key;
                int targetProblemgroupID1 = kvp.Value;

                string hierarchy = PROBLEMGROUPService.GetProblemGroup(sourceProblemgroupID).Problemhierarchy;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(hierarchy);
                XmlDocument hierarchyDoc = new XmlDocument();
                hierarchyDoc.LoadXml("<PROBLEMS></PROBLEMS>");
                // Source order is kept. Members that were not part of this copy are left out, so a
                // group copied partially contains only the copied members.
                foreach (XmlElement e in doc.DocumentElement.ChildNodes)
                {
                    problemID1 = Convert.ToInt32(e.GetAttribute("ID"));
                    if (problemIDMap.ContainsKey(problemID1))
                    {
                        XmlElement problemElement = hierarchyDoc.CreateElement("PROBLEM");
                        problemElement.SetAttribute("ID", problemIDMap[problemID1].ToString());
                        hierarchyDoc.DocumentElement.AppendChild(problemElement);
                    }
                }

                // The target group is re-read before saving so that ModifyProblemGroup receives a
                // full object carrying the new hierarchy.
                PROBLEMGROUP g = PROBLEMGROUPService.GetProblemGroup(targetProblemgroupID1);
                g.Problemhierarchy = hierarchyDoc.OuterXml;
                PROBLEMGROUPService.ModifyProblemGroup(g);
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Moves problems by adding links to the target content without creating new problems;
        /// existing links are not removed here. For problems whose current course differs from the
        /// target, feature rows are rewritten in place for the target course. Groups that are only
        /// partly moved are split: the moved members get a new group. Returns true when it
        /// finishes.
        /// </summary>
        public static bool MoveProblems(string problemIDs, int contentID)
        {
            IDBHelper dbHelper = DBUtil.GetInstance();

            #region Copy Features

            string sql = string.Empty;

            Dictionary<int, int> problemIDMap = new Dictionary<int, int>();

            // The target course context is read once for all problems, as in CopyProblems.
            int courseID = CONTENTService.GetCourseID(contentID);
            List<FEATURE> features = FEATUREService.GetFeaturesByCouID(courseID.ToString());
            List<int> subjectIDs = Cour_SubService.GetSubjectIDs(courseID);
            bool subjectSensitive = Convert.ToBoolean(COURSEService.GetCourseById(courseID).Subjectsensitive);

            string[] ps = problemIDs.Split(',');
            int sourceCourseID;
            int problemID1 = 0;

            foreach (string problemID in ps)
            {
                // As in CopyProblems, Convert.ToInt32 accepts surrounding spaces and throws on
                // non-numeric ids.
                problemID1 = Convert.ToInt32(problemID);
                // GetCourseByProblemID gives 0 for a problem with no links, so such a problem
                // counts as coming from another course unless the target course is 0.
                sourceCourseID = GetCourseByProblemID(problemID1);
                if (sourceCourseID != courseID)
                {
                    sql = "select keysubjectid from course where courseid in (select distinct courseid from content where contentid in (select contentid from problemscontents where problemid=@problemid))";
                    int keySubjectID = Convert.ToInt32(dbHelper.ExecuteScalar(sql, dbHelper.MakeInParam("problemid", problemID1)));
                    sql = "select subjectid,featureid,problemid,value from problemsfeatures where problemid=@problemid";
                    DataTable dt = new DataTable();
                    dbHelper.Fill(dt, sql, dbHelper.MakeInParam("problemid", problemID1));
                    foreach (FEATURE f in features)
                    {
                        List<int> subjectIDList = new List<int>();
                        if (subjectSensitive && Convert.ToBoolean(f.SubjectSensitive))
                        {
                            subjectIDList.AddRange(subjectIDs);
                        }
                        else
                        {
                            subjectIDList.Add(-1);
                        }
                        string problemsfeaturesidstr = string.Empty;
                        foreach (int subjectID in subjectIDList)
                        {
                            double val = 0;
                            DataRow[] drs;
                            // Unlike CopyProblems, this first test matches the exact subject only.
                            // When such a row exists it is kept as it is and nothing is written.
                            drs = dt.Select("problemid=" + problemID1 + " and featureid=" + f.FeatureID + " and (subjectid=" + subjectID + " )");
                            if (drs.Length == 0)
                            {
                                // With no exact row, a value for subject -1 or the key subject is
                                // copied into the target subject. Missing scalar values get the
                                // feature default, while other types get nothing.
                                drs = dt.Select("problemid=" + problemID1 + " and featureid=" + f.FeatureID + " and (subjectid=-1 or subjectid=" + keySubjectID + " )");
                                if (drs.Length > 0)
                                {
                                    val = Convert.ToDouble(drs[0]["value"]);
                                    if (f.Type == Convert.ToInt32(FEATURE.FEATURETYPE.Enumeration))
                                    {
                                        FEATUREPARTITION fp = FEATUREPARTITIONService.GetFeaturePartitonByValue(f.FeatureID, val);
                                        int partitionID = fp.FeaturepartitionID;
                                        bool exist = Course_FeaService.CheckCourseFeaturePartitionExist(courseID, partitionID);
                                        if (!exist)
                                        {
                                            Course_FeaService.AddCourseFeaturePartitions(courseID, partitionID, 0);
                                        }
                                    }
                                    Pro_FeaService.SaveProblemFeature(problemID1, f.FeatureID, subjectID, val);
                                }
                                else
                                {
                                    if (f.Type == Convert.ToInt32(FEATURE.FEATURETYPE.Scalar))
                                    {
                                        Pro_FeaService.SaveProblemFeature(problemID1, f.FeatureID, subjectID, f.DefaultValue);
                                    }
                                }
                            }
                            // Collects the subjects kept for this feature, for example "-1" or
                            // "3,5,8". The list is never empty, because subjectIDList holds at
                            // least -1 or the course's subjects.
                            problemsfeaturesidstr += (string.IsNullOrEmpty(problemsfeaturesidstr) ? "" : ",") + subjectID.ToString();
                        }
                        //删除无效的问题分数特征
                        sql = "delete from problemsfeatures where problemid=@problemid and featureid=@featureid and subjectid not in (" + problemsfeaturesidstr + ")";
                        // Removes this feature's rows for subjects outside the kept list. For
                        // example, a feature stored per subjects 3 and 4 that is no longer subject
                        // sensitive ends up with only its -1 row. Features that the target course
                        // lacks are left untouched.
                        dbHelper.ExecuteNonQuery(sql, dbHelper.MakeInParam("problemid", problemID1), dbHelper.MakeInParam("featureid", f.FeatureID));
                    }
                }
                // Every listed problem is linked to the target content, whether or not its
                // features were re-mapped.
                Pro_ConService.AddProblemContents(problemID1, contentID);
            }
            #endregion

            #region Copy ProblemGroup
            // Collects the distinct groups touched by the moved problems; ungrouped problems are
            // excluded by the not-null test.
            sql = "select distinct ProblemGroupID from Problem where problemid in (" + SafeIntList(problemIDs) + ") and problemGroupID is not null";
            List<int> problemGroupIDList = new List<int>();
            DataTable dtDis = new DataTable();
            dbHelper.Fill(dtDis, sql);
            foreach (DataRow dr in dtDis.Rows)
            {
                int problemgroupID = Convert.ToInt32(dr["ProblemGroupID"]);
                PROBLEMGROUP problemGroup = PROBLEMGROUPService.GetProblemGroup(problemgroupID);
                // Counts the group members that are not being moved. Zero means the whole group
                // moves, and it keeps its id and hierarchy.
                sql = "select count(*) from Problem where ProblemGroupID=@problemgroupid and problemid not in (" + SafeIntList(problemIDs) + ")";
                object obj = dbHelper.ExecuteScalar(sql, dbHelper.MakeInParam("problemgroupid", problemgroupID));
                if (Convert.ToInt32(obj) > 0)
                {
                    // Reads which of the moved problems belong to this group; these become the
                    // members of the new group.
                    sql = "select problemid from Problem where ProblemGroupID=@problemgroupid and problemid in (" + SafeIntList(problemIDs) + ")";
                    DataTable dt1 = new DataTable();
                    dbHelper.Fill(dt1, sql, dbHelper.MakeInParam("problemgroupid", problemgroupID));

                    PROBLEMGROUP p = new PROBLEMGROUP();
                    p.Preamble = problemGroup.Preamble;
                    p.Scripts = problemGroup.Scripts;

                    XmlDocument doc = new XmlDocument();
                    XmlDocument hierarchyDoc = new XmlDocument();

                    doc.LoadXml(problemGroup.Problemhierarchy);
                    hierarchyDoc.LoadXml("<PROBLEMS></PROBLEMS>");

                    // Walks the old hierarchy in order and keeps only the moved members, so the
                    // new group preserves their relative order.
                    foreach (XmlElement e in doc.DocumentElement.ChildNodes)
                    {
                        int problemID = Convert.ToInt32(e.GetAttribute("ID"));
                        var drs = dt1.Select("problemid=" + problemID);
                        if (drs.Length == 1)
                        {
                            XmlElement problemElement = hierarchyDoc.CreateElement("PROBLEM");
                            problemElement.SetAttribute("ID", problemID.ToString());
                            hierarchyDoc.DocumentElement.AppendChild(problemElement);
                        }
                    }
                    p.Problemhierarchy = hierarchyDoc.OuterXml;
                    // The new group gets the old preamble, scripts and the filtered hierarchy, and
                    // its id is used to repoint the moved members.
                    int targetProblemgroupID = PROBLEMGROUPService.AddProblemGroup(p);
                    string problemIDs1 = string.Empty;
                    foreach (DataRow dr1 in dt1.Rows)
                    {
                        // The ids come from the database, so the list pasted into the update holds
                        // only numbers.
                        problemIDs1 += (string.IsNullOrEmpty(problemIDs1) ? "" : ",") + Convert.ToString(dr1["problemid"]);
                    }
                    sql = "update Problem set ProblemGroupID=@problemgroupid where problemid in (" + problemIDs1 + ")";
                    dbHelper.ExecuteNonQuery(sql, dbHelper.MakeInParam("problemgroupid", targetProblemgroupID));
                }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// Same as GetAllProblems, but limited to problems linked to any content of the course. The
        /// distinct subquery keeps each problem to one row even when it is linked to several of the
        /// course's contents.
        /// </summary>
        public static List<PROBLEM> GetProblemByCourseID(int courseid, bool bLoadDetails)
        {
            // The \n characters only break lines in the SQL text. The DETAILS column follows the
            // same bLoadDetails toggle as GetAllProblems.
            string sql = "select p.PROBLEMID, p.PROBLEMGROUPID " + (bLoadDetails ? ",p.DETAILS" : "")
    + " ,p.SCRIPTS from PROBLEM p \n inner join (select distinct problemid from problemscontents \n where contentid in (select contentid from content where courseid = @courseid)) as b \n on p.problemid = b.problemid";

            IDBHelper dbHelper = DBUtil.GetInstance();
            List<PROBLEM> problems = new List<PROBLEM>();

            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql, dbHelper.MakeInParam("courseid", courseid));

            PROBLEM p;
            foreach (DataRow dr in dt.Rows)
            {
                p = new PROBLEM();
                p.Problemid = int.Parse(dr["PROBLEMID"].ToString());
                p.Problemgroupid = Convert.ToInt32(DBUtil.DB2Value(dr["PROBLEMGROUPID"], 0));
                // Must match the conditional select list; reading DETAILS when it was not selected
                // would throw.
                if (bLoadDetails)
                {
                    p.Details = dr["DETAILS"].ToString();
                }
                p.Scripts = DBUtil.DB2Value(dr["SCRIPTS"], "").ToString();

                problems.Add(p);

            }
            return problems;
        }
    }
}
