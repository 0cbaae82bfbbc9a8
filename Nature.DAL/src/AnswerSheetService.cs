/*
 * Reads, inserts, updates and deletes rows of the answer-sheet table, where a sheet is identified
 * by the pair of paper id and student id. Each method gets a helper from DBUtil.GetInstance,
 * builds named parameters with MakeInParam and runs one SQL statement. AddAnswerSheet creates the
 * row with default scoring values and returns its identity, ModifyAnswerSheet later writes the
 * scoring fields for the same pair, and GetAnswerSheet maps the row back to an Answersheet. No
 * state is kept between calls.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using System.Data.Common;
using Nature.Model;
using Nature.DAL.Util;

namespace Nature.DAL
{
    ///<summary>
    /// 功能介绍：答卷得类 位对答卷表的操作提供方法
    ///</summary>
    public class AnswerSheetService
    {
        /// <summary>
        /// 功能介绍：获取指定paperid，studentid的答卷
        /// </summary>
        public static Answersheet GetAnswerSheet(int paperid, string studentid)
        {
            string commandText="select * from answersheet where paperid=@paperid and studentid=@studentid";
            
            IDBHelper helper = DBUtil.GetInstance();

            DbParameter[] dbParams = {helper.MakeInParam("paperid",paperid),
                                      helper.MakeInParam("studentid",studentid)};
            
            IDataReader reader = helper.ExecuteReader(commandText, dbParams);
            try
            {
                // Only the first matching row is read; when the pair has no sheet the method
                // returns null rather than throwing.
                if (reader.Read())
                {
                    Answersheet sheet = new Answersheet();

                    // Every column but Notes is converted directly, so those columns must hold
                    // values; Notes goes through DB2Value with an empty-string default, so a null
                    // note becomes "".
                    sheet.PaperID = Convert.ToInt32(reader["paperid"]);
                    sheet.StudentId = Convert.ToString(reader["studentid"]);
                    sheet.Results = Convert.ToString(reader["Results"]);
                    sheet.StudentName = Convert.ToString(reader["studentname"]);
                    sheet.Scored = Convert.ToBoolean(reader["scored"]);
                    sheet.Score = Convert.ToDouble(reader["Score"]);
                    sheet.Passed = Convert.ToBoolean(reader["Passed"]);
                    sheet.Notes = DBUtil.DB2Value(reader["Notes"], "").ToString();

                    reader.Close();
                    reader.Dispose();

                    return sheet;
                }

                reader.Close();
                reader.Dispose();

                return null;
            }
            finally
            {
                // Runs on every exit, including an exception thrown by one of the conversions
                // above, so the reader is released on that path too.
                if (reader != null) reader.Dispose();
            }
        }

        /// <summary>
        /// 功能介绍：增加答卷，返回值为答卷id
        /// </summary>
        public static int AddAnswerSheet(Answersheet answersheet)
        {
            // Only student id, paper id, name and results come from the argument; the row starts
            // valid, unscored and not passed, with score 0, no notes and both timestamps set to
            // the server time, and the trailing select @@IDENTITY makes the batch yield the new
            // key.
            string commandText = "INSERT INTO [ANSWERSHEET]([STUDENTID], [PAPERID], [STUDENTNAME], [DATESUBMITTED], [RESULTS], [VALID], [SCORE], [SCORED], [PASSED], [NOTES], [LASTUPDATED])" + "VALUES(@STUDENTID, @PAPERID, @STUDENTNAME, getdate(), @RESULTS, 1, 0, 0, 0, null, getdate()) select @@IDENTITY";

            IDBHelper helper = DBUtil.GetInstance();

            DbParameter[] dbParams = { helper.MakeInParam("STUDENTID", answersheet.StudentId),
                                       helper.MakeInParam("PAPERID", answersheet.PaperID),
                                       helper.MakeInParam("STUDENTNAME", answersheet.StudentName),
                                       helper.MakeInParam("RESULTS", answersheet.Results)
            };

            // The new sheet's ID.
            int newid = Convert.ToInt32(helper.ExecuteScalar(commandText, dbParams));
            return newid;
        }

        /// <summary>
        /// 功能介绍：修改答卷
        /// </summary>
        public static bool ModifyAnswerSheet(Answersheet sheet)
        {
            // The row is found by paper id and student id, not by a sheet id, and the submit time
            // is reset to now on every update along with the scoring fields.
            string commandText = "update ANSWERSHEET " +
                                 "set DATESUBMITTED=getdate()," +
                                 "RESULTS=@RESULTS," +
                                 "SCORE=@SCORE," +
                                 "SCORED=@SCORED," +
                                 "PASSED=@PASSED," +
                                 "NOTES = @NOTES,LASTUPDATED=getdate() " +
                                 "where PAPERID=@PAPERID AND STUDENTID=@STUDENTID";

            IDBHelper helper = DBUtil.GetInstance();

            // Notes passes through DBUtil.GetNullEmpty before it is bound, while the other values
            // are bound as they are.
            DbParameter[] dbParams={helper.MakeInParam("STUDENTID",sheet.StudentId), 
                                      helper.MakeInParam("PAPERID",sheet.PaperID),
                                      helper.MakeInParam("STUDENTNAME",sheet.StudentName),
                                      helper.MakeInParam("RESULTS",sheet.Results),
                                      helper.MakeInParam("SCORE",sheet.Score),
                                      helper.MakeInParam("SCORED",sheet.Scored),
                                      helper.MakeInParam("PASSED",sheet.Passed),
                                      helper.MakeInParam("NOTES",DBUtil.GetNullEmpty(sheet.Notes))
                                   };

            int result = helper.ExecuteNonQuery(commandText, dbParams);

            // True when at least one row matched the pair; false, with nothing changed, when no
            // sheet exists for it.
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 功能介绍：删除答卷
        /// </summary>
        public static bool DeleteAnswerSheet(int paperID, string studentID)
        {
            string commandText = "delete from AnswerSheet where PaperID=@paperid and StudentID=@studentid";

            IDBHelper helper = DBUtil.GetInstance();

            int result = helper.ExecuteNonQuery(commandText,
                   helper.MakeInParam("paperid", paperID),
                   helper.MakeInParam("studentid", studentID));

            // A missing sheet gives false; every row matching the pair is deleted and the method
            // then returns true.
            if (result > 0)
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
