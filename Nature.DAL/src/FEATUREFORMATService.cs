/*
 * Reads and writes rows of the FEATUREFORMAT table through the helper returned by
 * DBUtil.GetInstance(). Each static method fetches that helper itself, so no state is kept between
 * calls. List methods fill a DataTable and map each row by column position. Single-row lookups use
 * a data reader and return null when nothing matches. Writes pass every value as a parameter and
 * report either the new identity value or whether any row was affected.
 */
namespace Nature.DAL
{
    using Nature.DAL.Util;
    using Nature.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    public class FEATUREFORMATService
    {
        /// <summary>
        /// All five columns are read by position in SELECT order, so changing the column list means
        /// changing the indexes below. Name and Description pass through DBUtil.DB2Value with "" as
        /// the fallback. FORMAT is taken with ToString, and LASTUPDATED with Convert.ToDateTime,
        /// which throws on a database null.
        /// </summary>
        public static List<FEATUREFORMAT> GetAllFeatureformats()
        {
            string cmdText = "select FEATUREFORMATID,FORMAT,NAME,DESCRIPTION,LASTUPDATED from FEATUREFORMAT";
            IDBHelper instance = DBUtil.GetInstance();
            List<FEATUREFORMAT> list = new List<FEATUREFORMAT>();
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText);
            foreach (DataRow row in dataTable.Rows)
            {
                list.Add(new FEATUREFORMAT { 
                    FeatureformatID = Convert.ToInt32(row[0]), 
                    Format = row[1].ToString(), 
                    Name = DBUtil.DB2Value(row[2], "").ToString(), 
                    Description = DBUtil.DB2Value(row[3], "").ToString(), 
                    Lastupdated = Convert.ToDateTime(row[4])
                });
            }
            return list;
        }

        /// <summary>
        /// Only the id, name and format are filled; Description and Lastupdated keep their default
        /// values. The column order differs from GetAllFeatureformats, so NAME is index 1 here and
        /// FORMAT is index 2.
        /// </summary>
        public static List<FEATUREFORMAT> GetFeatureformats()
        {
            string cmdText = "select FEATUREFORMATID,NAME,FORMAT from FEATUREFORMAT";
            IDBHelper instance = DBUtil.GetInstance();
            List<FEATUREFORMAT> list = new List<FEATUREFORMAT>();
            DataTable dataTable = new DataTable();
            instance.Fill(dataTable, cmdText);
            foreach (DataRow row in dataTable.Rows)
            {
                list.Add(new FEATUREFORMAT { 
                    FeatureformatID = Convert.ToInt32(row[0]), 
                    Name = DBUtil.DB2Value(row[1], "").ToString(), 
                    Format = row[2].ToString()
                });
            }
            return list;
        }

        /// <summary>
        /// Only Name is set on the returned object, so FeatureformatID stays 0 even when a row is
        /// found. Returns null when no row has that id.
        /// </summary>
        public static FEATUREFORMAT GetFeatureFormatName(int featureformatid)
        {
            string cmdText = "select NAME from FEATUREFORMAT where FEATUREFORMATID=@featureformatid";
            IDBHelper instance = DBUtil.GetInstance();
            using (IDataReader reader = instance.ExecuteReader(cmdText, new DbParameter[] { instance.MakeInParam("featureformatid", featureformatid) }))
            {
                if (reader.Read())
                {
                    FEATUREFORMAT featureformat = new FEATUREFORMAT {
                        Name = reader[0].ToString()
                    };
                    reader.Close();
                    return featureformat;
                }
                reader.Close();
            }
            return null;
        }

        public static string GetFormatByFeatureID(int featureid)
        {
            string cmdText = "select Format from FEATUREFORMAT fm inner join ";
            cmdText = cmdText + "FEATURE f on f.FEATUREFORMATID=fm.FEATUREFORMATID where f.FeatureID=@featureid";
            IDBHelper instance = DBUtil.GetInstance();
            // When no feature matches, or its format is null, Convert.ToString turns a null or
            // DBNull scalar into an empty string, so this never returns null for those cases.
            return Convert.ToString(instance.ExecuteScalar(cmdText, new DbParameter[] { instance.MakeInParam("featureid", featureid) }));
        }

