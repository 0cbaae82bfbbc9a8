/*
 * Reads and writes the COURSESFEATUREPARTITIONS link table, which ties courses to feature
 * partitions with a default weight, and joins it to FEATUREPARTITION and FEATURE to answer which
 * features or partitions a course uses. Each static method builds its SQL, takes a helper from
 * DBUtil.GetInstance(), passes values as named parameters made by MakeInParam, and then either
 * fills a DataTable and maps each row or runs a scalar or non-query command. No state is kept
 * between calls. checkPartitionByCouID and DelCou_ParByCouID use the same filter text, so the
 * first counts the rows the second would delete.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using Nature.Model;
using Nature.DAL.Util;
using System.Data.Common;

namespace Nature.DAL
{
    /// <summary>
    /// All members are static and the class holds no fields, so each call gets its own helper and
    /// DataTable.
    /// </summary>
    public class Course_FeaService
    {
        /// <summary>
        /// Returns every link row for all courses, in whatever order the database returns them,
        /// because the query has no filter or ORDER BY.
        /// </summary>
        public static List<COURSESFEATUREPARTITIONS> GetAllCourseFeaturePartitions()
        {
            string sql = "select DEFAULTWEIGHT,LASTUPDATED, COURSEID,FEATUREPARTITIONID from COURSESFEATUREPARTITIONS";
            List<COURSESFEATUREPARTITIONS> fdc = new List<COURSESFEATUREPARTITIONS>();
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql);
            COURSESFEATUREPARTITIONS fdcPartition;
            foreach (DataRow dr in dt.Rows)
            {
                fdcPartition = new COURSESFEATUREPARTITIONS();
                // The weight is parsed from the cell's text with the current culture, so a NULL
                // weight throws FormatException instead of giving a default.
                fdcPartition.Defaultweight = float.Parse(dr[0].ToString());
                // Convert.ToDateTime throws InvalidCastException on a NULL LASTUPDATED cell, so
                // every row must carry a date.
                fdcPartition.Lastupdated = Convert.ToDateTime(dr[1]);
                fdcPartition.CourseID = Convert.ToInt32(dr[2]);
                fdcPartition.FeaturepartitionID = Convert.ToInt32(dr[3]);
                fdc.Add(fdcPartition);
            }
            return fdc;
        }

        /// <summary>
        /// Maps rows the same way as GetAllCourseFeaturePartitions, but only for one course; a
        /// course with no links gives an empty list, not null.
        /// </summary>
        public static List<COURSESFEATUREPARTITIONS> GetCourseFeaturePartitionsByCouID(int couid)
        {
            string sql = "select DEFAULTWEIGHT,LASTUPDATED,COURSEID,FEATUREPARTITIONID from COURSESFEATUREPARTITIONS where COURSEID=@COURSEID";
            List<COURSESFEATUREPARTITIONS> fdc = new List<COURSESFEATUREPARTITIONS>();
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql, dbHelper.MakeInParam("COURSEID", couid));
            COURSESFEATUREPARTITIONS fdcPartition;
            foreach (DataRow dr in dt.Rows)
            {
                fdcPartition = new COURSESFEATUREPARTITIONS();
                fdcPartition.Defaultweight = float.Parse(dr[0].ToString());
                fdcPartition.Lastupdated = Convert.ToDateTime(dr[1]);
                fdcPartition.CourseID = Convert.ToInt32(dr[2]);
                fdcPartition.FeaturepartitionID = Convert.ToInt32(dr[3]);
                fdc.Add(fdcPartition);
            }
            return fdc;  
        }

        public static List<int> GetFeatureIDsByCouID(int courseid)
        {
            // DISTINCT is needed because a feature reaches the course through each of its linked
            // partitions. For example, if feature 5 has partitions 11 and 12 both linked to the
            // course, the joins give two rows and the result holds 5 once.
            string sql = "SELECT DISTINCT a.FeatureID ";
            sql += "FROM FEATURE a, FEATUREPARTITION b,COURSESFEATUREPARTITIONS c ";
            sql += "WHERE a.FEATUREID=b.FEATUREID AND b.FeaturePartitionID=c.Featurepartitionid ";
            sql += "AND c.CourseID=@courseid";
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<int> featureIDs = new List<int>();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql, dbHelper.MakeInParam("courseid", courseid));
            foreach (DataRow dr in dt.Rows)
            {
                // The unboxing cast only works when the column comes back as a 32-bit int; any
                // other numeric type throws InvalidCastException, unlike the Convert.ToInt32 used
                // in GetCourseDic.
                featureIDs.Add((int)dr[0]);
            }
            return featureIDs;
        }

        /// <summary>
        /// 根据FeatureID 得到CourseID
        /// </summary>
        /// <param name="featureID"></param>
        public static List<int> GetCourseDic(int featureID)
        {
            // Runs the joins of GetFeatureIDsByCouID in the other direction and returns each
            // course that links at least one partition of the given feature, listed once.
            string sql = "SELECT DISTINCT c.CourseID ";
            sql += "FROM FEATURE a, FEATUREPARTITION b,COURSESFEATUREPARTITIONS c ";
            sql += "WHERE a.FEATUREID=b.FEATUREID AND b.FeaturePartitionID=c.Featurepartitionid ";
            sql += "AND a.FeatureID = @featureID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<int> courseIDs = new List<int>();
            DataTable dt = new DataTable();
            DbParameter[] paras = { dbHelper.MakeInParam("featureID", featureID) };
            dbHelper.Fill(dt,sql,paras);
            foreach (DataRow dr in dt.Rows)
            {
                courseIDs.Add(Convert.ToInt32(dr[0]));
            }
            return courseIDs;
        }

        public static List<FEATURE> GetFeaturesByCouID(int couid)
        {
            // DISTINCT here compares all seven selected columns, and the ORDER BY on type hands
            // callers the features grouped by ascending type.
            string sql = "SELECT distinct a.FeatureID,a.[NAME],a.Type,a.FEATUREFORMATID,a.MINIMUM,a.MAXIMUM,a.DEFAULTVALUE ";
            sql += "FROM FEATURE a, FEATUREPARTITION b,COURSESFEATUREPARTITIONS c";
            sql += " WHERE a.FEATUREID=b.FEATUREID AND b.FeaturePartitionID=c.Featurepartitionid ";
            sql += "AND c.CourseID=@courseid order by a.type asc";
            int featureFormatID = 0;
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<FEATURE> features = new List<FEATURE>();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql, dbHelper.MakeInParam("courseid", couid));
            FEATURE feature;
            foreach (DataRow dr in dt.Rows)
            {
                feature = new FEATURE();
                feature.FeatureID = Convert.ToInt32(dr[0]);
                feature.Name = dr[1].ToString();
                feature.Type = Convert.ToInt32(dr[2]);
                // Columns are read out of SELECT order: indexes 4 to 6 fill minimum, maximum and
                // default, and the format ID at index 3 is read afterwards. Each float is parsed
                // as text, so a NULL bound throws FormatException.
                feature.Minimum = float.Parse(dr[4].ToString());
                feature.Maximum = float.Parse(dr[5].ToString());
                feature.DefaultValue = float.Parse(dr[6].ToString());
                featureFormatID = int.Parse(dr[3].ToString());
                // Each row triggers one more lookup through FEATUREFORMATService, so a course with
                // n distinct features costs n + 1 round trips.
                feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureFormatID);
                features.Add(feature);
            }
            return features;  
        }

        public static List<int> GetFeaturePartitionIDsByCouID(int courseid, int featureID)
        {
            // The subquery restricts the result to partitions linked to the course, and the outer
            // filter keeps only those belonging to the given feature.
            string sql = "SELECT featurepartitionid ";
           
            sql += "FROM FEATUREPARTITION ";
            sql += "WHERE FEATUREPARTITIONID IN ";
            sql += "(SELECT FEATUREPARTITIONID FROM COURSESFEATUREPARTITIONS WHERE COURSEID = @courseid) ";
            sql += "AND FEATUREID = @featureID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<int> partitionIDs = new List<int>();
            DataTable dt = new DataTable();
            DbParameter[] paras = { dbHelper.MakeInParam("courseid", courseid), dbHelper.MakeInParam("featureID", featureID) };
            dbHelper.Fill(dt,sql,paras);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Same unboxing rule as in GetFeatureIDsByCouID: the column must be a 32-bit
                    // int.
                    partitionIDs.Add((int)dr[0]);
                }
                return partitionIDs;
            }
            return null;
        }

        public static List<FEATUREPARTITION> GetFeaturePartitionsByCouID(int courseid, int featureID)
        {
            // Uses the same filter as GetFeaturePartitionIDsByCouID but loads whole partition
            // rows.
            string sql = "SELECT FEATUREPARTITIONID,FEATUREPARTITIONNUMBER,MINIMUM ,MAXIMUM,EXTPROPERTIES,NAME,DESCRIPTION,LASTUPDATED,FEATUREID ";
            sql += " FROM FEATUREPARTITION ";
            sql += "WHERE FEATUREPARTITIONID IN ";
            sql += "(SELECT FEATUREPARTITIONID FROM COURSESFEATUREPARTITIONS WHERE COURSEID = @courseid) ";
            sql += "AND FEATUREID = @featureID";
            int featureid = 0;
            IDBHelper dbHelper = DBUtil.GetInstance();
            List<FEATUREPARTITION> lfp = new List<FEATUREPARTITION>();
            DataTable dt = new DataTable();
            DbParameter[] paras = { dbHelper.MakeInParam("courseid", courseid), dbHelper.MakeInParam("featureID", featureID) };
            dbHelper.Fill(dt, sql, paras);
            FEATUREPARTITION fdcPartition;
            foreach (DataRow dr in dt.Rows)
            {
                fdcPartition = new FEATUREPARTITION();
                fdcPartition.FeaturepartitionID = Convert.ToInt32(dr[0]);
                fdcPartition.FeaturepartitionNumber = Convert.ToInt32(dr[1]);
                fdcPartition.Minimum = float.Parse(dr[2].ToString());
                fdcPartition.Maximum = float.Parse(dr[3].ToString());
                fdcPartition.ExtProperties = dr[4].ToString();
                fdcPartition.Name = dr[5].ToString();
                fdcPartition.Description = dr[6].ToString();
                fdcPartition.Lastupdated = Convert.ToDateTime(dr[7]);
                // The WHERE clause fixes FEATUREID to the featureID argument, so this value is the
                // same on every row. The GetFeature call below therefore loads the same feature
                // once for each partition returned.
                featureid = Convert.ToInt32(dr[8]);
                fdcPartition.Feature = FEATUREService.GetFeature(featureid);
                lfp.Add(fdcPartition);
            }
            return lfp;
        }

        /// <summary>
        /// 根据课程id和俩学的特征ID判断这个特征是否存在于这门课程中
        /// </summary>
        /// <param name="courseid"></param>
        /// <param name="featurepartitionid"></param>
        /// <returns></returns>
        public static bool CheckCourseFeaturePartitionExist(int courseid, int featurepartitionid)
        {
            // Counts links for the exact course and partition pair. Any count above zero returns
            // true, so duplicate link rows also give true.
            string sql = "select count(*) from COURSESFEATUREPARTITIONS where courseid =@courseid  and featurepartitionid = @featurepartitionid";
            IDBHelper dbHelper = DBUtil.GetInstance();
            int a = Convert.ToInt32(dbHelper.ExecuteScalar(sql, dbHelper.MakeInParam("courseid",courseid), dbHelper.MakeInParam("featurepartitionid",featurepartitionid)));
            if (a>0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the course's linked partition IDs that are neither in the comma-separated list
        /// nor partitions of a feature with [system]=1 and type 1. For example, with list "3,7",
        /// and a course linking 3, 5, 7 and 9 where 9 belongs to such a system feature, the result
        /// is [5].
        /// </summary>
        public static List<int> GetFeaturePartitionIDs(string list,int courseid)
        {
            List<string> ids = new List<string>();
            foreach (string item in (list ?? string.Empty).Split(','))
            {
                int id;
                if (int.TryParse(item.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // Only values that parse as int reach this concatenated list, rejoined in invariant
            // digits, so the text spliced into the SQL is digits and commas only. For example, "3,
            // x,7" becomes "3,7". When nothing in the input parses, including a null or empty
            // string, DALUtil.NoIDs leaves out no partition.
            string sql = "select featurepartitionid from COURSESFEATUREPARTITIONS where featurepartitionid not in (" + (ids.Count > 0 ? string.Join(",", ids) : DALUtil.NoIDs) + ") and courseid = @courseid and featurepartitionid not in (select featurepartitionid from featurepartition";
            // This subquery drops every partition of a system feature of type 1, whatever the list
            // holds.
            sql +=" where featureid in (select featureid from feature where [system]=1 and type = 1))";
            List<int> partitionIDs = new List<int>();
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql, dbHelper.MakeInParam("courseid", courseid));
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    partitionIDs.Add((int)dr[0]);
                }
                return partitionIDs;
            }
            return null;
        }

        public static List<int> GetFeaturePartitionIDsByFeatureType(int courseid,int featureType)
        {
            // The "\n\r" pairs are whitespace to the SQL parser. The inner joins drop links whose
            // partition or feature row is missing. There is no DISTINCT, so each link row adds one
            // ID.
            string sql = "select cfp.FeaturePartitionID from CoursesFeaturePartitions cfp \n\r inner join FeaturePartition fp on cfp.FeaturePartitionID=fp.FeaturePartitionID inner join Feature f on f.FeatureID=fp.FeatureID \n\r where cfp.CourseID=@courseid and f.Type=@featuretype";
            List<int> partitionIDs = new List<int>();
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbHelper.Fill(dt, sql, dbHelper.MakeInParam("courseid", courseid), dbHelper.MakeInParam("featuretype", featureType));
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // As above, the cast needs the column to come back as a 32-bit int.
                    partitionIDs.Add((int)dr[0]);
                }
                return partitionIDs;
            }
            return null;
        }

        /// <summary>
        /// Only the three columns are written; LASTUPDATED is not supplied. Returns true when the
        /// insert affected at least one row. CheckCourseFeaturePartitionExist runs the matching
        /// count on the same pair.
        /// </summary>
        public static bool AddCourseFeaturePartitions(int courseID, int featurepartitionID, float defaultweight)
        {
            string sql = "insert into COURSESFEATUREPARTITIONS (COURSEID,FEATUREPARTITIONID,DEFAULTWEIGHT) ";
            sql += "values (@COURSEID,@FEATUREPARTITIONID,@DEFAULTWEIGHT)";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] paras = { dbHelper.MakeInParam("COURSEID",courseID), dbHelper.MakeInParam("FEATUREPARTITIONID",featurepartitionID), dbHelper.MakeInParam("DEFAULTWEIGHT",defaultweight) };
            int a = dbHelper.ExecuteNonQuery(sql, paras);
            if (a>0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every link of the course. It returns false when the course had none, which is
        /// not an error.
        /// </summary>
        public static bool DelCourseFeaturePartitionByCouID(int courseid)
        {
            string sql = "delete from COURSESFEATUREPARTITIONS where COURSEID=@COURSEID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            int a = dbHelper.ExecuteNonQuery(sql, dbHelper.MakeInParam("COURSEID", courseid));
            if (a>0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the partition from every course that links it, not just one.
        /// </summary>
        public static bool DelCourseFeaturePartitionByFeaID(int featurepartitionid)
        {
            string sql = "delete from COURSESFEATUREPARTITIONS where FEATUREPARTITIONID=@FEATUREPARTITIONID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            int a = dbHelper.ExecuteNonQuery(sql, dbHelper.MakeInParam("FEATUREPARTITIONID", featurepartitionid));
            if (a>0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes only the rows for this course and partition pair. It returns false if no such
        /// link existed.
        /// </summary>
        public static bool DelCourseFeaturePartitions(int courseid, int featurepartitionid)
        {
            string sql = "delete from COURSESFEATUREPARTITIONS where FEATUREPARTITIONID=@FEATUREPARTITIONID and COURSEID=@COURSEID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            int a = dbHelper.ExecuteNonQuery(sql, dbHelper.MakeInParam("COURSEID", courseid),dbHelper.MakeInParam("FEATUREPARTITIONID",featurepartitionid));
            if (a>0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查因为课程的特征分区发生变化后引起的孤立数据
        /// </summary>
        /// <param name="courseID">课程ID</param>
        /// <param name="type">特征类型</param>
        /// <returns></returns>
        public static bool checkPartitionByCouID(int courseID, int type)
        { 
            // Counts the course's links whose partition belongs neither to a system feature of
            // type 1 nor to any feature of the given type. For example, with type 2 and a course
            // linking one partition of a type-2 feature and one of a type-3 feature, only the
            // type-3 link counts, so the result is true.
            string sql= "select count(*) from coursesfeaturepartitions where featurepartitionid not in";
            sql += " (select featurepartitionid from featurepartition where featureid in (select featureid from feature where";
            sql += " [system]=1 and type = 1)  or featureid in (select featureid from feature where type = @type)) and courseid =@courseID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] paras = { dbHelper.MakeInParam("type", type), dbHelper.MakeInParam("courseID",courseID) };
            int a = Convert.ToInt32(dbHelper.ExecuteScalar(sql, paras));
            if (a>0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 处理因为课程的特征分区发生变化后引起的孤立数据
        /// </summary>
        /// <param name="courseID">课程ID</param>
        /// <param name="type">特征类型</param>
        /// <returns></returns>
        public static bool DelCou_ParByCouID(int courseID, int type)
        {
            // Deletes exactly the links that checkPartitionByCouID counts for the same course and
            // type. It returns true when at least one row was removed.
            string sql = "delete from coursesfeaturepartitions where featurepartitionid not in ";
            sql += " (select featurepartitionid from featurepartition where featureid in (select featureid from feature ";
            sql += " where [system]=1 and type = 1) or featureid in (select featureid from feature where type = @type)";
            sql += " )and courseid =@courseID";    
            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] paras = { dbHelper.MakeInParam("type", type), dbHelper.MakeInParam("courseID", courseID) };
            int a = dbHelper.ExecuteNonQuery(sql,paras);     
            if (a > 0)
                return true;
            return false;
        }

        /// <summary>
        /// 处理因为课程的特征分区发生变化后引起的孤立数据
        /// </summary>
        /// <param name="courseid">课程ID</param>
        /// <param name="featurePartionID">特征分区ID</param>
        /// <returns></returns>
        public static bool DelProblemsFeaturesByFP(int courseid, int featurePartionID)
        {
            IDBHelper dbHelper = DBUtil.GetInstance();
            // The work is done by the stored procedure sp_drop_course_featurepartition, which
            // receives the course and partition IDs. Its result is not read, so the method returns
            // true once ExecuteProcedure returns.
            string sql = "sp_drop_course_featurepartition";
            dbHelper.ExecuteProcedure(sql, dbHelper.MakeInParam("courseid", courseid), dbHelper.MakeInParam("featurepartitionid", featurePartionID));
            return true;       
        }
    }
}
