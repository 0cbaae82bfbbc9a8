/*
 * Reads and writes PROBLEMGROUP rows through the IDBHelper returned by DBUtil.GetInstance, turning
 * each row into a PROBLEMGROUP object. Each method builds its SQL text, binds any values as named
 * parameters and runs one statement. The readers map columns by position, so the select list and
 * the mapping must change together.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using Nature.Model;
using Nature.DAL.Util;

namespace Nature.DAL
{
    public class PROBLEMGROUPService
    {
        /// <summary>
        /// Loads the whole table into a DataTable and maps every row. An empty table gives an empty
        /// list, not null.
        /// </summary>
        public static List<PROBLEMGROUP> GetAllProblemGroups()
        {
            string strSql = "select PROBLEMGROUPID, PREAMBLE, PROBLEMHIERARCHY ,SCRIPTS from PROBLEMGROUP";

            IDBHelper db = DBUtil.GetInstance();

            List<PROBLEMGROUP> result = new List<PROBLEMGROUP>();

            DataTable dt = new DataTable();
            db.Fill(dt, strSql);

            foreach (DataRow row in dt.Rows)
            {
                PROBLEMGROUP problemgroup = new PROBLEMGROUP();
                // Columns are read by index 0 to 3 in select-list order, and the PROBLEMGROUPID
                // value is stored in Problemid. Convert.ToInt32 throws if that cell is DBNull.
                problemgroup.Problemid = Convert.ToInt32(row[0]);
                problemgroup.Preamble = DBUtil.DB2Value(row[1], "").ToString();
                problemgroup.Problemhierarchy = DBUtil.DB2Value(row[2],"").ToString();
                problemgroup.Scripts = DBUtil.DB2Value(row[3], "").ToString();

                result.Add(problemgroup);
            }

            return result;
        }

        /// <summary>
        /// Returns null when no row matches.
        /// </summary>
        public static PROBLEMGROUP GetProblemGroup(int problemgroupid)
        {
            string strSql = "select PROBLEMGROUPID ,PREAMBLE , PROBLEMHIERARCHY ,SCRIPTS from PROBLEMGROUP where PROBLEMGROUPID=@PROBLEMGROUPID";

            IDBHelper db = DBUtil.GetInstance();

            // The using block disposes the reader even if mapping throws. Only the first row is
            // read, so any further matches are ignored.
            using (IDataReader dr = db.ExecuteReader(strSql,db.MakeInParam("PROBLEMGROUPID", problemgroupid)))
            {
                if (dr.Read())
                {
                    PROBLEMGROUP group = new PROBLEMGROUP();
                    group.Problemid = Convert.ToInt32(dr[0]);
                    group.Preamble = DBUtil.DB2Value(dr[1], "").ToString();
                    group.Problemhierarchy = DBUtil.DB2Value(dr[2], "").ToString();
                    group.Scripts = DBUtil.DB2Value(dr[3], "").ToString();

                    dr.Close();
                    dr.Dispose();

                    return group;
                }

                dr.Close();
                dr.Dispose();
                return null;
            }
        }

        /// <summary>
        /// PROBLEMGROUPID is not supplied, so the table assigns it, and the method returns that new
        /// id. The method does not write the id back into group.
        /// </summary>
        public static int AddProblemGroup(PROBLEMGROUP group)
        {
            string strSql = "insert into PROBLEMGROUP (PREAMBLE,PROBLEMHIERARCHY,SCRIPTS) values (@PREAMBLE,@PROBLEMHIERARCHY,@SCRIPTS)";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] param =
            {
                db.MakeInParam("PREAMBLE", DBUtil.Null2DB(group.Preamble)),
                db.MakeInParam("PROBLEMHIERARCHY", DBUtil.Null2DB(group.Problemhierarchy)),
                db.MakeInParam("SCRIPTS", DBUtil.Null2DB(group.Scripts))
            };

            // The leading space keeps SELECT @@IDENTITY a separate statement in the same batch.
            // ExecuteScalar therefore returns the identity SQL Server last assigned in this
            // session, not a row count.
            strSql = strSql + " SELECT @@IDENTITY";

            int identity = Convert.ToInt32(db.ExecuteScalar(strSql, param));

            return identity;
        }

        public static bool DelProblemGroup(int problemgroupid)
        {
            string strSql = "delete from PROBLEMGROUP where PROBLEMGROUPID=@PROBLEMGROUPID";

            IDBHelper db = DBUtil.GetInstance();

            // Returns false when no row has this id.
            int rows = db.ExecuteNonQuery(strSql,
                db.MakeInParam("PROBLEMGROUPID", problemgroupid));

            if (rows > 0)
                return true;
            else
                return false;
        }

        public static bool ModifyProblemGroup(PROBLEMGROUP group)
        {
            // getdate() stamps LASTUPDATED with the database server's clock. The row is located by
            // group.Problemid, so that property must already hold a stored id.
            string strSql = "update PROBLEMGROUP set PREAMBLE=@PREAMBLE,PROBLEMHIERARCHY=@PROBLEMHIERARCHY,SCRIPTS=@SCRIPTS,LASTUPDATED=getdate() where PROBLEMGROUPID=@PROBLEMGROUPID";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] param =
            {
                db.MakeInParam("PROBLEMGROUPID",group.Problemid),
                db.MakeInParam("PREAMBLE", DBUtil.Null2DB(group.Preamble)),
                db.MakeInParam("PROBLEMHIERARCHY", DBUtil.Null2DB(group.Problemhierarchy)),
                db.MakeInParam("SCRIPTS", DBUtil.Null2DB(group.Scripts))
            };

            int rows = db.ExecuteNonQuery(strSql, param);

            if (rows > 0)
                return true;
            else
                return false;
        }
    }
}
