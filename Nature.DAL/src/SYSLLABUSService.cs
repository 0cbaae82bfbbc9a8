/*
 * Reads and writes SYLLABUS rows, each pairing a content id with a subject id and carrying a
 * DEFAULTWEIGHT and a REQUIREMENT. The list readers map columns by position, then resolve each
 * row's ids into objects through CONTENTService.GetContentByID and SUBJECTService.GetSubject. A
 * query returning n rows therefore makes 2n further lookups. A SUBJECTID of -1 marks a general row
 * that GetSyllabus and the two-argument GetTime use when no row exists for the given subject.
 * Writes and deletes return true when at least one row changed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using Nature.Model;
using Nature.DAL.Util;

namespace Nature.DAL
{
    public class SYSLLABUSService
    {
        /// <summary>
        /// 用来获得所有可用的syllabus，但不是全独有，所以可能会出现重复的数据
        /// </summary>
        /// <returns></returns>
        public static List<SYSLLABUS> GetAllSyllabus()
        {
            string strSql = "select DEFAULTWEIGHT, REQUIREMENT, CONTENTID, SUBJECTID from SYLLABUS";

            // Scratch holders, overwritten for each row before its lookups.
            int contentid = 0;
            int subjectid = 0;

            List<SYSLLABUS> result = new List<SYSLLABUS>();

            IDBHelper db = DBUtil.GetInstance();

            DataTable dt = new DataTable();
            db.Fill(dt, strSql);

            foreach (DataRow row in dt.Rows)
            {
                SYSLLABUS sys = new SYSLLABUS();
                // DEFAULTWEIGHT is parsed from its text with float.Parse in the current culture,
                // so a DBNull weight throws FormatException. REQUIREMENT is first passed through
                // DB2Value with 0 as the fallback.
                sys.Defaultweight = float.Parse(row[0].ToString());
                sys.Requirement = float.Parse(DBUtil.DB2Value(row[1], 0).ToString());
                contentid = int.Parse(row[2].ToString());
                subjectid = int.Parse(row[3].ToString());

                // These are two extra database calls per row, made while the DataTable is already
                // fully loaded.
                sys.Content = CONTENTService.GetContentByID(contentid);
                sys.Subject = SUBJECTService.GetSubject(subjectid);

                result.Add(sys);
            }

            return result;
        }

        /// <summary>
        /// 根据contentid获得Syllabus
        /// </summary>
        /// <param name="conid"></param>
        /// <returns></returns>
        public static List<SYSLLABUS> GetSyllabusByConID(int conid)
        {
            string strSql = "select DEFAULTWEIGHT, REQUIREMENT, CONTENTID, SUBJECTID from SYLLABUS where CONTENTID=@CONTENTID";

            int contentid = 0;
            int subjectid = 0;

            List<SYSLLABUS> result = new List<SYSLLABUS>();

            IDBHelper db = DBUtil.GetInstance();

            DataTable dt = new DataTable();
            // The content id is bound through MakeParameters. The mapping loop that follows
            // matches GetAllSyllabus line for line.
            db.Fill(dt, strSql,
                db.MakeParameters("CONTENTID", conid));

            foreach (DataRow row in dt.Rows)
            {
                SYSLLABUS sys = new SYSLLABUS();
                sys.Defaultweight = float.Parse(row[0].ToString());
                sys.Requirement = float.Parse(DBUtil.DB2Value(row[1], 0).ToString());
                contentid = int.Parse(row[2].ToString());
                subjectid = int.Parse(row[3].ToString());

                sys.Content = CONTENTService.GetContentByID(contentid);
                sys.Subject = SUBJECTService.GetSubject(subjectid);

                result.Add(sys);
            }

            return result;
        }

        /// <summary>
        /// 根据subjectid获得Syllabus
        /// </summary>
        /// <param name="subid"></param>
        /// <returns></returns>
        public static List<SYSLLABUS> GetSyllabusBySubID(int subid)
        {
            string strSql = "select DEFAULTWEIGHT, REQUIREMENT, CONTENTID, SUBJECTID from SYLLABUS where SUBJECTID=@SUBJECTID";

            int contentid = 0;
            int subjectid = 0;

            List<SYSLLABUS> result = new List<SYSLLABUS>();

            IDBHelper db = DBUtil.GetInstance();

            DataTable dt = new DataTable();
            // Same pattern as GetSyllabusByConID, with the filter on SUBJECTID instead.
            db.Fill(dt, strSql,
                db.MakeParameters("SUBJECTID", subid));

            foreach (DataRow row in dt.Rows)
            {
                SYSLLABUS sys = new SYSLLABUS();
                sys.Defaultweight = float.Parse(row[0].ToString());
                sys.Requirement = float.Parse(DBUtil.DB2Value(row[1], 0).ToString());
                contentid = int.Parse(row[2].ToString());
                subjectid = int.Parse(row[3].ToString());

                sys.Content = CONTENTService.GetContentByID(contentid);
                sys.Subject = SUBJECTService.GetSubject(subjectid);

                result.Add(sys);
            }

            return result;
        }

        public static SYSLLABUS GetSyllabus(int subid, int conid)
        {
            // Matches the row for this subject or the general row with SUBJECTID -1. DESC puts the
            // larger id first. For subid 5 with both rows present, 5 sorts ahead of -1, so the
            // first Read takes the specific row. A subid below -1, such as -3, sorts after -1 and
            // the general row wins.
            string strSql = "select DEFAULTWEIGHT, REQUIREMENT, CONTENTID, SUBJECTID from SYLLABUS where CONTENTID=@CONTENTID and (SUBJECTID=@SUBJECTID or SUBJECTID=-1) order by SUBJECTID DESC";

            int contentid = 0;
            int subjectid = 0;

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] param =
            {
                db.MakeInParam("CONTENTID",conid),
                db.MakeInParam("SUBJECTID",subid)
            };

            using (IDataReader dr = db.ExecuteReader(strSql, param))
            {
                // Only the first row is mapped. Null is returned when neither a specific row nor a
                // general row exists.
                if (dr.Read())
                {
                    SYSLLABUS sys = new SYSLLABUS();
                    sys.Defaultweight = float.Parse(dr[0].ToString());
                    sys.Requirement = float.Parse(DBUtil.DB2Value(dr[1], 0).ToString());
                    contentid = int.Parse(dr[2].ToString());
                    subjectid = int.Parse(dr[3].ToString());

                    sys.Content = CONTENTService.GetContentByID(contentid);
                    sys.Subject = SUBJECTService.GetSubject(subjectid);

                    dr.Close();
                    dr.Dispose();

                    return sys;
                }
                dr.Close();
                dr.Dispose();

                return null;
            }
        }

        /// <summary>
        /// Prefers the subject-specific row over the general one, as GetSyllabus does. Returns null
        /// when neither row matches.
        /// </summary>
        public static string GetTime(int subid, int conid)
        {
            string strSql = "select DEFAULTWEIGHT from SYLLABUS where CONTENTID=@CONTENTID and (SUBJECTID=@SUBJECTID or SUBJECTID=-1) order by SUBJECTID DESC";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] param =
            {
                db.MakeInParam("CONTENTID",conid),
                db.MakeInParam("SUBJECTID",subid)
            };

            using (IDataReader dr = db.ExecuteReader(strSql, param))
            {
                if (dr.Read())
                {
                    float weight = float.Parse(dr[0].ToString());

                    dr.Close();
                    dr.Dispose();

                    // The weight goes back as text from float.ToString in the current culture.
                    // UpdateSyllabus takes the same kind of text as its times argument and parses
                    // it.
                    return weight.ToString();
                }
                dr.Close();
                dr.Dispose();

                return null;
            }
        }

        public static string GetTime(int conid)
        {
            // There is no subject filter and no ORDER BY. When several subjects share this
            // content, the database decides which row's weight is read first.
            string strSql = "select DEFAULTWEIGHT from SYLLABUS where CONTENTID=@CONTENTID";

            IDBHelper db = DBUtil.GetInstance();

            using (IDataReader dr = db.ExecuteReader(strSql,db.MakeParameters("CONTENTID",conid)))
            {
                if (dr.Read())
                {
                    float weight = float.Parse(dr[0].ToString());

                    dr.Close();
                    dr.Dispose();

                    return weight.ToString();
                }
                dr.Close();
                dr.Dispose();

                return null;
            }
        }

        /// <summary>
        /// ContentID and SubjectID are read straight from sys.Content and sys.Subject while the
        /// parameters are built. If either is null, a NullReferenceException is thrown before any
        /// SQL is sent.
        /// </summary>
        public static bool AddSyllabus(SYSLLABUS sys)
        {
            string strSql = "insert into SYLLABUS (CONTENTID,SUBJECTID,DEFAULTWEIGHT,REQUIREMENT) values (@CONTENTID,@SUBJECTID,@DEFAULTWEIGHT,@REQUIREMENT)";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] param =
            {
                db.MakeInParam("CONTENTID",sys.Content.ContentID),
                db.MakeInParam("SUBJECTID",sys.Subject.SubjectID),
                db.MakeInParam("DEFAULTWEIGHT", DBUtil.Null2DB(sys.Defaultweight)),
                db.MakeInParam("REQUIREMENT", DBUtil.Null2DB(sys.Requirement))
            };

            int rows = db.ExecuteNonQuery(strSql, param);

            if (rows > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Removes this content's rows for every subject, including a -1 general row. Returns false
        /// when there were none.
        /// </summary>
        public static bool DelSyllabusByConID(int contentid)
        {
            string strSql = "delete from SYLLABUS where CONTENTID=@CONTENTID";

            IDBHelper db = DBUtil.GetInstance();

            int rows = db.ExecuteNonQuery(strSql,
                db.MakeParameters("CONTENTID",contentid));

            if (rows > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Removes this subject's rows across all contents. Returns false when there were none.
        /// </summary>
        public static bool DelSyllabusBySubID(int subjectid)
        {
            string strSql = "delete from SYLLABUS where SUBJECTID=@SUBJECTID";

            IDBHelper db = DBUtil.GetInstance();

            int rows = db.ExecuteNonQuery(strSql,
                db.MakeParameters("SUBJECTID",subjectid));

            if (rows > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// contentids is a comma-separated list of content ids. The delete runs only for the
        /// subject given and only when at least one entry parses.
        /// </summary>
        public static bool DelSyllabus(string contentids, int subjectid)
        {
            List<string> ids = new List<string>();
            foreach (string part in (contentids ?? "").Split(','))
            {
                int id;
                // Each part is trimmed and parsed, and parts that are not integers are dropped.
                // The IN list is rebuilt from the parsed values' own text, so " 12 ,abc,04"
                // becomes 12,4.
                if (int.TryParse(part.Trim(), out id))
                    ids.Add(id.ToString());
            }
            // Null, empty or all-invalid input returns false without any query.
            if (ids.Count == 0)
                return false;

            string strSql = "delete from SYLLABUS where CONTENTID in (" + string.Join(",", ids.ToArray()) + ") and (SUBJECTID=@SUBJECTID)";

            IDBHelper db = DBUtil.GetInstance();

            int rows = db.ExecuteNonQuery(strSql,
                db.MakeInParam("SUBJECTID",subjectid));

            if (rows > 0)
                return true;
            else
                return false;
        }

        public static bool ModifySyllabus(int conid, int oldsubid, int newsubid)
        {
            // NSUBJECTID and SUBJECTID are separate parameters: the old subject selects the row
            // and the new one replaces it. This moves a content's row from oldsubid to newsubid.
            string strSql = "update SYLLABUS set SUBJECTID=@NSUBJECTID,LASTUPDATED=getdate() where (CONTENTID=@CONTENTID and SUBJECTID=@SUBJECTID)";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] param =
            {
                db.MakeInParam("CONTENTID",conid),
                db.MakeInParam("NSUBJECTID",newsubid),
                db.MakeInParam("SUBJECTID",oldsubid)
            };

            int rows = db.ExecuteNonQuery(strSql, param);

            if (rows > 0)
                return true;
            else
                return false;
        }

        public static bool UpdateSyllabus(int conid, int subid, string times)
        {
            // times is written to DEFAULTWEIGHT, the value GetTime returns, and LASTUPDATED takes
            // the server's time.
            string strSql = "update SYLLABUS set DEFAULTWEIGHT=@DEFAULTWEIGHT,LASTUPDATED=getdate() where (CONTENTID=@CONTENTID and SUBJECTID=@SUBJECTID)";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] param =
            {
                db.MakeInParam("DEFAULTWEIGHT",float.Parse(times)),
                db.MakeInParam("CONTENTID",conid),
                db.MakeInParam("SUBJECTID",subid)
            };

            // False means no row matched this content and subject pair. No row is created in that
            // case.
            int rows = db.ExecuteNonQuery(strSql, param);

            if (rows > 0)
                return true;
            else
                return false;
        }
    }
}
