/*
 * Reads, adds, renames and deletes UserFavoriteType rows, each holding an ID, an owning user, a
 * name and a colour, using a fresh IDBHelper from DBUtil.GetInstance for each call. The read
 * methods map columns by position, so their select lists must keep the order FavoriteID, UserID,
 * Name, color. CheckMarkName tests whether a name is already taken, optionally excluding one row
 * so an edited type can keep its own name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Nature.Model;
using Nature.DAL.Util;

namespace Nature.DAL
{
    public class USERFAVORITETYPEService
    {
        public static List<USERFAVORITETYPE> GetFavoriteTypes()
        {
            // Returns the types of every user; there is no UserID filter.
            string sql = @"select FavoriteID,UserID,Name,color from UserFavoriteType";
            IDBHelper db = DBUtil.GetInstance();
            List<USERFAVORITETYPE> types = new List<USERFAVORITETYPE>();
            DataTable dt = new DataTable();
            db.Fill(dt, sql);

            USERFAVORITETYPE type;
            foreach (DataRow dr in dt.Rows)
            {
                type = new USERFAVORITETYPE();
                // dr[0] to dr[3] follow the select-list order, so reordering those columns would
                // swap the fields.
                type.FavoriteID = Convert.ToInt32(dr[0]);
                type.UserID = Convert.ToInt32(dr[1]);
                type.Name = dr[2].ToString();
                type.Color = dr[3].ToString();

                types.Add(type);
            }

            return types;
        }


        public static USERFAVORITETYPE GetFavoriteTypeByID(int favoriteID)
        {
            string sql = @"select FavoriteID,UserID,Name,color from UserFavoriteType where FavoriteID = @FavoriteID";

            IDBHelper db = DBUtil.GetInstance();

            // Returns null when no row has that FavoriteID.
            using (IDataReader dr = db.ExecuteReader(sql, db.MakeParameters("FavoriteID", favoriteID)))
            {
                if (dr.Read())
                {
                    USERFAVORITETYPE type = new USERFAVORITETYPE();
                    type.FavoriteID = Convert.ToInt32(dr[0]);
                    type.UserID = Convert.ToInt32(dr[1]);
                    type.Name = dr[2].ToString();
                    type.Color = dr[3].ToString();

                    dr.Close();
                    dr.Dispose();
                    return type;
                }
                else
                {
                    dr.Close();
                    dr.Dispose();
                    return null;
                }
            }
        }

        public static int AddType(string name, string color, int userID)
        {
            string sql = @"insert into UserFavoriteType (UserID,Name,color) values (@userID,@name,@color)";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] parms = new DbParameter[] {           
                                    db.MakeInParam("UserID", userID),
                                    db.MakeInParam("Name", name),
                                    db.MakeInParam("color", color)
             };

            // As in PracticeService.AddPractice, SELECT @@IDENTITY runs in the same batch, so the
            // scalar result is the new FavoriteID.
            sql += " SELECT @@IDENTITY";
            int id = Convert.ToInt32(db.ExecuteScalar(sql, parms));

            return id;
        }

        public static bool ModifyType(int typeID, string typeName,string color)
        {
            string sql = "update UserFavoriteType set Name=@name,color=@color where FavoriteID=@FavoriteID";

            IDBHelper db = DBUtil.GetInstance();

            DbParameter[] parms ={
                                    db.MakeInParam("name",typeName),
                                      db.MakeInParam("color", color),
                                    db.MakeInParam("FavoriteID",typeID)
                                };

            // Returns true when a row was updated, and false when typeID matched none.
            int result = db.ExecuteNonQuery(sql, parms);

            if (result > 0)
                return true;
            else
                return false;

        }
        public static bool CheckMarkName(string typeName, string ID)
        {
            // The name is checked across all users, since the query has no UserID condition; a
            // result of true means the name is already in use.
            string sql = "select * from UserFavoriteType where Name=@name";

            IDBHelper db = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            // A non-empty ID excludes that row, so renaming type 4 to its current name finds no
            // clash. The ID must be integer text, or Convert.ToInt32 throws FormatException.
            if (!string.IsNullOrEmpty(ID))
            {
                sql += " and FavoriteID <>@ID";
                db.Fill(dt, sql, db.MakeInParam("name", typeName), db.MakeInParam("ID", Convert.ToInt32(ID)));
            }
            else
            {
                db.Fill(dt, sql, db.MakeInParam("name", typeName));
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

        public static bool DelType(int favoriteID)
        {
            string sql = "delete from UserFavoriteType where FavoriteID=@FavoriteID";

            IDBHelper db = DBUtil.GetInstance();

            // Returns false when no row had that FavoriteID.
            int result = db.ExecuteNonQuery(sql, db.MakeInParam("FavoriteID", favoriteID));

            if (result > 0)
                return true;
            else
                return false;
        }
    }
}
