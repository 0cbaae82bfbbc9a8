using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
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

            int id = Convert.ToInt32(db.ExecuteScalar("insert into SUBJECT (NAME,Created) values (@Name,@when)SELECT @@IDENTITY",
                db.MakeInParam("name", "Chemistry"), db.MakeInParam("WHEN", new DateTime(2021, 2, 3, 4, 5, 6, 7))));
            Assert.Equal(1, id);
            using (IDataReader reader = db.ExecuteReader("select SUBJECTID,[NAME],Created,DESCRIPTION from SUBJECT where SUBJECTID=@id", db.MakeInParam("id", id)))
            {
                Assert.True(reader.Read());
                Assert.Equal(id, reader[0]);
                Assert.Equal("Chemistry", reader["name"]);
                Assert.Equal(new DateTime(2021, 2, 3, 4, 5, 6, 7), reader[2]);
                Assert.Equal(DBNull.Value, reader[3]);
                Assert.False(reader.Read());
            }
            DataTable table = db.Fill(new DataTable(), "select NAME, len(NAME) as L from SUBJECT where NAME = @name", db.MakeInParam("name", "CHEMISTRY"));
            Assert.Equal(typeof(int), table.Columns["L"].DataType);
            Assert.Equal(9, table.Rows[0]["L"]);
            Assert.Equal(2, db.ExecuteNonQuery("update SUBJECT set DESCRIPTION = 'x' where SUBJECTID in (-1, @id)", db.MakeInParam("id", id)));

            db.ExecuteProcedure("sp_drop_subject", db.MakeInParam("subjectid", id));
            Assert.Equal(0, Count(db, "Chemistry"));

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
        public void SqlHelperReportsSqlServersErrors()
        {
            TestDb.Fresh();
            IDBHelper db = DBUtil.GetInstance();
            Assert.Equal(137, Assert.Throws<SqlException>(() => db.ExecuteScalar("select count(*) from SUBJECT where NAME = @missing")).Number);
            Assert.Equal(2812, Assert.Throws<SqlException>(() => db.ExecuteProcedure("sp_none")).Number);
            Assert.Equal(201, Assert.Throws<SqlException>(() => db.ExecuteProcedure("sp_drop_subject")).Number);
            Assert.Throws<SqlException>(() => db.ExecuteNonQuery("insert into SUBJECT (DESCRIPTION) values ('no name')"));
            Assert.Equal(1, Convert.ToInt32(db.ExecuteScalar("select count(*) from SUBJECT")));
        }
    }
}
