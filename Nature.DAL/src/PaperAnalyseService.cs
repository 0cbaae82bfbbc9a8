/*
 * Read-only lookups for analysing a paper and its test. Each static method asks DBUtil.GetInstance
 * for the helper, runs one query and copies columns onto model objects. List methods fill a
 * DataTable and return an empty list when nothing matches. Single-record methods read only the
 * first row through a reader and return null when there is none. GetFeaturebyProblemids turns
 * per-feature rows into one record per problem.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Nature.DAL.Util;
using Nature.Model;
using System.Data.Common;

namespace Nature.DAL
{
    public class PaperAnalyseService
    {   


        /// <summary>
        /// 通过testArrangID取得所有的作答学生list
        /// </summary>
        public static List<TestStudent> GetAnswerCount(int testArrangeid)
        {
            // The inner join drops any teststudent row whose studentuserid has no userinfo row, so
            // the list can be shorter than the matching rows in teststudent.
            string strSql = "select ts.testArrangeid,ts.studentuserid,ts.paperid,uf.name,uf.chinesename from teststudent ts inner join userinfo uf on uf.userid=ts.studentuserid where testarrangeid=@testarrangeid";
            List<TestStudent> list = new List<TestStudent>();
            IDBHelper helper = DBUtil.GetInstance();
           
            DataTable dt = new DataTable();
            helper.Fill(dt, strSql, helper.MakeInParam("testArrangeid",testArrangeid));
            foreach (DataRow row in dt.Rows)
            {
                TestStudent student = new TestStudent();
                // Convert.ToInt32 throws on a NULL column, so paperid, studentuserid and
                // testArrangeid must be set; a NULL name or chinesename becomes an empty string.
                student.PaperID = Convert.ToInt32(row["paperid"]);
                student.StudentUserID = Convert.ToInt32(row["studentuserid"]);
                student.TestArrangeID = Convert.ToInt32(row["testArrangeid"]);
                student.UserName = Convert.ToString(row["name"]);
                student.ChineseName = Convert.ToString(row["chinesename"]);
                list.Add(student);
            }
            return list;

        }

        /// <summary>
        /// 通过paperid取得弱点题对应的students
        /// </summary>
        public static List<Answersheet> GetAnswerNumberCout(int paperid)
        {
            // Every answer sheet of the paper is returned, one entry per row; StudentName is not
            // filled here, unlike in GetAnswer.
            string strSql="select * from answersheet where paperid=@paperid ";
            List<Answersheet> list=new List<Answersheet> ();
            IDBHelper helper=DBUtil .GetInstance (); 
            DataTable  dt=new DataTable  ();
            helper.Fill(dt, strSql, helper.MakeInParam("paperid",paperid));
            foreach (DataRow  row in dt.Rows )
            {
                Answersheet asheet = new Answersheet();
                asheet.PaperID = Convert.ToInt32(row["paperid"]);
                asheet.StudentId = Convert.ToString(row["studentid"]);
                asheet.Results= Convert.ToString (row["Results"]);
                list.Add(asheet);
            }
            return list;

        }

        /// <summary>
        /// 通过stuname取得相应学生的答案
        /// </summary>           
        public static Answersheet GetAnswer(int paperid,string stuName)
        {
            // stuName is compared with the studentid column; when several rows match, only the
            // first one read is returned.
            string sqlstr = "select * from answersheet where paperid=@paperid and studentid=@studentid";
            IDBHelper helper = DBUtil.GetInstance();
            DbParameter[] param = {helper.MakeInParam("paperid",paperid),
                helper.MakeInParam("studentid",stuName)};
            using (IDataReader reader = helper.ExecuteReader(sqlstr,param))
            {
                if (reader.Read())
                {
                    Answersheet answersheet = new Answersheet();
                    answersheet.PaperID =Convert.ToInt32 (reader["paperid"]);
                    answersheet.StudentId = Convert.ToString(reader["studentid"]);
                    answersheet.Results = Convert.ToString(reader["Results"]);
                    answersheet.StudentName = Convert.ToString(reader["studentname"]);
                    reader.Close();
                    reader.Dispose();
                    return answersheet;
                }
                reader.Close();
                reader.Dispose();
                return null;

            }
        }


        /// <summary>
        /// 通过problemid取得对应的类名
        /// </summary>
        /// <returns>类名一级目录</returns>
        public static CONTENT GetContentName(int problemid)
        {
            // Only level 0 contents are joined; with no ORDER BY, a problem linked to several of
            // them yields whichever row the database returns first.
            string sqlstr = "select * from problemscontents pc inner join content ct on pc.contentid=ct.contentid and ct.level=0  where pc.problemid=@problemid";
            IDBHelper helper = DBUtil.GetInstance();
            using (IDataReader reader = helper.ExecuteReader(sqlstr, helper.MakeInParam("problemid", problemid)))
            {
                if (reader.Read())
                {
                    CONTENT content = new CONTENT();
                    content.ContentID = Convert.ToInt32(reader["contentid"]);
                    content.Name = Convert.ToString(reader["NAME"]);
                    reader.Close();
                    reader.Dispose();
                    return content;
                }
                reader.Close();
                reader.Dispose();
                return null;

            }

        }

        public static USERINFO GetUserName(string name)
        {
            // Only Name and ChineseName are copied into the returned USERINFO, taken from the
            // first row matching the login name, or null when none does.
            string sqlstr = "select * from userinfo where name=@name";
            IDBHelper helper = DBUtil.GetInstance();
            using (IDataReader reader = helper.ExecuteReader(sqlstr, helper.MakeInParam ("name", name)))
            {
                if (reader.Read())
                {   
                    USERINFO userinfo = new USERINFO();
                    userinfo.Name =Convert .ToString ( reader ["name"]);
                    userinfo.ChineseName = Convert.ToString(reader["chinesename"]);
                    reader.Close();
                    reader.Dispose();
                    return userinfo;
                }
                reader.Close();
                reader.Dispose();
                return null;
            }


        }

        public static List<PROBLEMSFEATURES> GetFeaturebyProblemids(string problemids)
        {
            List<string> ids = new List<string>();
            // Input is a comma-separated id list; for example "12, x,7" yields 12 and 7 and drops
            // the part x, while a null input is read as an empty string.
            foreach (string part in (problemids ?? "").Split(','))
            {
                int pid;
                if (int.TryParse(part.Trim(), out pid))
                    ids.Add(pid.ToString());
            }
            // The max(case ...) pairs pivot each problem's rows into one: rows (5, feature 3,
            // '0.4') and (5, feature 4, '0.7') group into PROBLEMID 5 with difficulty 0.4 and
            // division 0.7, and features other than 3 and 4 are ignored.
            string strSql = "select PROBLEMID,difficulty=max(case when FEATUREID=3 then VALUE end),division=max(case when FEATUREID=4 then VALUE end)";
                   strSql +="from PROBLEMSFEATURES ";
                   // Only integers that passed TryParse are joined into the IN list; with none, it
                   // matches nothing.
                   strSql +="where PROBLEMID in("+(ids.Count > 0 ? string.Join(",", ids.ToArray()) : DALUtil.NoIDs)+")"; 
                   strSql+="group by PROBLEMID ";

            List<PROBLEMSFEATURES> list = new List <PROBLEMSFEATURES>();
            IDBHelper helper=DBUtil.GetInstance ();
            DataTable  dt=new  DataTable ();
            // No parameters are passed because the id list is already written into the SQL text.
            helper.Fill(dt, strSql);
            foreach (DataRow  row in dt.Rows)
            {
                PROBLEMSFEATURES proFeatures=new PROBLEMSFEATURES ();
                proFeatures.ProblemID =Convert .ToInt32 (row ["PROBLEMID"]);
                // difficulty and division are parsed from their text with float.Parse, so the text
                // must be a number the current culture accepts; a missing one reads as 0.
                proFeatures.Difficulty = float.Parse(DBUtil.DB2Value(row["difficulty"], 0).ToString());
                proFeatures.Division =float.Parse(DBUtil.DB2Value(row["division"], 0).ToString());
                list.Add(proFeatures);
            }
            return list;
        }

        


        
    }
}
