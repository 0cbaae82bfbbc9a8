/*
 * Reads and writes rows of the FEATUREPARTITION table, each a named value range from MINIMUM to
 * MAXIMUM under one feature, and maps them to FEATUREPARTITION models. Every method is static: it
 * takes a helper from DBUtil.GetInstance, runs its own SQL and reads columns by position or by
 * name, so the SELECT column order and the mapping code must change together. Most readers fill
 * Feature only after the row is read, through one FEATUREService.GetFeature call per row. Range
 * lookups match a value against both bounds inclusively. Comma-separated id strings from callers
 * go through ToIdList before being spliced into IN clauses, while single values go in as
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Nature.DAL.Util;
using Nature.Model;

namespace Nature.DAL
{
    /// <summary>
    /// Holds no fields, so calls share no state here beyond what DBUtil.GetInstance hands out.
    /// </summary>
    public class FEATUREPARTITIONService
    {
        /// <summary>
        /// Returns every partition in table order as the database gives it, with no ORDER BY, so
        /// callers should not rely on the order.
        /// </summary>
        public static List<FEATUREPARTITION> GetAllFeaturePartitions()
        {
            // The column order here fixes the dr[0]..dr[8] indexes read below.
            string sql = string.Format("select FEATUREPARTITIONID,FEATUREPARTITIONNUMBER,MINIMUM, MAXIMUM," +
                "EXTPROPERTIES,NAME,DESCRIPTION,LASTUPDATED,FEATUREID" +
            " from FEATUREPARTITION");
            int featureId = 0;
            IDBHelper db = DBUtil.GetInstance();
            List<FEATUREPARTITION> list = new List<FEATUREPARTITION>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            FEATUREPARTITION model;
            // Each row costs one extra GetFeature call, so the work grows with the number of
            // partitions.
            foreach (DataRow dr in dt.Rows)
            {
                model = new FEATUREPARTITION();
                model.FeaturepartitionID = Convert.ToInt32(dr[0]);
                model.FeaturepartitionNumber = Convert.ToInt32(dr[1]);
                // float.Parse runs on the text form of the column, so a NULL bound fails here
                // instead of giving a default.
                model.Minimum = float.Parse(dr[2].ToString());
                model.Maximum = float.Parse(dr[3].ToString());
                // ExtProperties and Description go through DB2Value with an empty-string fallback,
                // while Name uses a plain ToString.
                model.ExtProperties = DBUtil.DB2Value(dr[4], "").ToString();
                model.Name = dr[5].ToString();
                model.Description = DBUtil.DB2Value(dr[6], "").ToString();
                // Convert.ToDateTime throws on DBNull, so a row with no LASTUPDATED stops the
                // whole list.
                model.Lastupdated = Convert.ToDateTime(dr[7]);
                featureId = Convert.ToInt32(dr[8]);                
                model.Feature = FEATUREService.GetFeature(featureId);
                
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Returns only partition ids whose feature has [system]=1, for example ids 3 and 4 when
        /// only feature 2 has that flag and owns them.
        /// </summary>
        public static List<int> GetFPIDs()
        {
            string sql = string.Format("select featurepartitionid from featurepartition where featureid in (select featureid from feature where [system]=1)");
            List<int> list = new List<int>();
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(Convert.ToInt32(dr[0]));
            }
            return list;
        }
        //根据当前课程的featureid获取对应的featurepartition
        public static List<FEATUREPARTITION> GetFeaturePartitionsByFeatureID(int featureid)
        {
            string sql = string.Format("select FEATUREPARTITIONID,FEATUREPARTITIONNUMBER,MINIMUM ,MAXIMUM,EXTPROPERTIES,NAME,DESCRIPTION,LASTUPDATED,FEATUREID from FEATUREPARTITION where FEATUREID=@FEATUREID");
            int featureId = 0;
            IDBHelper db = DBUtil.GetInstance();
            List<FEATUREPARTITION> list = new List<FEATUREPARTITION>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql,db.MakeInParam("FEATUREID", featureid));
            FEATUREPARTITION model;
            foreach (DataRow dr in dt.Rows)
            {
                model = new FEATUREPARTITION();
                model.FeaturepartitionID = Convert.ToInt32(dr[0]);
                model.FeaturepartitionNumber = Convert.ToInt32(dr[1]);
                model.Minimum = float.Parse(dr[2].ToString());
                model.Maximum = float.Parse(dr[3].ToString());
                model.ExtProperties = DBUtil.DB2Value(dr[4], "").ToString();
                model.Name = dr[5].ToString();
                model.Description = DBUtil.DB2Value(dr[6], "").ToString();
                model.Lastupdated = Convert.ToDateTime(dr[7]);
                featureId = Convert.ToInt32(dr[8]);
                model.Feature = FEATUREService.GetFeature(featureId);
                list.Add(model);
            }
            return list;
        }

        #region 根据feaPartitionID得到一条数据实体
        /// <summary>
        /// 根据feaPartitionID得到一条数据实体
        /// </summary>
        public static FEATUREPARTITION GetFeaturePartiton(int featurePartitonID)
        {
            string sql = "select FEATUREPARTITIONID,FEATUREPARTITIONNUMBER, MINIMUM,MAXIMUM,EXTPROPERTIES,NAME,DESCRIPTION,LASTUPDATED,FEATUREID from FEATUREPARTITION where FEATUREPARTITIONID=@FEATUREPARTITIONID";
            int featureid = 0;
            IDBHelper dbhelper = DBUtil.GetInstance();
            // The reader is consumed before any nested lookup, so the feature query runs only
            // after this reader is released.
            using (IDataReader dr = dbhelper.ExecuteReader(sql, dbhelper.MakeInParam("FEATUREPARTITIONID", featurePartitonID)))
            {
                if (dr.Read())
                {
                    FEATUREPARTITION model = new FEATUREPARTITION();
                    model.FeaturepartitionID = Convert.ToInt32(dr[0]);
                    model.FeaturepartitionNumber = Convert.ToInt32(dr[1]);                    
                    model.Minimum = float.Parse(dr[2].ToString());
                    model.Maximum = float.Parse(dr[3].ToString());
                    model.ExtProperties = DBUtil.DB2Value(dr[4], "").ToString();
                    model.Name = dr[5].ToString();
                    model.Description = DBUtil.DB2Value(dr[6], "").ToString();
                    model.Lastupdated = Convert.ToDateTime(dr[7]);
                    featureid =Convert.ToInt32(dr[8]);
                    // Close and Dispose come before GetFeature so that call does not run while
                    // this reader is still open; the using block disposes it again on exit.
                    dr.Close();
                    dr.Dispose();
                    model.Feature = FEATUREService.GetFeature(featureid);
                    return model;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
        }
        #endregion
        /// <summary>
        /// Both bounds are inclusive, so a value equal to a boundary shared by two ranges matches
        /// both; for example 10 against 0-10 and 10-20. With no ORDER BY, the first row the
        /// database returns wins.
        /// </summary>
        public static FEATUREPARTITION GetFeaturePartitonByValue(int featureID,double value)
        {
            // @value arrives as a double while MINIMUM and MAXIMUM are read back as float, so a
            // value very close to a boundary may compare differently from its float form.
            string sql = "select FEATUREPARTITIONID,FEATUREPARTITIONNUMBER, MINIMUM,MAXIMUM,EXTPROPERTIES,NAME,DESCRIPTION,LASTUPDATED,FEATUREID from FEATUREPARTITION where  @value<=MAXIMUM and @value>=MINIMUM and FeatureID=@featureid";
             IDBHelper dbhelper = DBUtil.GetInstance();
            using (IDataReader dr = dbhelper.ExecuteReader(sql, dbhelper.MakeInParam("value", value), dbhelper.MakeInParam("featureid", featureID)))
            {
                if (dr.Read())
                {
                    FEATUREPARTITION model = new FEATUREPARTITION();
                    model.FeaturepartitionID = Convert.ToInt32(dr[0]);
                    model.FeaturepartitionNumber = Convert.ToInt32(dr[1]);
                    
                    model.Minimum = float.Parse(dr[2].ToString());
                    model.Maximum = float.Parse(dr[3].ToString());
                    model.ExtProperties = DBUtil.DB2Value(dr[4], "").ToString();
                    model.Name = dr[5].ToString();
                    model.Description = DBUtil.DB2Value(dr[6], "").ToString();
                    model.Lastupdated = Convert.ToDateTime(dr[7]);
                    // featureID is overwritten with the row's FEATUREID, which equals the argument
                    // because the WHERE clause filters on it.
                    featureID = Convert.ToInt32(dr[8]);
                    dr.Close();
                    dr.Dispose();
                    model.Feature = FEATUREService.GetFeature(featureID);
                    return model;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取第一个数据库中的Featurepartiton
        /// </summary>
        /// <returns></returns>
        public static FEATUREPARTITION GetFirstFeaturepartiton()
        {
            // The inner query picks one feature by ascending SYSTEM then TYPE, and the outer query
            // takes any one of its partitions, since it has no ORDER BY. With an empty feature
            // table the subquery yields NULL and nothing matches, so null is returned.
            string sql = string.Format("select top 1 FEATUREPARTITIONID,FEATUREPARTITIONNUMBER,MINIMUM, MAXIMUM,EXTPROPERTIES,NAME,DESCRIPTION,LASTUPDATED,FEATUREID from featurepartition where FEATUREID=(select top 1 (FEATUREID) from feature order by SYSTEM,TYPE)");
            int featureid = 0;
            IDBHelper dbhelper = DBUtil.GetInstance();
            using (IDataReader dr = dbhelper.ExecuteReader(sql))
            {
                if (dr.Read())
                {
                    FEATUREPARTITION model = new FEATUREPARTITION();
                    model.FeaturepartitionID = Convert.ToInt32(dr[0]);
                    model.FeaturepartitionNumber = Convert.ToInt32(dr[1]);
                    model.Minimum = float.Parse(dr[2].ToString());
                    model.Maximum = float.Parse(dr[3].ToString());
                    model.ExtProperties = DBUtil.DB2Value(dr[4], "").ToString();
                    model.Name = dr[5].ToString();
                    model.Description = DBUtil.DB2Value(dr[6], "").ToString();
                    model.Lastupdated = Convert.ToDateTime(dr[7]);
                    featureid = Convert.ToInt32(dr[8]);
                    dr.Close();
                    dr.Dispose();
                    model.Feature = FEATUREService.GetFeature(featureid);
                    return model;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
        }

        #region
        /// <summary>
        /// Same lookup with ExtProperties left unloaded.
        /// </summary>
        public static FEATUREPARTITION GetFeaturepartitionByProID(int problemid)
        {
            return GetFeaturepartitionByProID(problemid, false);
        }
        /// <summary>
        /// Finds the feature-1 partition whose MINIMUM equals the value stored for this problem
        /// under feature 1 with subjectid -1. If that subquery returns more than one row, the
        /// database raises an error; if it returns none, the method returns null.
        /// </summary>
        public static FEATUREPARTITION GetFeaturepartitionByProID(int problemid,bool loadExt)
        {
            // loadExt only appends the EXTPROPERTIES column, and columns are read by name below,
            // so the extra column does not shift any index.
            string sql="select FEATUREPARTITIONID,FEATUREPARTITIONNUMBER,NAME " + (loadExt?",EXTPROPERTIES":"") + " from featurepartition where featureid=1 and minimum = (select value from problemsfeatures where problemid = @problemid and featureid = 1 and subjectid = -1)";
            IDBHelper dbhelper = DBUtil.GetInstance();
            using (IDataReader dr = dbhelper.ExecuteReader(sql, dbhelper.MakeInParam("problemid", problemid)))
            {
                if (dr.Read())
                {
                    // Only id, number and name (plus ExtProperties when asked) are filled;
                    // Minimum, Maximum, Lastupdated and Feature keep their defaults.
                    FEATUREPARTITION model = new FEATUREPARTITION();
                    model.FeaturepartitionID = Convert.ToInt32(dr["FEATUREPARTITIONID"]);
                    model.FeaturepartitionNumber = Convert.ToInt32(dr["FEATUREPARTITIONNUMBER"]);
                    model.Name = dr["NAME"].ToString();
                    if(loadExt){
                        // Unlike the other readers this skips DB2Value and calls ToString
                        // directly.
                        model.ExtProperties=dr["EXTPROPERTIES"].ToString();
                    }
                    dr.Close();
                    dr.Dispose();
                    return model;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
        }
        #endregion

        #region 检测是否可以删除featurepartition
        /// <summary>
        /// Counts the partitions of a feature and returns true when there is at least one.
        /// </summary>
        public static bool CheckFeaturepartitionByFeaID(int featureid)
        {
            string sql = "select count(*) from FEATUREPARTITION where FEATUREID=@FEATUREID";
            IDBHelper dbHelp = DBUtil.GetInstance();
            int num = Convert.ToInt32(dbHelp.ExecuteScalar(sql, new SqlParameter("FEATUREID", featureid)));
            if (num > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 检查新加入的Feature是否存在
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="ID"></param>
        /// <param name="featureID"></param>
        /// <returns></returns>
        public static bool CheckFeaturePartitionName(string Name, string ID, string featureID)
        {
            string sql = "select * from FEATUREPARTITION where NAME=@name and FEATUREID=@FEATUREID";
            IDBHelper dbHelp = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            if (!string.IsNullOrEmpty(ID))
            {
                // The extra condition is added before Fill so both branches share the base name
                // and feature filter.
                sql = sql + " and FEATUREPARTITIONID <>@ID";
                // Convert.ToInt32 throws a FormatException if ID is not numeric text.
                dbHelp.Fill(dt, sql, dbHelp.MakeInParam("name", Name), dbHelp.MakeInParam("ID", Convert.ToInt32(ID)),
                    dbHelp.MakeInParam("FEATUREID", featureID));
            }
            else
            {
                dbHelp.Fill(dt, sql, dbHelp.MakeInParam("name", Name), dbHelp.MakeInParam("FEATUREID", featureID));
            }

            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public static int GetFeaturePartitionNumber()
        {
            // This yields one more than the highest existing id, for example 41 when the highest
            // is 40. On an empty table max() is NULL, which DB2Value turns into 0.
            string sql = "select max(FEATUREPARTITIONID)+1 from FEATUREPARTITION";
            IDBHelper dbHelp = DBUtil.GetInstance();
            // DB2Value maps the NULL from max() to the fallback before conversion, so
            // Convert.ToInt32 never sees DBNull.
            int num = Convert.ToInt32(DBUtil.DB2Value(dbHelp.ExecuteScalar(sql), 0));
            return num;
        }

        /// <summary>
        /// Returns the highest MAXIMUM among a feature's partitions, or the feature's own minimum
        /// when it has none. For example, ranges 0-10 and 10-20 give 20; with no partitions and a
        /// feature minimum of 5 it gives 5.
        /// </summary>
        public static float GetMaximumValueByFeatureID(int featureID)
        {
            // Len of the id text is positive whenever at least one row exists, for example 2 for
            // featureID 12. When there are no rows the subquery is NULL, the test is false and the
            // else branch runs. DISTINCT collapses the rows to one value, since they all share the
            // filtered featureID.
            string sql = "if (select distinct Len(ISNULL(featureID,'')) from featurepartition where featureID = @featureID) > 0 ";
            sql = sql + " select max(maximum) from featurepartition where featureid = @featureID ";
            sql = sql + " else ";
            sql = sql + " select minimum from feature where featureID = @featureID";
             IDBHelper dbhelper = DBUtil.GetInstance();
             float i = 0;
             using (IDataReader dr = dbhelper.ExecuteReader(sql, dbhelper.MakeInParam("featureID", featureID)))
             {
                 if (dr.Read())
                 {
                     // float.Parse fails if the selected value is NULL, for example a feature row
                     // whose minimum is NULL.
                     i = float.Parse(dr[0].ToString());
                     dr.Close();
                     dr.Dispose();
                     return i;
                 }
                 else
                 {
                     dr.Close();
                     dr.Dispose();
                     // -1 is returned only when the else branch finds no feature row with this id.
                     return -1;
                 }
             }
        }

        //判断这个feature是否有分劃
        public static bool GetHaspartitions(int featureID)
        {
            string sql = "select distinct Len(ISNULL(featureID,'')) from featurepartition where featureID = @featureID";
            IDBHelper dbhelper = DBUtil.GetInstance();
            
            using (IDataReader dr = dbhelper.ExecuteReader(sql, dbhelper.MakeInParam("featureID", featureID)))
            {
                if (dr.Read())
                {
                    return true;
                }
                else
                {
                    
                    return false;
                }
            }
        }

        /// <summary>
        /// 添加新的Featurepartition
        /// </summary>
        /// <param name="featurepartition"></param>
        /// <returns></returns>
        public static int AddFeaturePartition(FEATUREPARTITION featurepartition)
        {
            string sql = "insert into FEATUREPARTITION (FEATUREID,FEATUREPARTITIONNUMBER,MINIMUM,MAXIMUM,EXTPROPERTIES,NAME,DESCRIPTION,Created,CreateID,FeaturePartitionCode) values (@FEATUREID,@FEATUREPARTITIONNUMBER,@MINIMUM,@MAXIMUM,@EXTPROPERTIES,@NAME,@DESCRIPTION,getdate(),@createID,@FeaturePartitionCode)";
            IDBHelper dbHelp = DBUtil.GetInstance();
            DbParameter[] para =
            { dbHelp.MakeInParam("FEATUREID", featurepartition.Feature.FeatureID),
                 dbHelp.MakeInParam("FEATUREPARTITIONNUMBER", featurepartition.FeaturepartitionNumber),
                 
                dbHelp.MakeInParam("MINIMUM", featurepartition.Minimum),
                dbHelp.MakeInParam("MAXIMUM", featurepartition.Maximum),
                dbHelp.MakeInParam("EXTPROPERTIES", DBUtil.Null2DB(featurepartition.ExtProperties)),
                dbHelp.MakeInParam("NAME", featurepartition.Name),
                dbHelp.MakeInParam("DESCRIPTION",DBUtil.Null2DB(featurepartition.Description)),
                dbHelp.MakeInParam("createID",DBUtil.Null2DB(featurepartition.CreateID)),
                dbHelp.MakeInParam("FeaturePartitionCode",Guid.NewGuid().ToString())};
            // SELECT @@IDENTITY is appended to the insert so one ExecuteScalar round trip runs
            // both statements and returns the identity value generated by the insert.
            sql = sql + "SELECT @@IDENTITY";//获取新插入featurepartitionid
            int num = Convert.ToInt32(dbHelp.ExecuteScalar(sql, para));
            return num;
        }
        #endregion

        #region
        /// <summary>
        /// 根据Featurepartion的ID删除Featurepartition
        /// </summary>
        /// <param name="featuretitionID"></param>
        /// <returns></returns>
        public static bool DelFeaturePartition(int featuretitionID)
        {
            IDBHelper dbHelp = DBUtil.GetInstance();
            try
            {
                dbHelp.ExecuteProcedure("sp_drop_featurepartition",  dbHelp.MakeInParam("featurepartitionid", featuretitionID));
                return true;
            }
            catch(Exception e)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "FEATUREPARTITIONService.DelFeaturePartition", e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 根据Ait特征的ID修改Featurepartition
        /// </summary>
        /// <param name="featurepartition"></param>
        /// <returns></returns>
        public static bool ModifyFeaturePartition(FEATUREPARTITION featurepartition)
        {
            string sql = "";
            DbParameter[] para = null;
            IDBHelper dbHelp = DBUtil.GetInstance();

            // The short update, which leaves MINIMUM and MAXIMUM unchanged, is chosen only when
            // both bounds render as empty text; otherwise the bounds are overwritten too.
            if (string.IsNullOrEmpty(featurepartition.Minimum.ToString()) && string.IsNullOrEmpty(featurepartition.Maximum.ToString()))
            {
                sql = "update FEATUREPARTITION set FEATUREID=@FEATUREID,EXTPROPERTIES=@EXTPROPERTIES,NAME=@NAME,LASTUPDATED=getdate() where FEATUREPARTITIONID=@FEATUREPARTITIONID";
                para = new DbParameter[]{ dbHelp.MakeInParam("FEATUREPARTITIONID", featurepartition.FeaturepartitionID),
                dbHelp.MakeInParam("FEATUREID", featurepartition.Feature.FeatureID),
                dbHelp.MakeInParam("EXTPROPERTIES", DBUtil.Null2DB(featurepartition.ExtProperties)),
                dbHelp.MakeInParam("NAME", featurepartition.Name) };
            }
            else
            {
                // LASTUPDATED is stamped by getdate() on the server in both branches.
                sql = "update FEATUREPARTITION set FEATUREID=@FEATUREID,MINIMUM=@MINIMUM,MAXIMUM=@MAXIMUM,EXTPROPERTIES=@EXTPROPERTIES,NAME=@NAME,LASTUPDATED=getdate() where FEATUREPARTITIONID=@FEATUREPARTITIONID";
                para = new DbParameter[]{ dbHelp.MakeInParam("FEATUREPARTITIONID", featurepartition.FeaturepartitionID),
                dbHelp.MakeInParam("FEATUREID", featurepartition.Feature.FeatureID),
                dbHelp.MakeInParam("MINIMUM", featurepartition.Minimum),
                dbHelp.MakeInParam("MAXIMUM", featurepartition.Maximum),
                dbHelp.MakeInParam("EXTPROPERTIES", DBUtil.Null2DB(featurepartition.ExtProperties)),
                dbHelp.MakeInParam("NAME", featurepartition.Name)
                 };
            }
            int num = dbHelp.ExecuteNonQuery(sql, para);
            if (num > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 修改范围
        /// </summary>
        /// <param name="featurepartition"></param>
        /// <returns></returns>
        public static bool ModifyPartition(FEATUREPARTITION featurepartition)
        {
            string sql = "update FEATUREPARTITION set FEATUREID=@FEATUREID,EXTPROPERTIES=@EXTPROPERTIES,NAME=@NAME,LASTUPDATED=@LASTUPDATED where FEATUREPARTITIONID=@FEATUREPARTITIONID";
            IDBHelper dbHelp = DBUtil.GetInstance();
            DbParameter[] para =
        { dbHelp.MakeInParam("FEATUREPARTITIONID", featurepartition.FeaturepartitionID),
                dbHelp.MakeInParam("FEATUREID", featurepartition.Feature.FeatureID),
                dbHelp.MakeInParam("EXTPROPERTIES", DBUtil.Null2DB(featurepartition.ExtProperties)), 
                dbHelp.MakeInParam("NAME", featurepartition.Name), 
                dbHelp.MakeInParam("LASTUPDATED", featurepartition.Lastupdated) };
            int num = dbHelp.ExecuteNonQuery(sql, para);
            if (num > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //第一个useract根据featureid值查找featurepartiton表
        public static List<FEATUREPARTITION> GetCommonFeaturePartiton(int featureid,string courseIDs)
        {
            int featureId = 0;
            string sql = string.Format("select FEATUREPARTITIONID,[NAME],MINIMUM,MAXIMUM,FeatureID from FEATUREPARTITION where FEATUREID =@featureid AND FeaturePartitionID In ");
            // ToIdList reduces the course list to bare integers before it is spliced in, for
            // example "3, 5,'7'" becomes "3,5,7".
            sql = sql + "( Select DISTINCT FeaturePartitionID From COURSESFEATUREPARTITIONS  Where CourseID In ("+ToIdList(courseIDs)+"))";

            IDBHelper db = DBUtil.GetInstance();
            List<FEATUREPARTITION> list = new List<FEATUREPARTITION>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql, db.MakeInParam("featureid", featureid));
            FEATUREPARTITION model;
            foreach (DataRow dr in dt.Rows)
            {
                model = new FEATUREPARTITION();
                model.FeaturepartitionID = Convert.ToInt32(dr[0]);                
                
                model.Name = dr[1].ToString();
                model.Minimum = float.Parse(dr[2].ToString());
                model.Maximum = float.Parse(dr[3].ToString());
                featureId = Convert.ToInt32(dr[4]);                
                model.Feature = FEATUREService.GetFeature(featureId);
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Returns the partitions of one feature that are linked to one course. The inner
        /// featurepartition subquery limits the COURSESFEATUREPARTITIONS rows to that feature
        /// before the course filter applies.
        /// </summary>
        public static List<FEATUREPARTITION> GetFeaturePartitionInfos(int courseid, int featureid)     //在showPage.aspx 中因为每个课程的featurepartition都不同而需要做的调整
        {
            string sql = "SELECT FEATUREPARTITIONID,MINIMUM,MAXIMUM,EXTPROPERTIES,NAME,FEATUREID FROM FEATUREPARTITION WHERE FEATUREPARTITIONID IN (SELECT FEATUREPARTITIONID FROM COURSESFEATUREPARTITIONS WHERE featurepartitionid in (select featurepartitionid from featurepartition where featureid = @feaid) and courseid =@courid)";
            IDBHelper db = DBUtil.GetInstance();
            int featureId = 0;
            List<FEATUREPARTITION> list = new List<FEATUREPARTITION>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql, db.MakeInParam("courid", courseid), db.MakeInParam("feaid", featureid));
            FEATUREPARTITION model;
			        
            // dt is created above and Fill cannot replace it, so this test passes and an empty
            // result returns an empty list.
            if(dt!=null){
                foreach (DataRow dr in dt.Rows)
                {
                    model = new FEATUREPARTITION();
                    model.FeaturepartitionID = Convert.ToInt32(dr[0]);
                    model.Minimum = float.Parse(dr[1].ToString());
                    model.Maximum = float.Parse(dr[2].ToString());
                    model.ExtProperties = DBUtil.DB2Value(dr[3], "").ToString();
                    model.Name = dr[4].ToString();
                    featureId = Convert.ToInt32(dr[5]);
                    model.Feature = FEATUREService.GetFeature(featureId);
                    list.Add(model);
                }
                return list;
            }else{
                return null;
            }

        }
        //  给所有的integer 类型的featurepartiton Min  形成字典返回用于后面使用; 

        public static Dictionary<int, string> GetExtByFeaID()
        {
            string sql = "Select FEATUREPARTITIONID,EXTPROPERTIES FROM FEATUREPARTITION Where FeatureID IN ";
            sql = sql + " (Select FeatureID From Feature Where FeatureID=1)";
            
            IDBHelper db = DBUtil.GetInstance();
            Dictionary<int, string> dic = new Dictionary<int,string>();


            DataTable dt = new DataTable();
            db.Fill(dt, sql);

            foreach (DataRow dr in dt.Rows)
            {
                // Dictionary.Add throws on a repeated key, so each partition id must occur once.
                dic.Add(Convert.ToInt32(dr[0]), dr[1].ToString());
            }
            return dic;

        }
        /// <summary>
        /// Maps each listed problem id to the feature-1 partition whose inclusive range contains
        /// that problem's value, taking values stored for subID or for subject -1. For example,
        /// problem 42 with value 15 and partition 9 spanning 10-20 gives an entry 42 to 9.
        /// </summary>
        public static Dictionary<int, int> GetFeaIDProID(int subID, string ProIDs)
        {
            string sql = "Select a.FeaturePartitionID, b.ProblemID from FeaturePartition a, PROBLEMSFEATURES b where";
            sql = sql + " (b.SubjectID= @subID OR b.SUBJECTID=-1) AND b.value >= a.MINIMUM AND b.value <= a.MAXIMUM AND ";
            // The PROBLEMID filter sits inside the Feature subquery, where it still restricts rows
            // through the outer alias b.
            sql = sql + " a.FeatureID = b.FeatureID AND b.FeatureID in ( Select FeatureID From Feature Where FeatureID=1 AND b.PROBLEMID IN (" + ToIdList(ProIDs) + "))";

            IDBHelper db = DBUtil.GetInstance();
            Dictionary<int, int> dic = new Dictionary<int, int>();


            DataTable dt = new DataTable();
            db.Fill(dt, sql, db.MakeInParam("subID", subID));

            foreach (DataRow dr in dt.Rows)
            {
                // Problem id is the key, so a problem that matches two rows, such as values under
                // both subID and -1 or a value on a shared boundary, makes Add throw.
                dic.Add(Convert.ToInt32(dr[1]), Convert.ToInt32(dr[0]));
            }
            return dic;

        }

        //inthisremark  在评注中要复选场景 所以返回相对应的所有选择的恩典id
        public static List<int> GetFPIDsByFeatureIDs(string featureIDs)
        {
            string sql = "select featurepartitionID from featurepartition where featureid in (" + ToIdList(featureIDs) + ")";
            List<int> list = new List<int>();
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(Convert.ToInt32(dr[0]));
            }
            return list;
        }

        /// <summary>
        /// Returns partition ids whose feature has type equal to 1.
        /// </summary>
        public static List<int> GetNumericPartID()
        {
            string sql = "select featurepartitionid from featurepartition where featureid in (select featureid from feature where type = 1)";
            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            List<int> list = new List<int>();
            db.Fill(dt, sql);
            foreach (DataRow dr in dt.Rows)
            {
                list.Add(Convert.ToInt32(dr[0]));
            }
            return list;
        }
        /// <summary>
        /// 根据partition ids 获取partitions inthisremark.共通批注的场景,如果课程包括向量的Featurpartition 中就包括选择
        /// </summary>
        /// <param name="partitionIDs"></param>
        /// <returns></returns>
        public static List<FEATUREPARTITION> GetPartitionsByPartitionIDs(string partitionIDs)
        {
            string sql = "select FEATUREPARTITIONID,FEATUREPARTITIONNUMBER,MINIMUM, MAXIMUM,EXTPROPERTIES,NAME,DESCRIPTION,LASTUPDATED,FEATUREID from FEATUREPARTITION where FEATUREPARTITIONID in ("+ToIdList(partitionIDs)+")";
            int featureId = 0;
            IDBHelper db = DBUtil.GetInstance();
            List<FEATUREPARTITION> list = new List<FEATUREPARTITION>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);
            FEATUREPARTITION model;
            foreach (DataRow dr in dt.Rows)
            {
                model = new FEATUREPARTITION();
                model.FeaturepartitionID = Convert.ToInt32(dr[0]);
                model.FeaturepartitionNumber = Convert.ToInt32(dr[1]);
                model.Minimum = float.Parse(dr[2].ToString());
                model.Maximum = float.Parse(dr[3].ToString());
                model.ExtProperties = DBUtil.DB2Value(dr[4], "").ToString();
                model.Name = dr[5].ToString();
                model.Description = DBUtil.DB2Value(dr[6], "").ToString();
                model.Lastupdated = Convert.ToDateTime(dr[7]);
                featureId = Convert.ToInt32(dr[8]);
                model.Feature = FEATUREService.GetFeature(featureId);

                list.Add(model);
            }
            return list;
        }
        #endregion

        // 只保留逗号分隔列表中的整数id
        private static string ToIdList(string ids)
        {
            // Example: "1, '2',x,3" yields "1,2,3"; the "x" entry is dropped silently.
            List<string> parts = new List<string>();
            if (!string.IsNullOrEmpty(ids))
            {
                foreach (string part in ids.Split(','))
                {
                    int id;
                    // Spaces are trimmed first, then single quotes, so quoted entries such as '12'
                    // are accepted; int.TryParse also normalises "07" to "7".
                    if (int.TryParse(part.Trim().Trim('\''), out id))
                    {
                        parts.Add(id.ToString());
                    }
                }
            }
            // A null, empty or fully unparsable input gives DALUtil.NoIDs, a list that matches nothing.
            return parts.Count > 0 ? string.Join(",", parts) : DALUtil.NoIDs;
        }
    }
}
