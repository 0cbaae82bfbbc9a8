/*
 * Reads, writes and tallies the per-problem feature values in the problemsfeatures table, where
 * each row ties a problem, a feature and a subject to a number, and subjectid -1 rows are read
 * together with the rows of whichever subject is asked for. Every database method gets its helper
 * from DBUtil.GetInstance, builds SQL text and runs it with parameters. ID lists arrive as
 * comma-separated strings, pass through ToIdList, and are then concatenated into IN clauses. The
 * partition methods choose, inside one SQL batch, how a value is placed in a featurepartition
 * according to the feature's type. Several scalar queries turn a failure into 0, and
 * HasProblemByPartitionID turns one into -1, while the fill and write methods let exceptions reach
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using Nature.DAL.Util;
using System.Data.Common;
using Nature.Model;

namespace Nature.DAL
{
    /// <summary>
    /// Pro_FeaService类
    /// 对试题属性
    /// </summary>
    public class Pro_FeaService
    {
        /// <summary>
        /// 判断试题是否敏感知识
        /// </summary>
        /// <param name="problemID">试题ID</param>
        /// <returns></returns>
        public static bool checkProblemSensitive(int subID,int problemID)
        {
            // Only the existence of a feature 3 row is tested, never its value. Example: a problem
            // whose only feature 3 row has subjectid -1 is reported as sensitive for every subID
            // passed in.
            string strSql = @"select count(*) from problemsfeatures where featureid =3 and (subjectid =-1 or subjectid = @subID)" +
                  @"and problemid = @proID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] pars = new DbParameter[] { dbHelper.MakeInParam("subID",subID),dbHelper.MakeInParam("proID",problemID)};
            // count(*) always yields a row, so ExecuteScalar gives a number here and
            // Convert.ToInt32 does not meet DBNull.
            int result = Convert.ToInt32(dbHelper.ExecuteScalar(strSql, pars));
            if (result > 0)
            {
                return true;
            }
            else
            { return false; }
        }
        /// <summary>
        /// 获取试题的特征值
        /// </summary>
        /// <param name="problemID">试题ID</param>
        /// <returns></returns>
        public static Dictionary<int, double> GetProblemFeatures(int subid, int problemID)
        {
            // When subid is positive, the derivation query below is skipped and the given subject
            // is used as it stands.
            string strSql=string.Empty;
            IDBHelper dbHelper = DBUtil.GetInstance();
            if(subid<=0)
            {
                // When no subject is given, it is derived from the problem: first linked content,
                // then that content's course, then the course's keysubjectid. A problem with no
                // content link gets subject 0, so only its subjectid -1 rows are read.
                strSql = "select keysubjectid from course where courseid=" +
                    "(select distinct courseid from content where contentid =" +
                    "(select top 1 contentid from problemscontents where problemid=@problemid))";
                // The derived subject replaces subid, so the feature query below is filtered by
                // the course's subject rather than by the argument.
                subid = Convert.ToInt32(DBUtil.DB2Value(dbHelper.ExecuteScalar(strSql, new DbParameter[] { dbHelper.MakeInParam("problemid", problemID) }), 0));
            }
             // Both the subject's own rows and the subjectid -1 rows are read. If a feature has
             // both kinds of row, the subject's own row comes last and its value is kept.
             strSql = "select featureid,value  from PROBLEMSFEATURES where PROBLEMID=@problemid and (subjectid=-1 or subjectid=@subjectid)";
            strSql += " order by featureid,subjectid";
            DataTable dataResult = new DataTable();
            // Both parameters are bound here, so the same SQL text works whether subid came from
            // the caller or from the lookup above.
            dbHelper.Fill(dataResult, strSql, new DbParameter[] { 
                dbHelper.MakeInParam("problemid",problemID),
                dbHelper.MakeInParam("subjectid",subid)
            });
            // The indexer is used instead of Add, so a repeated featureid overwrites the earlier
            // entry rather than throwing. Example: rows (3, -1, 0.5) then (3, 4, 0.8) with subject
            // 4 leave {3: 0.8}.
            Dictionary<int, double> problemFeatures = new Dictionary<int, double>();
            foreach (DataRow row in dataResult.Rows)
            {
                problemFeatures[Convert.ToInt32(row["featureid"])] = Convert.ToDouble(row["value"]);
            }
            // A problem with no matching rows gives an empty dictionary, not null.
            return problemFeatures;
        }
        /// <summary>
        /// 获取试题的特征值
        /// </summary>
        /// <param name="proid"></param>
        /// <returns></returns>
        public static PROBLEMSFEATURES GetProblemFeatures(int subid,int proid,int feaid)
        {
            // Only the first row the reader returns is used. Value and SubjectID are copied from
            // that row into the returned object.
            string strSql = "select value ,SUBJECTID from PROBLEMSFEATURES where PROBLEMID=@proid and FEATUREID=@feaid";
            IDBHelper dbHelp = DBUtil.GetInstance();
            // The object is filled only when a row is read, and null is returned otherwise, so
            // callers must check for null before reading Value.
            PROBLEMSFEATURES problemFeature = new PROBLEMSFEATURES();
            using (IDataReader dataRead = dbHelp.ExecuteReader
            (strSql, new DbParameter[]{
                dbHelp.MakeInParam("proid",proid),dbHelp.MakeInParam("feaid",feaid)}))
            {
                if (dataRead.Read())
                {
                    // The value is read through its text form into a float. A DBNull value becomes
                    // an empty string, and float.Parse then throws.
                    problemFeature.Value = float.Parse(dataRead[0].ToString());
                    problemFeature.SubjectID = int.Parse(dataRead[1].ToString());
                    dataRead.Close();
                    dataRead.Dispose();
                    return problemFeature;
                }
                else
                {
                    dataRead.Close();
                    dataRead.Dispose();
                    // No matching row gives null here, whereas GetValue returns 0 for the same
                    // case.
                    return null;
                }
            }
        }
        /// <summary>
        /// 获取试卷的总分
        /// </summary>
        /// <param name="contentid"></param>
        /// <returns></returns>
        public static double GetTotalValues(int contentid)
        {        
            string strSql="select sum(value) from problemsfeatures as pfs inner join problemscontents pcs on pfs.problemid = pcs.problemid  ";
            strSql+="where pcs.contentid = @contentid and pfs.featureid = 2 group by pcs.contentid";
            IDBHelper dbHelper = DBUtil.GetInstance();
            try
            {
                // Any database or conversion error also ends as 0, so 0 does not tell an empty
                // content apart from a failed query.
                return Convert.ToDouble(dbHelper.ExecuteScalar(strSql, new DbParameter[] { dbHelper.MakeInParam("contentid", contentid) }));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 通过科目ID获取总分值,一级目录
        /// </summary>
        /// <param name="contentid"></param>
        /// <returns></returns>
        public static double GetTotalValuesByCourseID(int courseid)
        {
            // Only contents at the top level of the course (parentcontentid = 0) are summed.
            // Example: problems worth 5 and 3 linked to top-level contents 10 and 11 give 8, while
            // a problem linked only to a child content adds nothing. With no group by, an empty
            // match gives DBNull.
            string strSql = @"select sum(value) from problemsfeatures as pfs inner join problemscontents as pcs on pfs.problemid = pcs.problemid"+
            @" where pcs.contentid in (select contentid from content where courseid = @courseid and parentcontentid = 0) and pfs.featureid = 2";
            IDBHelper dbHelper = DBUtil.GetInstance();
            try
            {
                return Convert.ToDouble(dbHelper.ExecuteScalar(strSql, new DbParameter[] { dbHelper.MakeInParam("courseid", courseid) }));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 获取试题属性值
        /// </summary>
        /// <param name="proid"></param>
        /// <returns></returns>
        public static float GetValue(int proid,int feaid)
        {
            // The stored value is read without a subject filter, and only the first row returned
            // is used.
            string strSql = "select [value] from PROBLEMSFEATURES where PROBLEMID=@proid and FEATUREID=@feaid";
            IDBHelper dbHelp = DBUtil.GetInstance();
            float value=0;
            using (IDataReader dataRead = dbHelp.ExecuteReader
            (strSql, new DbParameter[]{
                dbHelp.MakeInParam("proid",proid),dbHelp.MakeInParam("feaid",feaid)}))
            {
                if (dataRead.Read())
                {
                    // As in the overload above, a DBNull value makes float.Parse throw, and no
                    // catch is present here.
                    value = float.Parse(dataRead[0].ToString());
                    dataRead.Close();
                    dataRead.Dispose();
                    return value;
                }
                else
                {
                    dataRead.Close();
                    dataRead.Dispose();
                    // A missing row returns 0, the same result as a stored value of 0.
                    return 0;
                }
            }
        }
        /// <summary>
        /// 插入或更新试题属性
        /// </summary>
        /// <param name="problemid"></param>
        /// <param name="featureid"></param>
        /// <param name="subjectid"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool SaveProblemFeature(int problemid, int featureid, int subjectid, double value)
        {
            // One batch either updates the row for this problem, feature and subject or inserts
            // it. The exists test and the write run as two statements, so the key is matched
            // exactly on all three columns.
            string strSql = @"if exists(select problemid from problemsfeatures where problemid=@problemid and featureid=@featureid and subjectid=@subjectid)
   update problemsfeatures set value=@value where problemid=@problemid and featureid=@featureid and subjectid=@subjectid
else
insert into problemsfeatures (problemid,featureid,subjectid,value) values(@problemid,@featureid,@subjectid,@value)";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] pars = new 
            DbParameter[]{dbHelper.MakeInParam("PROBLEMID",problemid),
            dbHelper.MakeInParam("FEATUREID", featureid),
            dbHelper.MakeInParam("SUBJECTID", subjectid),
            dbHelper.MakeInParam("VALUE", value)
            };
            // The count comes from whichever branch ran. A database error is not caught and
            // reaches the caller.
            int result = dbHelper.ExecuteNonQuery(strSql, pars);
            if (result > 0)
            {
                return true;
            }
            else
            { return false; }
        }
        /// <summary>
        /// 删除试题属性
        /// </summary>
        /// <param name="problemid"></param>
        /// <param name="featureid"></param>
        /// <param name="subjectid"></param>
        /// <returns></returns>
        public static bool DelProblemFeature(Int32 problemid,Int32 featureid,int subjectid)
        {
            // Only the row for this exact subject is removed. A subjectid -1 row for the same
            // problem and feature stays unless -1 is passed.
            string strSql =@"delete from PROBLEMSFEATURES where PROBLEMID=@PROBLEMID and FEATUREID=@FEATUREID and SUBJECTID=@SUBJECTID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] pars = new
            DbParameter[]{dbHelper.MakeInParam("PROBLEMID",problemid),
            dbHelper.MakeInParam("FEATUREID",featureid),
            dbHelper.MakeInParam("SUBJECTID",subjectid)
            };
            int result = dbHelper.ExecuteNonQuery(strSql, pars);
            // False means no row matched the three keys.
            if (result > 0)
            {
                return true;
            }
            else
            { return false; }
        }
        /// <summary>
        /// 根据特征ID查询特征分区的个数
        /// </summary>
        /// <param name="featureid">特征ID</param>
        /// <returns></returns>
        public static DataTable GetTotalByFeatureID(int featureid, string conIDs, int subID)
        {
            // Each problem is counted in the partition that holds its value by the rule of
            // GetValuesByFeaID: a list feature's partition holds its one value, the partition
            // whose minimum is the feature's minimum is closed [min, max] and every other
            // partition is half-open (min, max]. Example: with partitions 0-60 and 60-80, the
            // value 60 is counted only in the first.
            string strSql = "select fp.featurepartitionid,fp.[name],count(pf.problemid) as TotalCount";
            // TotalSum adds the feature 2 value of every problem counted in the partition.
            strSql += " ,sum(pfMark.value) as TotalSum from problemsfeatures as pf";
            // This inner join drops any problem that has no feature 2 row from both the count and
            // the sum.
            strSql += " inner join problemsfeatures as pfMark on pfMark.featureid = 2 and pfMark.problemid = pf.problemid";
            strSql += " inner join featurepartition as fp on pf.featureid = fp.featureid";
            strSql += " inner join feature as f on f.featureid = fp.featureid";
            strSql += " where pf.featureid = @featureid ";
            strSql += " and pf.value>=fp.minimum and pf.value <=fp.maximum";
            strSql += " and (pf.value > fp.minimum or fp.minimum = f.minimum or f.[type] = 0)";
            strSql += " and (pf.subjectid =-1 or pf.subjectid = @subjectid)";
            // ToIdList leaves only integers, so this concatenation can only add digits and commas.
            // An empty list matches no content.
            strSql += " and pf.problemid in (select problemid from problemscontents where contentid in(" + ToIdList(conIDs) + "))";
            // Because of the inner joins, partitions that hold no matching problem are missing
            // from the table rather than listed with a count of 0.
            strSql += " group by fp.featurepartitionid,fp.[name] order by fp.featurepartitionid";

            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] pars = new DbParameter[] { dbHelper.MakeInParam("featureid", featureid), dbHelper.MakeInParam("subjectid", subID) };
            DataTable dt = new DataTable();
            // Only featureid and subjectid are parameters; the content list is already part of the
            // SQL text.
            dbHelper.Fill(dt, strSql, pars);
            return dt;
        }
        /// <summary>
        /// 获取特征的得分
        /// </summary>
        /// <returns></returns>
        public static double GetValuesByFeaID(int featureid, int featurepartitionid, string conIDs, int subID)
        {
            // The ID list is cleaned once and reused in all three branches of the batch.
            conIDs = ToIdList(conIDs);
            // The T-SQL batch picks its branch from the feature's type. For a featureid that does
            // not exist, the subquery is null, the test is not true, and the else part runs.
            string strSql = "if (select type from feature where featureid = @featureid)=0";//离散型
            strSql += " select sum(pfs2.value) from problemsfeatures as pfs ";//取离散值
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            // A type 0 partition matches only a value equal to both its minimum and its maximum,
            // that is, a single listed value.
            strSql += " pfs.value=fp.minimum and pfs.value =fp.maximum and fp.featurepartitionid = @featurepartitionid";
            // The sum has no distinct, so each matching content link adds the problem's feature 2
            // value once.
            strSql += " and pc.contentid in(" + conIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = @subjectid)";
            strSql += " else";
            //处理 多个区间取同样数值时，即measure= 3
            strSql += " if exists(select * from feature as f inner join featurepartition as fp on f.minimum = fp.minimum and fp.featureid = f.featureid  and fp.featurepartitionid = @featurepartitionid)";
            strSql += " select sum(pfs2.value) from problemsfeatures as pfs ";//取连续值
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            strSql += " pfs.value>=fp.minimum and pfs.value <=fp.maximum and fp.featurepartitionid = @featurepartitionid ";
            strSql += " and pc.contentid in(" + conIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = @subjectid)";
            strSql += " else";
            strSql += " select sum(pfs2.value) from problemsfeatures as pfs";//取连续值
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            // Every other partition excludes its minimum. Continuing the example, the value 3
            // falls only in 1-3, and the value 4 falls in 3-5.
            strSql += " pfs.value>fp.minimum and pfs.value <=fp.maximum and fp.featurepartitionid = @featurepartitionid";
            strSql += " and pc.contentid in(" + conIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = @subjectid)";
            IDBHelper dbHelper = DBUtil.GetInstance();
            // The same three parameters serve whichever branch runs.
            DbParameter[] pars = new DbParameter[] { dbHelper.MakeInParam("featureid", featureid), dbHelper.MakeInParam("featurepartitionid", featurepartitionid), dbHelper.MakeInParam("subjectid", subID) };
            try
            {
                // When nothing matches, sum() gives DBNull and Convert throws, so this returns 0.
                // A database error returns 0 in the same way.
                return Convert.ToDouble(dbHelper.ExecuteScalar(strSql, pars));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 获取题目数量
        /// </summary>
        /// <returns></returns>
        public static int GetProblemsCount(int featureid, int featurepartitionid, string conIDs, int subID)
        {
            ///区分2种情况:1.全部元素同处于一个区间,并不完整  2.在最小取区间里只包含最小值
            ///离散变量处:
            ///连续变量处:1.同处于一个元素,且元素完整
            ///           2.元素不完整或者多余一个元素
            ///不处于区间:2.以上不符合条件或者不存在属性值
            conIDs = ToIdList(conIDs);
            // This uses the same three-way partition rule as GetValuesByFeaID, but counts
            // problems; count(distinct) counts a problem linked to several listed contents once.
            string strSql = "if (select type from feature where featureid = @featureid)=0";//离散型
            // count(distinct) is applied in each branch, so only the membership test differs
            // between them.
            strSql += " select count(distinct pfs.problemid) from problemsfeatures as pfs ";//取离散值
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            // This join is needed for the count too: a problem without a feature 2 row is never
            // counted.
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            strSql += " pfs.value=fp.minimum and pfs.value =fp.maximum and fp.featurepartitionid = @featurepartitionid";
            strSql += " and pc.contentid in(" + conIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = @subjectid)";
            strSql += " else";
            //处理 多个区间取同样数值时，即measure= 3
            strSql += " if exists(select * from feature as f inner join featurepartition as fp on f.minimum = fp.minimum and fp.featureid = f.featureid  and fp.featurepartitionid = @featurepartitionid)";
            strSql += " select count(distinct pfs.problemid) from problemsfeatures as pfs ";//取连续值
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            // For the partition starting at the feature's minimum, this closed range also counts
            // problems whose value equals that minimum.
            strSql += " pfs.value>=fp.minimum and pfs.value <=fp.maximum and fp.featurepartitionid = @featurepartitionid ";
            strSql += " and pc.contentid in(" + conIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = @subjectid)";
            strSql += " else";
            strSql += " select count(distinct pfs.problemid) from problemsfeatures as pfs";//取连续值
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            // This branch excludes the partition's minimum, so a value on a shared boundary is
            // counted only in the lower partition.
            strSql += " pfs.value>fp.minimum and pfs.value <=fp.maximum and fp.featurepartitionid = @featurepartitionid";
            strSql += " and pc.contentid in(" + conIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = @subjectid)";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] pars = new DbParameter[] { dbHelper.MakeInParam("featureid", featureid), dbHelper.MakeInParam("featurepartitionid", featurepartitionid), dbHelper.MakeInParam("subjectid", subID) };
            try
            {
                // A failed query returns 0, the same as no matches.
                return Convert.ToInt32(dbHelper.ExecuteScalar(strSql, pars));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 获取题目数量（不针对知识点）
        /// </summary>
        /// <param name="featureid"></param>
        /// <param name="featurepartitionid"></param>
        /// <param name="couIDs"></param>
        /// <returns></returns>
        public static int GetProblemsCount(int featureid, int featurepartitionid, string couIDs)
        {
            ///区分2种情况:1.全部元素同处于一个区间,并不完整  2.在最小取区间里只包含最小值
            ///离散变量处:
            ///连续变量处:1.同处于一个元素,且元素完整
            ///           2.元素不完整或者多余一个元素
            ///不处于区间:2.以上不符合条件或者不存在属性值
            couIDs = ToIdList(couIDs);
            // This overload filters by course instead of content, and has no subject argument.
            string strSql = "if (select type from feature where featureid = @featureid)=0";//离散型
            strSql += " select count(distinct pc.problemid) from problemsfeatures as pfs ";//取离散值
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            // The content and course joins let each row be matched against its course's
            // keysubjectid further down.
            strSql += "  inner join content as c on c.contentid = pc.contentid";
            strSql += " inner join course as s on s.courseid = c.courseid";
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            strSql += " pfs.value=fp.minimum and pfs.value =fp.maximum and fp.featurepartitionid = @featurepartitionid";
            // Each course chooses its own subject rows. Example: a problem in course 2, whose
            // keysubjectid is 9, counts through rows with subjectid 9 or -1.
            strSql += " and s.courseid in(" + couIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = s.keysubjectid)";
            strSql += " else";
            //处理 多个区间取同样数值时
            strSql += " if exists(select * from feature as f inner join featurepartition as fp on f.minimum = fp.minimum and fp.featureid = f.featureid  and fp.featurepartitionid = @featurepartitionid)";
            strSql += " select count(distinct pc.problemid) from problemsfeatures as pfs ";
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            strSql += " inner join content as c on c.contentid = pc.contentid";
            strSql += " inner join course as s on s.courseid = c.courseid";
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            strSql += " pfs.value>=fp.minimum and pfs.value <=fp.maximum and fp.featurepartitionid = @featurepartitionid ";
            strSql += " and s.courseid in(" + couIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = s.keysubjectid)";
            strSql += " else";
            strSql += " select count(distinct pc.problemid) from problemsfeatures as pfs";//取连续值
            strSql += " inner join problemscontents as pc on pc.problemid = pfs.problemid";
            strSql += " inner join content as c on c.contentid = pc.contentid";
            strSql += " inner join course as s on s.courseid = c.courseid";
            strSql += " inner join problemsfeatures as pfs2 on pfs2.featureid = 2 and pfs2.problemid = pfs.problemid";
            strSql += " inner join featurepartition as fp";
            strSql += " on pfs.featureid = fp.featureid where pfs.featureid = @featureid and";
            strSql += " pfs.value>fp.minimum and pfs.value <=fp.maximum and fp.featurepartitionid = @featurepartitionid";
            strSql += " and s.courseid in(" + couIDs + ") and (pfs.subjectid =-1 or pfs.subjectid = s.keysubjectid)";
            IDBHelper dbHelper = DBUtil.GetInstance();
            // Only two parameters are needed, because the subject comes from each course inside
            // the query.
            DbParameter[] pars = new DbParameter[] { dbHelper.MakeInParam("featureid", featureid), 
                dbHelper.MakeInParam("featurepartitionid", featurepartitionid)};
            try
            {
                // A failed query returns 0, the same as finding no problems.
                return Convert.ToInt32(dbHelper.ExecuteScalar(strSql, pars));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 获取试题区间和对应的PID
        /// </summary>
        /// <param name="subID"></param>
        /// <param name="feaID"></param>
        /// <returns></returns>
        public static NameValueCollection GetProblemsDic(string problems,int subID, int feaID)
        {
            // problems holds problem IDs, not content IDs, and is cleaned the same way.
            problems = ToIdList(problems);
            string strSql = "if (select type from feature where featureid =@feaID)=0 ";//离散型
            // The comma-listed tables are a cross join, narrowed by the where clause to the
            // partitions of the same feature.
            strSql += " Select fp.FeaturePartitionID,p.ProblemID from FeaturePartition fp, PROBLEMSFEATURES p";
            strSql += " where (p.SubjectID= @subID OR p.SUBJECTID=-1) and";
            strSql += " (p.value = fp.MINIMUM AND p.value = fp.MAXIMUM) and fp.FeatureID = p.FeatureID and";
            // This subquery keeps only rows of @feaID, and only when that feature exists in
            // Feature.
            strSql += " p.FeatureID in (Select FeatureID From Feature Where FeatureID=@feaID) and";
            strSql += " p.PROBLEMID IN (" + problems + ")";
            strSql += " else";
            //处理 多个区间取同样数值时，即measure= 3
            strSql += " Select fp.FeaturePartitionID,p.ProblemID from FeaturePartition fp, PROBLEMSFEATURES p,Feature f";
            strSql += " where (p.SubjectID= @subID OR p.SUBJECTID=-1) and";
            // The non-list rule is written as one OR here rather than as separate branches. A
            // value equal to a partition's minimum matches only when that minimum is the feature's
            // minimum.
            strSql += " ((p.value > fp.MINIMUM AND p.value <= fp.MAXIMUM) or (p.value >= fp.MINIMUM AND p.value <= fp.MAXIMUM and fp.MINIMUM=f.MINIMUM))";
            strSql += " AND fp.FeatureID = p.FeatureID and f.FeatureID=fp.FeatureID";
            strSql += " AND p.FeatureID in (Select FeatureID From Feature Where FeatureID=@feaID) and";
            strSql += " p.PROBLEMID IN (" + problems + ")";
            IDBHelper dbHelper = DBUtil.GetInstance();
            // The keys are partition IDs as strings. Add appends, so one key collects many problem
            // IDs. Example: rows (5,101), (5,102), (6,103) give "5" holding 101 and 102, and "6"
            // holding 103.
            NameValueCollection resultDic = new NameValueCollection();
            DataTable dtTemp = new DataTable();
            dbHelper.Fill(dtTemp, strSql, new DbParameter[] { dbHelper.MakeInParam("subID", subID), dbHelper.MakeInParam("feaID", feaID) });
            foreach (DataRow sdr in dtTemp.Rows)
            {
                // Rows are added without removing duplicates, so a problem matched through both
                // its subject row and its -1 row is listed twice under its partition.
                resultDic.Add(sdr[0].ToString(), sdr[1].ToString());
            }
            return resultDic;
        }
        /// <summary>
        /// 获取试题区间和对应的PID针对阶段时
        /// </summary>
        /// <returns></returns>
        public static NameValueCollection StatResContentProblemFeaturePartCount(int featureID,int featurepartitionID
            ,int subjectID,string problems,int contentID)
        {
            // The problem list is cleaned before it is placed in both branches.
            problems = ToIdList(problems);
            string strSql = "if (select type from feature where featureid =@featureID)=0 ";//离散型
            strSql += " Select pf.ProblemID,pc.ContentID,fp.FEATUREPARTITIONID From PROBLEMSCONTENTS pc, PROBLEMSFEATURES pf,FEATUREPARTITION fp";
            strSql += " WHERE (pf.SUBJECTID=@subjectID OR pf.SUBJECTID=-1)";
            strSql += " AND (pf.value = fp.Minimum AND pf.value =fp.Maximum) AND pc.ProblemID = pf.ProblemID AND pf.FeatureID =@featureID";
            strSql += " AND fp.FeaturePartitionID = @partitionID";
            strSql += " AND pc.ProblemID In (" + problems + ")";
            // Grouping on all three selected columns collapses duplicate rows, so each problem
            // appears once even when both its subject row and its -1 row match.
            strSql += " and pc.ContentID = @contentID GROUP BY fp.FEATUREPARTITIONID,pc.ContentID,pf.ProblemID";
            strSql += " else ";
            //处理 多个区间取同样数值时，即measure= 3
            strSql += " Select pf.ProblemID,pc.ContentID,fp.FEATUREPARTITIONID From PROBLEMSCONTENTS pc, PROBLEMSFEATURES pf,FEATUREPARTITION fp,Feature f";
            strSql += " WHERE (pf.SUBJECTID=@subjectID OR pf.SUBJECTID=-1)";
            // The value rule is the same one GetProblemsDic uses: closed at the feature's minimum
            // and half-open elsewhere.
            strSql += " AND ((pf.value > fp.Minimum AND pf.value <=fp.Maximum) or (pf.value >= fp.Minimum AND pf.value <=fp.Maximum and fp.minimum = f.minimum))";
            strSql += " AND (pf.featureid = f.featureid) AND pc.ProblemID = pf.ProblemID AND pf.FeatureID =@featureID";
            strSql += " AND fp.FeaturePartitionID = @partitionID ";
            strSql += " AND pc.ProblemID In (" + problems + ")";
            strSql += " and pc.ContentID = @contentID GROUP BY fp.FEATUREPARTITIONID,pc.ContentID,pf.ProblemID";
            IDBHelper dbHelper = DBUtil.GetInstance();

            NameValueCollection resultDic = new NameValueCollection();
            // contentID is bound as a parameter, so the result is limited to that one content.
            DbParameter[] pars = new DbParameter[] { dbHelper.MakeInParam("featureID", featureID), 
                dbHelper.MakeInParam("partitionID", featurepartitionID), dbHelper.MakeInParam("subjectID", subjectID), 
                dbHelper.MakeInParam("contentID",contentID)};
            DataTable dtTemp =new DataTable();
            dbHelper.Fill(dtTemp, strSql, pars);
            foreach (DataRow sdr in dtTemp.Rows)
            {
                // The key is column 2 (the partition ID) and the value is column 0 (the problem
                // ID). Since the partition is fixed, the collection has at most one key, holding
                // every matched problem ID.
                resultDic.Add(sdr[2].ToString(), sdr[0].ToString());
            }
            return resultDic;
        }

        /// <summary>
        /// 统计试题的难度与区分度
        /// </summary>
        /// <returns></returns>
        public static DataTable GetDiffi(string problems)
        {
            // The inner joins keep only problems that have both a feature 3 row and a feature 4
            // row. Callers read the two values through the column aliases given here.
            string strSql = "select p.problemid ,pf1.value as 难度, pf2.value as 区分度 from problem p";
            strSql += " inner join problemsfeatures pf1 on p.problemid=pf1.problemid and pf1.featureid=3";
            strSql += " inner join problemsfeatures pf2 on p.problemid=pf2.problemid and pf2.featureid=4";
            // No subject filter is applied, so a problem with rows for several subjects in either
            // feature yields one row for each pairing.
            strSql += " where p.problemid in (" + ToIdList(problems) + ")";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DataTable resultDt = new DataTable();
            // Fill runs without parameters, because the only input is the cleaned ID list in the
            // text.
            dbHelper.Fill(resultDt, strSql);
            return resultDt;
        }
        /// <summary>
        /// 通过分区ID获取符合分区条件的试题数量
        /// </summary>
        /// <param name="partitionID">分区ID</param>
        /// <returns></returns>
        public static int HasProblemByPartitionID(int partitionID,params int[] courseid)
        {
            string strSql = "";
            IDBHelper dbHelper = DBUtil.GetInstance();
            DbParameter[] pars=null;
            // When course IDs are given, the count is limited to courseid[0]. Calling with no
            // course argument counts across all contents.
            if (courseid.Length > 0)
            {
                strSql += "select count(distinct pfs.problemid) from problemsfeatures as pfs ,problemscontents as pc,featurepartition as fp,content as c ";
                strSql += " where pfs.featureid = fp.featureid and pc.problemid = pfs.problemid and pc.contentid = c.contentid and  ";
                // Only values equal to both the partition's minimum and its maximum are counted,
                // which is the list-feature test. No subject filter is applied.
                strSql += " c.courseid = @courseID and pfs.value=fp.minimum and pfs.value =fp.maximum and fp.featurepartitionid = @partitionID";

                pars = new DbParameter[] { dbHelper.MakeInParam("partitionID", partitionID),dbHelper.MakeInParam("courseID",courseid[0]) };
            }
            else
            {
                strSql += "select count(distinct pfs.problemid) from problemsfeatures as pfs ,featurepartition as fp where pfs.featureid = fp.featureid and ";
                strSql += "pfs.value=fp.minimum and pfs.value =fp.maximum and fp.featurepartitionid = @partitionID";

                pars = new DbParameter[] { dbHelper.MakeInParam("partitionID", partitionID) };
            }
            try
            {
                // count(distinct) always yields a number, so only a database error reaches the
                // catch.
                return Convert.ToInt32(dbHelper.ExecuteScalar(strSql, pars));
            }
            catch (Exception exp)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "HasProblemByPartitionID", exp.Message);
                // -1 marks a failed query, so callers can tell it apart from a count of 0.
                return -1;
            }
        }
        #region 检测分数在数据库的最大值与最小值
        /// <summary>
        /// 获取特征的最小值
        /// </summary>
        /// <param name="featureID"></param>
        /// <returns></returns>
        public static float GetProblemMinValue(int featureID)
        {
            // The subquery yields the feature ID only when the feature's type is 1. Otherwise
            // min() sees no rows and returns DBNull, its text form is empty, and float.Parse
            // throws. The minimum covers rows of all subjects.
            string strSql = "select min(value) from problemsfeatures where featureid = (select featureID from Feature where type = 1 and featureid = @featureID)";
            IDBHelper dbHelper = DBUtil.GetInstance();
            try
            {
                return float.Parse(dbHelper.ExecuteScalar(strSql, new DbParameter[] { dbHelper.MakeInParam("featureID", featureID) }).ToString());
            }
            catch (Exception exp)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "GetProblemMinValue", exp.Message);
                // 0 therefore stands for a failed query, a feature whose type is not 1, or a
                // feature without values.
                return 0;
            }
        }
        /// <summary>
        /// 获取特征的最大值
        /// </summary>
        /// <param name="featureID"></param>
        /// <returns></returns>
        public static float GetProblemMaxValue(int featureID)
        {
            // This follows the same type 1 gate and failure path as GetProblemMinValue, with max
            // in place of min.
            string strSql = "select max(value) from problemsfeatures where featureid = (select featureID from Feature where type = 1 and featureid = @featureID)";
            IDBHelper dbHelper = DBUtil.GetInstance();
            try
            {
                return float.Parse(dbHelper.ExecuteScalar(strSql, new DbParameter[] { dbHelper.MakeInParam("featureID", featureID) }).ToString());
            }
            catch (Exception exp)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "GetProblemMaxValue", exp.Message);
                return 0;
            }
        }
        #endregion
        #region 根据特征ID获取元素的数量
        /// <summary>
        /// 根据特征ID获 元素的数量
        /// </summary>
        /// <param name="featureID"></param>
        /// <returns></returns>
        public static int GetproblemsByfeatureID(int featureID)
        {
            // Rows are counted, not distinct problems. A problem with rows for two subjects counts
            // twice.
            string strSql = @"select count(*) from problemsfeatures where featureid = @featureID";
            IDBHelper dbHelper = DBUtil.GetInstance();
            try
            {
                return Convert.ToInt32(dbHelper.ExecuteScalar(strSql, new DbParameter[] { dbHelper.MakeInParam("featureID", featureID) }));
            }
            catch (Exception exp)
            {
                Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "Pro_FeaService", exp.Message);
                return 0;
            }
        }
        #endregion
        #region 修改获取试题元素
        /// <summary>
        /// 修改试题元素
        /// </summary>
        /// <param name="subid">科目ID</param>
        /// <param name="problemIDs">试题</param>
        /// <param name="featureID">元素类型</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public static bool SaveProblemsFeature(int subid,string problemIDs, int featureID, double value)
        {
            IDBHelper dbHelper = DBUtil.GetInstance();
            // The parameters are kept in a list because the subject parameter is added only when
            // subid is positive.
            List<DbParameter> pars=new List<DbParameter>();

            // Only existing rows change. Unlike SaveProblemFeature, nothing is inserted for
            // problems that lack this feature.
            string strSql = "update problemsfeatures set value=@value where featureid=@featureid";
            pars.Add(dbHelper.MakeInParam("featureid", featureID));
            pars.Add(dbHelper.MakeInParam("value", value));
            // When subid is 0 or less, the update reaches this feature's rows for every subject.
            if (subid>0)
            {
                strSql += " and (subjectid=-1 or subjectid=@subid)";
                pars.Add(dbHelper.MakeInParam("subid",subid));
            }
            if(string.IsNullOrEmpty(problemIDs))
            {
                // An empty list becomes "0", which ToIdList keeps, so only rows with problemid 0
                // could match.
                problemIDs = "0";
            }
            // If problemIDs holds no integer at all, ToIdList returns DALUtil.NoIDs and no row
            // is updated.
            strSql += " and problemid in (" + ToIdList(problemIDs) + ")";
            // The method returns true once the update runs, whether or not any row matched; a
            // database error propagates to the caller.
            int result = dbHelper.ExecuteNonQuery(strSql, pars.ToArray());
            return true;
        }
        #endregion

        #region 统计各科目包含题目个数
        /// <summary>
        /// 统计各科目包含题目个数  -- 试卷报告使用
        /// </summary>
        /// <param name="courseIDs">科目ID ,连接</param>
        /// <param name="subID">考</param>
        /// <returns></returns>
        public static DataTable StatProblemCountByCourseIDs(string courseIDs, int subID)
        {
            IDBHelper dbHelper = DBUtil.GetInstance();
            string strSql = string.Empty;
            // courseIDs is a comma-separated list of course IDs, cleaned before it goes into both
            // versions of the query.
            courseIDs = ToIdList(courseIDs);
            // A positive subID applies one subject to all the listed courses. Otherwise each
            // course uses its own keysubjectid, as the else branch shows.
            if (subID > 0)
            {
                // No feature filter is applied, so each course gets one row for every feature
                // partition that holds at least one of its problems.
                strSql = "Select c.CourseID,f.FeatureID,fp.FeaturePartitionID , COUNT(DISTINCT pf.PROBLEMID) as [Count] ";
                strSql += " From COURSE c"; 
                strSql += " inner join CONTENT ct on c.courseid=ct.courseid";
                strSql += " inner join PROBLEMSCONTENTS pc on pc.CONTENTID=ct.CONTENTID";
                strSql += " inner join PROBLEMSFEATURES pf on pf.problemid=pc.problemid";
                strSql += " inner join FEATUREPARTITION fp on pf.FEATUREID=fp.FEATUREID inner join Feature f on f.FEATUREID= fp.FEATUREID ";
                // Partitions are matched by the rule of the count methods: a value on a boundary
                // that two partitions share is counted only in the lower one.
                strSql += " Where pf.Value >= fp.MINIMUM And pf.Value <= fp.MAXIMUM"; 
                // Example: with partitions 0-60 and 60-80, where 0 is the feature's minimum, the
                // value 60 is counted in 0-60 and 60.5 in 60-80.
                strSql += " and (pf.Value > fp.MINIMUM or fp.MINIMUM = f.MINIMUM or f.[TYPE] = 0)";
                strSql += " and c.courseid in (" + courseIDs + ")";
                strSql += " and (pf.SUBJECTID= @subID OR pf.SUBJECTID=-1) "; 
                // Rows are sorted by feature, then partition, then course, so the rows for one
                // partition sit together.
                strSql += " GROUP BY c.CourseID,f.featureid,fp.FEATUREPARTITIONID  order by f.featureid,fp.FEATUREPARTITIONID,c.courseid";
            }
            else
            {
                strSql = "Select c.CourseID,f.FeatureID,fp.FeaturePartitionID , COUNT(DISTINCT pf.PROBLEMID) as [Count] ";
                strSql += " From COURSE c";
                strSql += " inner join CONTENT ct on c.courseid=ct.courseid";
                strSql += " inner join PROBLEMSCONTENTS pc on pc.CONTENTID=ct.CONTENTID";
                strSql += " inner join PROBLEMSFEATURES pf on pf.problemid=pc.problemid";
                strSql += " inner join FEATUREPARTITION fp on pf.FEATUREID=fp.FEATUREID inner join Feature f on f.FEATUREID= fp.FEATUREID ";
                strSql += " Where pf.Value >= fp.MINIMUM And pf.Value <= fp.MAXIMUM";
                strSql += " and (pf.Value > fp.MINIMUM or fp.MINIMUM = f.MINIMUM or f.[TYPE] = 0)";
                strSql += " and c.courseid in (" + courseIDs + ")";
                strSql += " and (pf.SUBJECTID=c.keysubjectid OR pf.SUBJECTID=-1) ";
                strSql += " GROUP BY c.CourseID,f.featureid,fp.FEATUREPARTITIONID  order by f.featureid,fp.FEATUREPARTITIONID,c.courseid";
            }
            DataTable result = new DataTable();
            // subID is bound in both cases; only the first version of the SQL text refers to it.
            dbHelper.Fill(result, strSql, new DbParameter[]{
            dbHelper.MakeInParam("subID",subID)
            });
            return result;
        }

        /// <summary>
        /// 统计各科目包含题目个数  -- 试卷报告使用，针对整卷
        /// </summary>
        /// <param name="courseIDs">科目ID ,连接</param>
        /// <param name="subjectID">考</param>
        /// <returns></returns>
        public static DataTable StatFPProblemCountByCourseIDs(string courseIDs, int subjectID)
        {
            IDBHelper dbHelper = DBUtil.GetInstance();
            string strSql = string.Empty;
            courseIDs = ToIdList(courseIDs);
            // This follows the same subject choice as StatProblemCountByCourseIDs, but the counts
            // are not split by course.
            if (subjectID > 0)
            {
                // count(distinct) across courses means a problem linked to two listed courses adds
                // 1, not 2, to its partition.
                strSql = "Select f.FeatureID,fp.FeaturePartitionID , COUNT(DISTINCT pf.PROBLEMID) as [Count] ";
                strSql += " From COURSE c";
                strSql += " inner join CONTENT ct on c.courseid=ct.courseid";
                strSql += " inner join PROBLEMSCONTENTS pc on pc.CONTENTID=ct.CONTENTID";
                strSql += " inner join PROBLEMSFEATURES pf on pf.problemid=pc.problemid";
                strSql += " inner join FEATUREPARTITION fp on pf.FEATUREID=fp.FEATUREID inner join Feature f on f.FEATUREID= fp.FEATUREID ";
                strSql += " Where pf.Value >= fp.MINIMUM And pf.Value <= fp.MAXIMUM";
                strSql += " and (pf.Value > fp.MINIMUM or fp.MINIMUM = f.MINIMUM or f.[TYPE] = 0)";
                strSql += " and c.courseid in (" + courseIDs + ")";
                strSql += " and (pf.SUBJECTID= @subID OR pf.SUBJECTID=-1) ";
                // Grouping only by feature and partition gives one total per partition for the
                // whole set of courses.
                strSql += " GROUP BY f.featureid,fp.FEATUREPARTITIONID  order by f.featureid,fp.FEATUREPARTITIONID";
            }
            else
            {
                strSql = "Select f.FeatureID,fp.FeaturePartitionID , COUNT(DISTINCT pf.PROBLEMID) as [Count] ";
                strSql += " From COURSE c";
                strSql += " inner join CONTENT ct on c.courseid=ct.courseid";
                strSql += " inner join PROBLEMSCONTENTS pc on pc.CONTENTID=ct.CONTENTID";
                strSql += " inner join PROBLEMSFEATURES pf on pf.problemid=pc.problemid";
                strSql += " inner join FEATUREPARTITION fp on pf.FEATUREID=fp.FEATUREID inner join Feature f on f.FEATUREID= fp.FEATUREID ";
                strSql += " Where pf.Value >= fp.MINIMUM And pf.Value <= fp.MAXIMUM";
                strSql += " and (pf.Value > fp.MINIMUM or fp.MINIMUM = f.MINIMUM or f.[TYPE] = 0)";
                strSql += " and c.courseid in (" + courseIDs + ")";
                // Here each problem's row is chosen by the keysubjectid of the course it is
                // reached through.
                strSql += " and (pf.SUBJECTID= c.KeySubjectID OR pf.SUBJECTID=-1) ";
                strSql += " GROUP BY f.featureid,fp.FEATUREPARTITIONID  order by f.featureid,fp.FEATUREPARTITIONID";
            }
            DataTable result = new DataTable();
            dbHelper.Fill(result, strSql, new DbParameter[]{
            dbHelper.MakeInParam("subID",subjectID)
            });
            return result;
        }
        #endregion

        /// <summary>
        /// 将逗号分隔的ID串整理为只含整数的列表
        /// </summary>
        /// <param name="ids">逗号分隔的ID</param>
        /// <returns></returns>
        private static string ToIdList(string ids)
        {
            // Input with no integer, null or empty included, gives DALUtil.NoIDs, a list that
            // matches nothing. Tokens that are not integers are dropped. Example: " 5, x,07"
            // becomes "5,7".
            if (string.IsNullOrEmpty(ids))
            {
                // The empty case returns before Split, so null never reaches it.
                return DALUtil.NoIDs;
            }
            List<string> parts = new List<string>();
            foreach (string part in ids.Split(','))
            {
                int id;
                // int.TryParse drops decimals, values outside the int range and blank tokens, and
                // keeps signed numbers. Example: "-3" stays "-3", while "1.5" is dropped.
                if (int.TryParse(part.Trim(), out id))
                {
                    // Writing the parsed int back out normalises the form of each ID. Only digits,
                    // minus signs and commas can then reach the SQL text.
                    parts.Add(id.ToString());
                }
            }
            // Duplicates are kept in their input order. Example: "4,4" stays "4,4".
            return parts.Count > 0 ? string.Join(",", parts.ToArray()) : DALUtil.NoIDs;
        }

    }
}
