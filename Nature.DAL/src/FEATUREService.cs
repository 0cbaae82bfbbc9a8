/*
 * Maps rows of the FEATURE table, and its links through feature partitions to courses and
 * problems, to FEATURE model objects, and also inserts, updates and deletes those rows. Every
 * method is static, takes a helper from DBUtil.GetInstance and runs one parameterized statement or
 * procedure. Results are read by column position, so each select list must keep its column order
 * in step with the indexes used in the mapping loop. Most readers attach the display format by
 * calling FEATUREFORMATService.GetFeatureformat once per row, after the main query has filled its
 * table or, for the single-row reader, after the reader has been closed. Text columns go through
 * DBUtil.DB2Value with an empty-string default, while numeric and date columns are converted
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using Nature.DAL.Util;
using Nature.Model;
namespace Nature.DAL
{
	/// <summary>
	/// 处理FEATURE业务类
	/// </summary>
	public class FEATUREService
	{
		#region SQL定义部分

		/// <summary>
		/// The eleven columns are read by position: 0 is FEATUREID, 9 is FEATUREFORMATID and 10 is
		/// CreateID. Adding or reordering a column here shifts every index used in GetAllFeatures
		/// and GetAllFeatureASC.
		/// </summary>
		private static String SQL_QUERY = "select FEATUREID,TYPE,SUBJECTSENSITIVE,MINIMUM,MAXIMUM,VALUEINCREMENT,DEFAULTVALUE,[SYSTEM],[NAME],FEATUREFORMATID,CreateID from FEATURE";
		#endregion


		/// <summary>
		/// Returns every feature with its display format, looked up by column 9, FEATUREFORMATID.
		/// A NULL in a numeric column other than CreateID makes the conversion throw.
		/// </summary>
		public static List<FEATURE> GetAllFeatures()
		{
			string sql = SQL_QUERY;
			List<FEATURE> dalList = new List<FEATURE>();
			int featureformatid = 0;
			IDBHelper helper = DBUtil.GetInstance();
			DataTable myTable = new DataTable();
			helper.Fill(myTable, sql);
			foreach (DataRow row in myTable.Rows)
			{
				FEATURE feature = new FEATURE();
				feature.FeatureID = Convert.ToInt32(row[0]);
				feature.Type = Convert.ToInt32(row[1]);
				feature.SubjectSensitive = Convert.ToInt32(row[2]);
				feature.Minimum = float.Parse(row[3].ToString());
				feature.Maximum = float.Parse(row[4].ToString());
				feature.ValueIncrement = float.Parse(row[5].ToString());
				feature.DefaultValue = float.Parse(row[6].ToString());
				feature.System =Convert.ToInt32(row[7]);
				feature.Name =   DBUtil.DB2Value(row[8], "").ToString();
				// featureformatid holds only the current row's value and is overwritten on each
				// pass, so it must be read before the next row is mapped.
				featureformatid = Convert.ToInt32(row[9]);
				feature.CreateID = Convert.ToInt32(DBUtil.DB2Value(row[10], 0));
				// The format lookup runs inside the loop, once for each feature row, after the
				// whole table has already been filled.
				feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureformatid);
				dalList.Add(feature);
			}
			return dalList;
		}

		/// <summary>
		/// Uses the same eleven columns and mapping as GetAllFeatures, but sorts the rows by SYSTEM
		/// and then TYPE. For example, rows with (SYSTEM, TYPE) of (1,2), (0,3) and (1,1) come back
		/// as (0,3), (1,1), (1,2).
		/// </summary>
		public static List<FEATURE> GetAllFeatureASC()
		{

			string sql = SQL_QUERY +" order by SYSTEM,TYPE";
			List<FEATURE> dalList = new List<FEATURE>();
			int featureformatid = 0;
			IDBHelper helper = DBUtil.GetInstance();
			DataTable myTable = new DataTable();
			helper.Fill(myTable, sql);
			foreach (DataRow row in myTable.Rows)
			{
				FEATURE feature = new FEATURE();
				feature.FeatureID = Convert.ToInt32(row[0]);
				feature.Type = Convert.ToInt32(row[1]);
				feature.SubjectSensitive = Convert.ToInt32(row[2]);
				feature.Minimum = float.Parse(row[3].ToString());
				feature.Maximum = float.Parse(row[4].ToString());
				feature.ValueIncrement = float.Parse(row[5].ToString());
				feature.DefaultValue = float.Parse(row[6].ToString());
				feature.System = Convert.ToInt32(row[7]);
				feature.Name =   DBUtil.DB2Value(row[8], "").ToString();
				featureformatid = Convert.ToInt32(row[9]);
				feature.CreateID = Convert.ToInt32(DBUtil.DB2Value(row[10], 0));
				feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureformatid);
				dalList.Add(feature);
			}
			return dalList;
		}

		public static List<FEATURE> GetFeatureByProblem(int problemID)
		{
			// Walks from a problem to its features in this order: problemscontents gives the
			// content IDs, content gives their courses, coursesfeaturepartitions gives each
			// course's partitions, and featurepartition gives the feature IDs. Because the outer
			// filter is an IN on feature, a feature reachable through several contents or courses
			// still appears once.
			string sql = "select featureid,[type],[name] from feature where featureid in ( ";
			sql += " select distinct featureid from featurepartition where featurepartitionid in ( ";
			sql += " select distinct featurepartitionid from coursesfeaturepartitions where courseid in ( ";
			sql += " select distinct COURSEID from content where contentid in (select distinct contentid from problemscontents where problemid = @problemID))))";
			sql += " order by featureid";
			List<FEATURE> dalList = new List<FEATURE>();
			IDBHelper helper = DBUtil.GetInstance();
			DataTable myTable = new DataTable();
			helper.Fill(myTable, sql, helper.MakeInParam("problemID", problemID));
			// Only FeatureID, Type and Name are set here, and Featureformat is never looked up, so
			// callers must not rely on the other properties.
			foreach (DataRow row in myTable.Rows)
			{
				FEATURE feature = new FEATURE();
				feature.FeatureID = Convert.ToInt32(row[0]);
				feature.Type = Convert.ToInt32(row[1]);
				feature.Name =  DBUtil.DB2Value(row[2], "").ToString();
				dalList.Add(feature);
			}
			return dalList;
		}


        public static List<int> GetFeatureIDs()
        {
            // Keeps only rows whose [system] is 1 and whose type is 1, which is the same filter
            // CheckFeatureExist applies to a single ID. The result is an empty list when no row
            // matches.
            string sql = "select featureid from feature where [system]=1 and type=1";
            List<int> featureids = new List<int>();
            IDBHelper helper = DBUtil.GetInstance();
            DataTable myTable = new DataTable();
            helper.Fill(myTable, sql);
            foreach (DataRow row in myTable.Rows)
            {
                featureids.Add(Convert.ToInt32(row[0]));
            }
            return featureids;
        }

		/// <summary>
		/// 根据特征ID，返回特征表单对象
		/// </summary>
		/// <param name="featureID">特征ID</param>
		/// <returns>符合条件的特征</returns>
		public static FEATURE GetFeature(int featureID)
		{
			// Reads fifteen columns, more than SQL_QUERY, including FEATURENUMBER, SIGNIFICANCE,
			// EXTPROPERTIESMETA, DESCRIPTION and LASTUPDATED.
			string sql = "select FEATUREID,FEATURENUMBER, TYPE, SUBJECTSENSITIVE, MINIMUM, MAXIMUM, VALUEINCREMENT, DEFAULTVALUE, [SYSTEM], SIGNIFICANCE, EXTPROPERTIESMETA, NAME, DESCRIPTION, LASTUPDATED, FEATUREFORMATID from FEATURE where FEATUREID=@FEATUREID";
			int featureformatid = 0;
			IDBHelper helper = DBUtil.GetInstance();
			using (IDataReader myReader = helper.ExecuteReader(sql, helper.MakeInParam("FEATUREID", featureID)))
			{
				// Only the first returned row is mapped. When nothing matches, the method returns
				// null rather than an empty object.
				if (myReader.Read())
				{
					FEATURE feature = new FEATURE();
					feature.FeatureID = Convert.ToInt32(myReader[0]);
					feature.FeatureNumber = Convert.ToInt32(myReader[1]);
					feature.Type = Convert.ToInt32(myReader[2]);
					feature.SubjectSensitive = Convert.ToInt32(myReader[3]);
					feature.Minimum = Convert.ToSingle(myReader[4]);
					feature.Maximum = Convert.ToSingle(myReader[5]);
					feature.ValueIncrement = float.Parse(myReader[6].ToString());
					feature.DefaultValue = float.Parse(myReader[7].ToString());
					feature.System = Convert.ToInt32(myReader[8]);
					feature.Significance = float.Parse(myReader[9].ToString());
					feature.ExtPropertiesmeta = DBUtil.DB2Value(myReader[10], "").ToString();
					feature.Name = DBUtil.DB2Value(myReader[11], "").ToString();
					feature.Description = DBUtil.DB2Value(myReader[12], "").ToString();
					// Convert.ToDateTime throws on a NULL LASTUPDATED, so a row that was never
					// updated cannot be loaded through this method.
					feature.Lastupdated = Convert.ToDateTime(myReader[13]);
					featureformatid = Convert.ToInt32(myReader[14]);
					// The reader is closed before the nested format lookup, so that call runs
					// while no reader from this method is still open.
					myReader.Close();
					myReader.Dispose();
					feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureformatid);
					return feature;
				}
				else
				{
					myReader.Close();
					myReader.Dispose();
					return null;
				}
			}
		}

		public static List<FEATURE> GetFeatureByType(int type)
		{
            // Selects the SQL_QUERY columns without CreateID and filters on type, so CreateID is
            // left unset on the returned objects.
            string sql = "select FEATUREID,TYPE,SUBJECTSENSITIVE,MINIMUM,MAXIMUM,VALUEINCREMENT,DEFAULTVALUE,[SYSTEM],[NAME],FEATUREFORMATID from FEATURE where type = @type";
			List<FEATURE> dalList = new List<FEATURE>();
			int featureformatid = 0;
			IDBHelper helper = DBUtil.GetInstance();
			DataTable myTable = new DataTable();
			helper.Fill(myTable, sql, helper.MakeInParam("type", type));
			foreach (DataRow row in myTable.Rows)
			{
				FEATURE feature = new FEATURE();
				feature.FeatureID = Convert.ToInt32(row[0]);
				feature.Type = Convert.ToInt32(row[1]);
				feature.SubjectSensitive = Convert.ToInt32(row[2]);
				feature.Minimum = float.Parse(row[3].ToString());
				feature.Maximum = float.Parse(row[4].ToString());
				feature.ValueIncrement = float.Parse(row[5].ToString());
				feature.DefaultValue = float.Parse(row[6].ToString());
				feature.System = Convert.ToInt32(row[7]);
				feature.Name = DBUtil.DB2Value(row[8], "").ToString(); 
                featureformatid = Convert.ToInt32(row[9]);
				feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureformatid);
				dalList.Add(feature);
			}
			return dalList;
		}

		public static List<FEATURE> GetFeatureBycourseID(int courseID,int typeID)
		{
            // Returns features of the given type that are linked to the course through any of its
            // partitions. Each matching feature row appears once, even when it sits in several of
            // the course's partitions.
            string sql = "select FEATUREID,TYPE,SUBJECTSENSITIVE,MINIMUM,MAXIMUM,VALUEINCREMENT,DEFAULTVALUE,[SYSTEM],[NAME],FEATUREFORMATID from feature where type = @typeID and featureid in (select distinct featureid from featurepartition where featurepartitionid in ";
            sql += " (select featurepartitionid from COURSESFEATUREPARTITIONS where courseid = @courseID) )";
			List<FEATURE> dalList = new List<FEATURE>();
			int featureformatid = 0;
			IDBHelper helper = DBUtil.GetInstance();
			DataTable myTable = new DataTable();
            helper.Fill(myTable, sql, helper.MakeInParam("typeID", typeID), helper.MakeInParam("courseID", courseID));
			foreach (DataRow row in myTable.Rows)
			{
				FEATURE feature = new FEATURE();
				feature.FeatureID = Convert.ToInt32(row[0]);
				feature.Type = Convert.ToInt32(row[1]);
				feature.SubjectSensitive = Convert.ToInt32(row[2]);
				feature.Minimum = float.Parse(row[3].ToString());
				feature.Maximum =float.Parse(row[4].ToString());
				feature.ValueIncrement = float.Parse(row[5].ToString());
				feature.DefaultValue = float.Parse(row[6].ToString());
				feature.System = Convert.ToInt32(row[7]);
				feature.Name =  DBUtil.DB2Value(row[8], "").ToString();
                featureformatid = Convert.ToInt32(row[9]);
				feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureformatid);
				dalList.Add(feature);
			}
			return dalList;
		}

		/// <summary>
		/// Counts features with SYSTEM set to 1 that are linked to the course through
		/// COURSESFEATUREPARTITIONS and featurepartition. It returns true when at least one exists,
		/// so a course whose linked features all have a different SYSTEM value is reported as
		/// having none.
		/// </summary>
		public static bool isValidFeaturesByCourseID(int courseID)
		{
			string sql = "select count(*) from feature where SYSTEM = 1 and featureid in (select distinct featureid from featurepartition where featurepartitionid in ";
			sql += " (select featurepartitionid from COURSESFEATUREPARTITIONS where courseid = @courseID) )";
			IDBHelper helper = DBUtil.GetInstance();
			int count = Convert.ToInt32(helper.ExecuteScalar(sql, helper.MakeInParam("courseID", courseID)));
			if (count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true only when the ID names a row with both system and type equal to 1. An
		/// existing ID whose row has other values gives false.
		/// </summary>
		public static bool CheckFeatureExist(int featureid)
		{
			string sql = "select count(*) from feature where system=1 and type =1 and featureid = @featureid";
			IDBHelper helper = DBUtil.GetInstance();
			int count = Convert.ToInt32(helper.ExecuteScalar(sql, helper.MakeInParam("featureid", featureid)));
			if (count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// 获取指定查询条件的特征信息列表
		/// </summary>
		/// <param name="courseIDs">CourseIDs队列</param>
		/// <returns>特征信息</returns>
		public static List<FEATURE> GetFeaturesByCouID(string courseIDs)
		{
			// Each course ID adds its own "FEATUREID IN (...)" clause, and the clauses are joined
			// with "and", so a feature is returned only when it is linked to every listed course.
			// For "3, 7" the filter has two clauses bound to @courseID0 = "3" and @courseID1 =
			// "7", and a feature linked only to course 3 is left out.
			string sqlCou = "FEATUREID IN (SELECT f.FEATUREID FROM FEATURE f, FEATUREPARTITION fp,COURSESFEATUREPARTITIONS cfp WHERE cfp.FEATUREPARTITIONID = fp.FEATUREPARTITIONID AND fp.FEATUREID = f.FEATUREID AND cfp.COURSEID =";
			string condition = "";
			IDBHelper helper = DBUtil.GetInstance();
			List<DbParameter> pars = new List<DbParameter>();
			// The input is split on commas and each piece is trimmed and bound as a string
			// parameter. A doubled comma yields an empty piece that still gets its own clause and
			// parameter.
			string[] courseID = courseIDs.Split(',');
			for (int i = 0; i < courseID.Length; i++)
			{
				if (!string.IsNullOrEmpty(condition))
				{
					condition += " and ";
				}
				condition += sqlCou + "@courseID" + i + ")";
				pars.Add(helper.MakeInParam("courseID" + i, courseID[i].Trim()));
			}
			string sql = "SELECT  FEATUREID,FEATURENUMBER, TYPE, SUBJECTSENSITIVE, MINIMUM, MAXIMUM, VALUEINCREMENT, DEFAULTVALUE, [SYSTEM], SIGNIFICANCE, EXTPROPERTIESMETA, NAME, DESCRIPTION, LASTUPDATED, FEATUREFORMATID  From feature Where " + condition;
			List<FEATURE> dalList = new List<FEATURE>();
			int featureformatid = 0;
			DataTable myTable = new DataTable();
			helper.Fill(myTable, sql, pars.ToArray());
			foreach (DataRow row in myTable.Rows)
			{
				FEATURE feature = new FEATURE();
				feature.FeatureID = Convert.ToInt32(row[0]);
				feature.FeatureNumber = Convert.ToInt32(row[1]);
				feature.Type = Convert.ToInt32(row[2]);
				feature.SubjectSensitive = Convert.ToInt32(row[3]);
				feature.Minimum = float.Parse(row[4].ToString());
				feature.Maximum = float.Parse(row[5].ToString());
				feature.ValueIncrement = float.Parse(row[6].ToString());
				feature.DefaultValue = float.Parse(row[7].ToString());
				feature.System = Convert.ToInt32(row[8]);
				feature.Significance = float.Parse(row[9].ToString());
				feature.ExtPropertiesmeta =   DBUtil.DB2Value(row[10], "").ToString();
				feature.Name = DBUtil.DB2Value(row[11], "").ToString();
				feature.Description =   DBUtil.DB2Value(row[12], "").ToString();
				feature.Lastupdated = Convert.ToDateTime(row[13]);
				featureformatid = Convert.ToInt32(row[14]);
				feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureformatid);
				dalList.Add(feature);
			}
			return dalList;
		}

		/// <summary>
		/// 获取指定查询条件的特征信息列表
		/// </summary>
		/// <param name="courseIDs">CourseIDs队列</param>
		/// <returns>特征信息</returns>
		public static List<FEATURE> GetFeaturesByCouIDs(string courseIDs)
		{
			IDBHelper helper = DBUtil.GetInstance();
			List<DbParameter> pars = new List<DbParameter>();
			// Unlike GetFeaturesByCouID, all IDs go into a single IN list, so a feature linked to
			// any one listed course is returned. For example, "3, 7" becomes
			// "@courseID0,@courseID1".
			string[] courseID = courseIDs.Split(',');
			string inList = "";
			for (int i = 0; i < courseID.Length; i++)
			{
				if (i > 0)
				{
					inList += ",";
				}
				inList += "@courseID" + i;
				pars.Add(helper.MakeInParam("courseID" + i, courseID[i].Trim()));
			}
			// The outer filter is an IN on feature, so a feature linked through several partitions
			// or courses appears once in the result.
			string sqlCou = "FEATUREID IN (SELECT fp.FEATUREID FROM FEATUREPARTITION fp,COURSESFEATUREPARTITIONS cfp WHERE cfp.FEATUREPARTITIONID = fp.FEATUREPARTITIONID AND cfp.COURSEID in (" + inList + ") )";
			string sql = "SELECT  FEATUREID,FEATURENUMBER, TYPE, SUBJECTSENSITIVE, MINIMUM, MAXIMUM, VALUEINCREMENT, DEFAULTVALUE, [SYSTEM], SIGNIFICANCE, EXTPROPERTIESMETA, NAME, DESCRIPTION, LASTUPDATED, FEATUREFORMATID  From feature Where " +sqlCou;
			List<FEATURE> dalList = new List<FEATURE>();
			int featureformatid = 0;
			DataTable myTable = new DataTable();
			helper.Fill(myTable, sql, pars.ToArray());
			foreach (DataRow row in myTable.Rows)
			{
				FEATURE feature = new FEATURE();
				feature.FeatureID = Convert.ToInt32(row[0]);
				feature.FeatureNumber = Convert.ToInt32(row[1]);
				feature.Type = Convert.ToInt32(row[2]);
				feature.SubjectSensitive = Convert.ToInt32(row[3]);
				// Minimum and Maximum are converted directly with Convert.ToSingle, while the
				// other float columns are parsed from their text form.
				feature.Minimum = Convert.ToSingle(row[4]);
				feature.Maximum =Convert.ToSingle(row[5]);
				feature.ValueIncrement = float.Parse(row[6].ToString());
				feature.DefaultValue = float.Parse(row[7].ToString());
				feature.System = Convert.ToInt32(row[8]);
				feature.Significance = float.Parse(row[9].ToString());
				feature.ExtPropertiesmeta =   DBUtil.DB2Value(row[10], "").ToString();
				feature.Name =   DBUtil.DB2Value(row[11], "").ToString();
				feature.Description =   DBUtil.DB2Value(row[12], "").ToString();
				feature.Lastupdated = Convert.ToDateTime(row[13]);
				featureformatid = Convert.ToInt32(row[14]);
				feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureformatid);
				dalList.Add(feature);
			}
			return dalList;
		}

		/// <summary>
		/// Lists every feature that uses the given display format.
		/// </summary>
		public static List<FEATURE> GetFeatureByFeatureformatID(int featureformatID)
		{
            // Every returned row has FEATUREFORMATID equal to the argument, and each row is mapped
            // with the same fifteen columns and indexes as GetFeature.
            string sql = "select  FEATUREID,FEATURENUMBER, TYPE, SUBJECTSENSITIVE, MINIMUM, MAXIMUM, VALUEINCREMENT, DEFAULTVALUE, [SYSTEM], SIGNIFICANCE, EXTPROPERTIESMETA, NAME, DESCRIPTION, LASTUPDATED, FEATUREFORMATID  from FEATURE where FEATUREFORMATID=@FEATUREFORMATID";
            List<FEATURE> dalList = new List<FEATURE>();
            int featureformatid = 0;
			IDBHelper helper = DBUtil.GetInstance();
			DataTable myTable = new DataTable();
			helper.Fill(myTable, sql, helper.MakeInParam("FEATUREFORMATID", featureformatID));
			foreach (DataRow row in myTable.Rows)
			{
				FEATURE feature = new FEATURE();
				feature.FeatureID = Convert.ToInt32(row[0]);
				feature.FeatureNumber = Convert.ToInt32(row[1]);
				feature.Type = Convert.ToInt32(row[2]);
				feature.SubjectSensitive = Convert.ToInt32(row[3]);
                feature.Minimum = Convert.ToSingle(row[4]);
                feature.Maximum = Convert.ToSingle(row[5]);
				feature.ValueIncrement = float.Parse(row[6].ToString());
				feature.DefaultValue = float.Parse(row[7].ToString());
				feature.System = Convert.ToInt32(row[8]);
				feature.Significance = float.Parse(row[9].ToString());
				feature.ExtPropertiesmeta =   DBUtil.DB2Value(row[10], "").ToString();
				feature.Name =  DBUtil.DB2Value(row[11], "").ToString();
				feature.Description =  DBUtil.DB2Value(row[12], "").ToString();
				feature.Lastupdated = Convert.ToDateTime(row[13]);
				featureformatid = Convert.ToInt32(row[14]);
				feature.Featureformat = FEATUREFORMATService.GetFeatureformat(featureformatid);
				dalList.Add(feature);
			}
			return dalList;
		}

		public static bool CheckFeatureName(string Name, string ID)
		{
			// Returns true when some feature already uses Name. When ID is given, that feature's
			// own row is excluded: renaming feature 5 to its current name gives false, while a
			// name held by feature 8 gives true.
			string sql = "select * from FEATURE where NAME=@name";
			IDBHelper helper = DBUtil.GetInstance();
			DataTable myTable = new DataTable();
			if (!string.IsNullOrEmpty(ID))
			{
				// ID must parse as an Int32, or Convert.ToInt32 throws before any query runs. A
				// null or empty ID checks the name against every row.
				sql += " and FEATUREID <>@ID";
				helper.Fill(myTable, sql, helper.MakeInParam("name", Name), helper.MakeInParam("ID", Convert.ToInt32(ID)));
			}
			else
			{
				helper.Fill(myTable, sql, helper.MakeInParam("name", Name));
			}
			if (myTable.Rows.Count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public static string GetFatureName(int featureid)
		{
			// Returns null when no row has this ID. A row whose NAME is NULL yields an empty
			// string, because DBNull.ToString returns "".
			string sql = "select [NAME] from FEATURE where FEATUREID=@featureid";
			IDBHelper helper = DBUtil.GetInstance();
			string featurename = "";
			using (IDataReader myReader = helper.ExecuteReader(sql, helper.MakeInParam("featureid", featureid)))
			{
				if (myReader.Read())
				{
					featurename = myReader[0].ToString();
					myReader.Close();
					myReader.Dispose();
					return featurename;
				}
				else
				{
					myReader.Close();
					myReader.Dispose();
					return null;
				}
			}
		}
		/// <summary>
		/// 返回新建的特征的编号
		/// </summary>
		/// <returns>返回新建的特征的编号</returns>
		public static int GetFeatureNumber()
		{
			// The number is the current maximum ID plus one; for example, IDs 1, 4 and 9 give 10.
			// It reflects the table at the moment of the call only.
			string sql = "select max(FEATUREID)+1 from FEATURE";
			IDBHelper helper = DBUtil.GetInstance();
			// With no feature at all, max() is NULL and the first number is 1.
			int FeatureNumber = Convert.ToInt32(DBUtil.DB2Value(helper.ExecuteScalar(sql), 1));
			return FeatureNumber;
		}
		/// <summary>
		/// 添加特征信息
		/// </summary>
		/// <param name="feature">特征信息对象</param>
		/// <returns>添加成功返回IDENTITY列值；否则返回0</returns>
		public static int AddFeature(FEATURE feature)
		{
			// Created is stamped by the server's getdate(), and LASTUPDATED is not part of the
			// insert.
			string sql = "insert into FEATURE(FEATUREFORMATID,FEATURENUMBER,TYPE,SUBJECTSENSITIVE,MINIMUM,MAXIMUM,VALUEINCREMENT,DEFAULTVALUE,[SYSTEM],SIGNIFICANCE,EXTPROPERTIESMETA,[NAME],[DESCRIPTION],SCRIPTS,Created,CreateID,FeatureCode)";
			sql += " values(@FEATUREFORMATID,@FEATURENUMBER,@TYPE,@SUBJECTSENSITIVE,@MINIMUM,@MAXIMUM,@VALUEINCREMENT,@DEFAULTVALUE,@SYSTEM,@SIGNIFICANCE,@EXTPROPERTIESMETA,@NAME,@DESCRIPTION,@SCRIPTS,getdate(),@CreateID,@FeatureCode)";
			IDBHelper helper = DBUtil.GetInstance();
			// SELECT @@IDENTITY is appended to the same batch, so ExecuteScalar returns the
			// identity produced by this insert, which is converted to int as the new FEATUREID.
			sql += " SELECT @@IDENTITY";
			// feature.Featureformat must be non-null, because reading its FeatureformatID happens
			// before any SQL runs. The text fields and CreateID pass through Null2DB, and
			// FeatureCode is a fresh GUID string on each call.
			int newfeatureid = Convert.ToInt32(helper.ExecuteScalar(sql, helper.MakeInParam("FEATUREFORMATID", feature.Featureformat.FeatureformatID),
				helper.MakeInParam("TYPE", feature.Type), helper.MakeInParam("FEATURENUMBER", feature.FeatureNumber), helper.MakeInParam("SUBJECTSENSITIVE", feature.SubjectSensitive),
				helper.MakeInParam("MINIMUM", feature.Minimum), helper.MakeInParam("MAXIMUM", feature.Maximum), helper.MakeInParam("VALUEINCREMENT", feature.ValueIncrement),
				helper.MakeInParam("DEFAULTVALUE", feature.DefaultValue), helper.MakeInParam("SYSTEM", feature.System), helper.MakeInParam("SIGNIFICANCE", feature.Significance), helper.MakeInParam("EXTPROPERTIESMETA", DBUtil.Null2DB(feature.ExtPropertiesmeta)),
				helper.MakeInParam("NAME", DBUtil.Null2DB(feature.Name)), helper.MakeInParam("DESCRIPTION", DBUtil.Null2DB(feature.Description)), helper.MakeInParam("SCRIPTS", DBUtil.Null2DB(feature.Scripts)),
				helper.MakeInParam("CreateID",DBUtil.Null2DB(feature.CreateID)),helper.MakeInParam("FeatureCode",Guid.NewGuid().ToString())));
			return newfeatureid;
		}
		/// <summary>
		/// 删除特征信息
		/// </summary>
		/// <param name="featureID">特征ID</param>
		/// <returns>成功返回true；否则返回false</returns>
		public static bool DelFeature(int featureID)
		{
			// The actual removal happens in the stored procedure sp_drop_feature. A true result
			// means only that the call raised no exception.
			try
			{
				string proc_name = "sp_drop_feature";
				IDBHelper helper = DBUtil.GetInstance();
				helper.ExecuteProcedure(proc_name, helper.MakeInParam("featureid", featureID));
				return true;
			}
			catch (Exception ex)
			{
				// Any exception is logged with its message under "FEATUREService" and turned into
				// false instead of being rethrown.
				Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "FEATUREService", ex.Message);
				return false;
			}
		}
		/// <summary>
		/// 修改特征信息
		/// </summary>
		/// <param name="feature">特征信息对象</param>
		/// <returns>修改成功返回true；否则返回false</returns>
		public static bool ModifyFeature(FEATURE feature)
		{
			// Chooses between two updates. The short one writes only SUBJECTSENSITIVE, SYSTEM and
			// NAME; the long one also writes the four numeric columns. Both set LASTUPDATED to
			// getdate(), and neither touches TYPE, FEATUREFORMATID, SIGNIFICANCE or DESCRIPTION.
			string sql = "";
			DbParameter[] pars = null;
			IDBHelper helper = DBUtil.GetInstance();
			// The short update is chosen only when the text of all four of Minimum, Maximum,
			// ValueIncrement and DefaultValue is null or empty; otherwise the long update runs.
			if (string.IsNullOrEmpty(feature.Minimum.ToString()) && string.IsNullOrEmpty(feature.Maximum.ToString()) && string.IsNullOrEmpty(feature.ValueIncrement.ToString()) && string.IsNullOrEmpty(feature.DefaultValue.ToString()) )
			{
                sql = "update FEATURE set SUBJECTSENSITIVE=@SUBJECTSENSITIVE,SYSTEM=@SYSTEM,NAME=@NAME,LASTUPDATED=getdate() where FEATUREID=@FEATUREID";
				pars = new DbParameter[] { helper.MakeInParam("FEATUREID", feature.FeatureID), helper.MakeInParam("SUBJECTSENSITIVE", feature.SubjectSensitive),  
					helper.MakeInParam("SYSTEM", feature.System), helper.MakeInParam("NAME", DBUtil.Null2DB(feature.Name))};
			}
			else
			{
				sql = "update FEATURE set SUBJECTSENSITIVE=@SUBJECTSENSITIVE,MINIMUM=@MINIMUM,MAXIMUM=@MAXIMUM,VALUEINCREMENT=@VALUEINCREMENT,DEFAULTVALUE=@DEFAULTVALUE,SYSTEM=@SYSTEM,NAME=@NAME,LASTUPDATED=getdate() where FEATUREID=@FEATUREID";
				pars = new DbParameter[] { helper.MakeInParam("FEATUREID", feature.FeatureID), helper.MakeInParam("SUBJECTSENSITIVE", feature.SubjectSensitive), 
					helper.MakeInParam("MINIMUM", feature.Minimum), helper.MakeInParam("MAXIMUM", feature.Maximum), helper.MakeInParam("VALUEINCREMENT", feature.ValueIncrement), 
					helper.MakeInParam("DEFAULTVALUE", feature.DefaultValue), helper.MakeInParam("SYSTEM", feature.System), helper.MakeInParam("NAME", DBUtil.Null2DB(feature.Name))};
			}
			// num is the count of affected rows, so the method returns false when FEATUREID
			// matches no row.
			int num = helper.ExecuteNonQuery(sql, pars);
			if (0 < num)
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