        public static FEATUREFORMAT GetFeatureformat(int featureformatID)
        {
            string cmdText = "select FEATUREFORMATID,FORMAT,NAME,DESCRIPTION,LASTUPDATED from FEATUREFORMAT where FEATUREFORMATID=@featureformatID";
            IDBHelper instance = DBUtil.GetInstance();
            using (IDataReader reader = instance.ExecuteReader(cmdText, new DbParameter[] { instance.MakeInParam("featureformatID", featureformatID) }))
            {
                // Maps the columns exactly as GetAllFeatureformats does and returns null when the
                // id is not found.
                if (reader.Read())
                {
                    FEATUREFORMAT featureformat = new FEATUREFORMAT {
                        FeatureformatID = Convert.ToInt32(reader[0]),
                        Format = reader[1].ToString(),
                        Name = DBUtil.DB2Value(reader[2], "").ToString(),
                        Description = DBUtil.DB2Value(reader[3], "").ToString(),
                        Lastupdated = Convert.ToDateTime(reader[4])
                    };
                    reader.Close();
                    return featureformat;
                }
                reader.Close();
            }
            return null;
        }

        public static int AddFeatureformat(FEATUREFORMAT featureformat)
        {
            string cmdText = "insert into FEATUREFORMAT(FORMAT,NAME,DESCRIPTION,LASTUPDATED) values "; 
            cmdText += "(@FORMAT,@NAME,@DESCRIPTION,@LASTUPDATED)";
            IDBHelper instance = DBUtil.GetInstance();
            DbParameter[] values = new DbParameter[] { instance.MakeInParam("FORMAT", featureformat.Format), instance.MakeInParam("NAME", DBUtil.Null2DB(featureformat.Name)), instance.MakeInParam("DESCRIPTION", DBUtil.Null2DB(featureformat.Description)), instance.MakeInParam("LASTUPDATED", featureformat.Lastupdated) };
            // SELECT @@IDENTITY is appended to the same batch, so ExecuteScalar returns the
            // identity value produced by the insert, and that value is the result. The
            // FeatureformatID already on the passed object is neither sent nor updated.
            cmdText = cmdText + "SELECT @@IDENTITY";
            return Convert.ToInt32(instance.ExecuteScalar(cmdText, values));
        }

        public static bool DelFeatureformat(int featureformatID)
        {
            string cmdText = "delete from FEATUREFORMAT where FEATUREFORMATID=@featureformat";
            IDBHelper instance = DBUtil.GetInstance();
            // Returns true when at least one row was deleted, and false when no row had that id.
            if (instance.ExecuteNonQuery(cmdText, new DbParameter[] { instance.MakeInParam("featureformat", featureformatID) }) > 0)
            {
                return true;
            }
            return false;
        }

        public static bool ModifyFeatureformat(FEATUREFORMAT featureformat)
        {
            // LASTUPDATED is set on the server with getdate(), so featureformat.Lastupdated is
            // never sent. The row is matched on FeatureformatID, and false means no row had that
            // id.
            string cmdText = "update FEATUREFORMAT set FORMAT=@FORMAT,NAME=@NAME,DESCRIPTION=@DESCRIPTION,LASTUPDATED=getdate() where FEATUREFORMATID=@FEATUREFORMATID";
            IDBHelper instance = DBUtil.GetInstance();
            if (instance.ExecuteNonQuery(cmdText, new DbParameter[] { instance.MakeInParam("FEATUREFORMATID", featureformat.FeatureformatID), instance.MakeInParam("FORMAT", featureformat.Format), instance.MakeInParam("NAME", DBUtil.Null2DB(featureformat.Name)), instance.MakeInParam("DESCRIPTION", DBUtil.Null2DB(featureformat.Description)) }) > 0)
            {
                return true;
            }
            return false;
        }
    }
}
