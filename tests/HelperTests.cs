/*
 * Runs the IDBHelper implementations that DBUtil.GetInstance hands out: SqlHelper by default, and
 * OracleHelper while a TestDb.Provider scope switches the provider. Both tests cover parameter
 * building, readers, fills, scalars and transactions. Rows written inside a transaction are
 * visible on the same helper before commit, and only committed rows are visible to new instances.
 * Count issues a parameterised count on whichever helper it is given, so it reads through that
 * helper's transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Nature.DAL.Util;
using Xunit;

namespace Nature.Tests
{
    public class HelperTests
    {
        private static int Count(IDBHelper db, string name)
        {
            return Convert.ToInt32(db.ExecuteScalar("select count(*) from SUBJECT where NAME = @name", db.MakeInParam("name", name)));
        }

        [Fact]
        public void J02_SqlHelperRunsParametersFillReadersScalarsProceduresAndTransactions()
        {
            TestDb.Fresh();
            IDBHelper db = DBUtil.GetInstance();
            Assert.IsType<SqlHelper>(db);
            // GetDBDateTime returns the server time as a string, which must parse to within a
            // minute of the local clock.
            Assert.True(Math.Abs((DateTime.Parse(db.GetDBDateTime()) - DateTime.Now).TotalMinutes) < 1);
            // PlusSign builds the dialect's string concatenation of the two expressions.
            Assert.Equal("ab", db.ExecuteScalar("select " + db.PlusSign("'a'", "'b'")));

            // The parameter names differ in case from the SQL (@Name against "name", @when against
            // "WHEN"), and a bare name without '@' still binds.
            int id = Convert.ToInt32(db.ExecuteScalar("insert into SUBJECT (NAME,Created) values (@Name,@when)SELECT @@IDENTITY",
                db.MakeInParam("name", "Chemistry"), db.MakeInParam("WHEN", new DateTime(2021, 2, 3, 4, 5, 6, 7))));
            // A fresh database assigns the first subject ID 1.
            Assert.Equal(1, id);
            using (IDataReader reader = db.ExecuteReader("select SUBJECTID,[NAME],Created,DESCRIPTION from SUBJECT where SUBJECTID=@id", db.MakeInParam("id", id)))
            {
                Assert.True(reader.Read());
                Assert.Equal(id, reader[0]);
                // Reader columns can be looked up by name without regard to case, and a null
                // column reads as DBNull.Value.
                Assert.Equal("Chemistry", reader["name"]);
                // The stored time keeps its milliseconds, 7 here.
                Assert.Equal(new DateTime(2021, 2, 3, 4, 5, 6, 7), reader[2]);
                Assert.Equal(DBNull.Value, reader[3]);
                Assert.False(reader.Read());
            }
            // The parameter "CHEMISTRY" matches the stored "Chemistry", so the comparison ignores
            // case. len() fills an int column.
            DataTable table = db.Fill(new DataTable(), "select NAME, len(NAME) as L from SUBJECT where NAME = @name", db.MakeInParam("name", "CHEMISTRY"));
            Assert.Equal(typeof(int), table.Columns["L"].DataType);
            Assert.Equal(9, table.Rows[0]["L"]);
            // MAXIMUM of built-in feature 2 comes back as the double 100.0.
            Assert.Equal(100.0, db.ExecuteScalar("select MAXIMUM from FEATURE where FEATUREID=2"));
            // ExecuteScalar takes the first value of the batch's select, and the TEMPLATE column
            // reads back as a bool.
            Assert.Equal(true, db.ExecuteScalar("insert into PAPERDESIGN (TEMPLATE) values (1) select TEMPLATE from PAPERDESIGN"));
            Assert.Equal(2, db.ExecuteNonQuery("update SUBJECT set DESCRIPTION = 'x' where SUBJECTID in (-1, @id)", db.MakeInParam("id", id)));
            // One parameter array serves a reader and then a scalar, so a parameter can be reused
            // on a second command once the first reader is closed.
            DbParameter[] again = { db.MakeInParam("id", 41) };
            db.ExecuteReader("select @id", again).Close();
            Assert.Equal(42, db.ExecuteScalar("select @id + 1", again));

            db.ExecuteProcedure("sp_drop_subject", db.MakeInParam("subjectid", id));
            Assert.Equal(0, Count(db, "Chemistry"));

            // The uncommitted insert is visible on the same helper, and rollback removes it. After
            // commit, a new instance from GetInstance sees the row.
            db.BeginTransaction();
            db.ExecuteNonQuery("insert into SUBJECT (NAME) values (@name)", db.MakeInParam("name", "Gone"));
            Assert.Equal(1, Count(db, "Gone"));
            db.RollbackTransaction();
            Assert.Equal(0, Count(db, "Gone"));
            db.BeginTransaction();
            db.ExecuteNonQuery("insert into SUBJECT (NAME) values (@name)", db.MakeInParam("name", "Kept"));
            db.CommitTransaction();
            Assert.Equal(1, Count(DBUtil.GetInstance(), "Kept"));
        }

        [Fact]
        public void J03_OracleHelperRunsOraclesFormsOnAHelperFromGetInstance()
        {
            TestDb.Fresh();
            // The using scope restores the default provider on exit, as the final SqlHelper check
            // shows.
            using (TestDb.Provider("System.Data.OracleClient"))
            {
                IDBHelper db = DBUtil.GetInstance();
                Assert.IsType<OracleHelper>(db);
                Assert.True(Math.Abs((DateTime.Parse(db.GetDBDateTime()) - DateTime.Now).TotalMinutes) < 1);

                db.ExecuteNonQuery("CREATE TABLE ITEMS (ID NUMBER, NAME VARCHAR2(50), AT DATE, FLAG NUMBER(1), AMOUNT NUMBER, DATA BLOB)");
                // MakeParameters pairs the names with the values in order. The bool goes into
                // NUMBER(1), and the byte array into the BLOB.
                db.ExecuteNonQuery("INSERT INTO ITEMS VALUES (:id, :name, :at, :flag, :amount, :data)", db.MakeParameters(
                    new[] { "id", "name", "at", "flag", "amount", "data" },
                    new object[] { 1, "pen", new DateTime(2020, 1, 2, 3, 4, 5), true, 2.5, new byte[] { 7, 8 } }));
                // A long and a decimal bind as well, and ExecuteNonQuery returns the one affected
                // row.
                Assert.Equal(1, db.ExecuteNonQuery("INSERT INTO ITEMS (ID, NAME, AMOUNT) VALUES (:id, :name, :amount)",
                    db.MakeInParam("id", 2L), db.MakeInParam("name", "ink"), db.MakeInParam("amount", 0.5m)));

                // The single-name overload of MakeParameters; PlusSign gives the concatenation
                // "pen!".
                DataTable table = db.Fill(new DataTable(), "SELECT " + db.PlusSign("NAME", "'!'") + " AS LOUD FROM ITEMS WHERE ID = :id", db.MakeParameters("id", 1));
                Assert.Equal("pen!", table.Rows[0]["LOUD"]);
                // Oracle NUMBER values come back as decimal. Row 2 has a null AT, so the IS NULL
                // branch keeps it in the result.
                DataSet set = db.Fill(new DataSet(), "SELECT ID FROM ITEMS WHERE AT < SYSDATE OR AT IS NULL ORDER BY ID", "ITEMS");
                Assert.Equal(new object[] { 1m, 2m }, set.Tables["ITEMS"].Rows.Cast<DataRow>().Select(r => r[0]));
                using (IDataReader reader = db.ExecuteReader("SELECT AT, FLAG, AMOUNT, DATA FROM ITEMS WHERE ID = :id", db.MakeInParam("id", 1)))
                {
                    Assert.True(reader.Read());
                    Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), reader[0]);
                    // The stored true reads back as 1m, and the double 2.5 reads back as 2.5m.
                    Assert.Equal(1m, reader[1]);
                    Assert.Equal(2.5m, reader[2]);
                    Assert.Equal(new byte[] { 7, 8 }, reader[3]);
                }
                // 2.5 + 0.5 gives 3.0.
                Assert.Equal(3.0, Convert.ToDouble(db.ExecuteScalar("SELECT SUM(AMOUNT) FROM ITEMS")));

                db.BeginTransaction();
                db.ExecuteNonQuery("INSERT INTO ITEMS (ID) VALUES (:id)", db.MakeInParam("id", 3));
                db.RollbackTransaction();
                db.BeginTransaction();
                db.ExecuteNonQuery("INSERT INTO ITEMS (ID) VALUES (:id)", db.MakeInParam("id", 4));
                // A reader opened and closed inside the transaction does not end it: both 4 and 5
                // are committed, while the rolled-back 3 is absent.
                db.ExecuteReader("SELECT ID FROM ITEMS").Close();
                db.ExecuteNonQuery("INSERT INTO ITEMS (ID) VALUES (:id)", db.MakeInParam("id", 5));
                db.CommitTransaction();
                Assert.Equal(new object[] { 1m, 2m, 4m, 5m }, DBUtil.GetInstance().Fill(new DataTable(), "SELECT ID FROM ITEMS ORDER BY ID").Rows.Cast<DataRow>().Select(r => r[0]));

                // A helper built directly, outside DBUtil, reads the same table and runs its own
                // transaction. Its committed row 6 brings the count seen by yet another instance
                // to 5.
                OracleHelper fresh = new OracleHelper();
                Assert.Equal(4, fresh.Fill(new DataTable(), "SELECT ID FROM ITEMS").Rows.Count);
                fresh.BeginTransaction();
                fresh.ExecuteNonQuery("INSERT INTO ITEMS (ID) VALUES (:id)", fresh.MakeInParam("id", 6));
                fresh.CommitTransaction();
                using (IDataReader reader = new OracleHelper().ExecuteReader("SELECT COUNT(*) FROM ITEMS"))
                {
                    Assert.True(reader.Read());
                    Assert.Equal(5, Convert.ToInt32(reader[0]));
                }
            }
            Assert.IsType<SqlHelper>(DBUtil.GetInstance());
        }
    }
}
