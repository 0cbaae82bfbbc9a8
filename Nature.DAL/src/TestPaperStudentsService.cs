/*
 * Reads and writes the teststudent table, which links students to a test arrangement and a paper.
 * It joins that table with userinfo, groupuser and the role tables to list enrolled students, list
 * candidates not yet enrolled, and report seat positions and counts. Every method is static, gets
 * its helper from DBUtil.GetInstance, binds values through MakeInParam, and maps each result row
 * into a UserStudentsInfo, USERINFO or TestStudent object. The candidate queries return a total
 * count together with one page, and they page by userid rather than by row number. Seats work as a
 * cycle: UpdateStudentPosition sets or clears positions, and GetStudentCount counts the rows whose
 * position is still empty or null.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Data.SqlClient;
using System.Collections.Generic;
using Nature.DAL.Util;
using Nature.Model;

namespace Nature.DAL
{
    /// <summary>
    /// Holds no fields, so the methods share no state and can be called in any order.
    /// </summary>
    public class TestPaperStudentsService
    {
        /// <summary>
        /// 获取指定考试安排的学生集合
        /// </summary>
        /// <param name="TestArrangeId"></param>
        /// <returns></returns>
        public static List<UserStudentsInfo> GetArrangeStudents(int TestArrangeId)
        {
            // userinfo.* comes first, so the mapping below reads by position: 0 user id, 1 course
            // id, 2 name, 5 Chinese name, 6 last update, 7 user code, and 12, the first column
            // after userinfo's twelve, is teststudent.position. Adding or reordering userinfo
            // columns shifts every one of these indexes.
            string sql = "select userinfo.*,teststudent.position from teststudent inner join userinfo on teststudent.studentuserid=userinfo.userid "
                           + " where testarrangeid=@testarrangeid";
            List<UserStudentsInfo> Studentslist = new List<UserStudentsInfo>();
            DataTable dt = new DataTable();
            IDBHelper dbhelp = DBUtil.GetInstance();
            DbParameter[] para =
            {
               dbhelp.MakeInParam("testarrangeid", TestArrangeId),//第一个参数
             };
            dbhelp.Fill(dt, sql, para);
            foreach (DataRow dr in dt.Rows)
            {
                UserStudentsInfo Studentsinfo = new UserStudentsInfo();
                Studentsinfo.USERID = Convert.ToInt32(dr[0]);
                // COURSEID is passed through DB2Value with 0 as the fallback value.
                Studentsinfo.COURSEID = Convert.ToInt32(DBUtil.DB2Value(dr[1], 0));
                Studentsinfo.NAME = dr[2].ToString();
                Studentsinfo.CHINESENAME = dr[5].ToString();
                // The column's text form is parsed, so column 6 must hold a value
                // Convert.ToDateTime can read.
                Studentsinfo.LASTUPDATED = Convert.ToDateTime(dr[6].ToString());
                Studentsinfo.UserCode = dr[7].ToString();
                // Created is looked up by name rather than index, with DateTime.Now handed to
                // DB2Value as the fallback.
                Studentsinfo.Created = Convert.ToDateTime(DBUtil.DB2Value(dr["created"], DateTime.Now));
                // Position is given an empty-string fallback, so the property is set to text for
                // every row.
                Studentsinfo.Position = DBUtil.DB2Value(dr[12], "").ToString();
                Studentslist.Add(Studentsinfo);
            }
            return Studentslist;
        }

        /// <summary>
        /// 获取已添加的考生的集合
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static List<UserStudentsInfo> GetAddStudentlimitList(string groupid, int paperid)
        {
            // Keeps only users who are both on a teststudent row for the paper and members of the
            // group. The IN subqueries list each user once, even when the user has several
            // teststudent or groupuser rows.
            string sql = "select u.userid,u.name,u.chinesename from userinfo u where userid in (select studentuserid from teststudent where paperid=@paperid) and userid in (select userid from groupuser where groupid=@groupid)";
            List<UserStudentsInfo> Studentslist = new List<UserStudentsInfo>();
            DataTable dt = new DataTable();
            IDBHelper dbhelp = DBUtil.GetInstance();
            DbParameter[] para =
            {
               dbhelp.MakeInParam("groupid",groupid),//第一个参数
                dbhelp.MakeInParam("paperid",paperid)
             };
            dbhelp.Fill(dt, sql, para);
            foreach (DataRow dr in dt.Rows)
            {
                UserStudentsInfo Studentsinfo = new UserStudentsInfo();
                Studentsinfo.USERID = Convert.ToInt32(dr["userid"]);
                Studentsinfo.NAME = dr["name"].ToString();
                Studentsinfo.CHINESENAME = dr["chinesename"].ToString();
                Studentslist.Add(Studentsinfo);
            }
            return Studentslist;

        }


        /// <summary>
        /// 获取未添加的考生的集合
        /// </summary>
        /// <param name="paperid"></param>
        /// <param name="start"></param>
        /// <param name="limit"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<USERINFO> GetAddStudentListByPaperID(int paperid, int start, int limit, out int count)
        {
            // Candidates are the union of users who hold right 71 directly through userrole and
            // users who hold it through a group's role. UNION merges users found both ways. The
            // outer filter drops anyone already on a teststudent row for this paper. The count
            // covers the whole filtered set, not just one page.
            string sql = @"select count(userid) from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
where userid not in(select studentuserid from teststudent where paperid=@paperid)";
            // The out parameter must be assigned before the method returns, and the scalar query
            // result then overwrites it.
            count = 0;
            IDBHelper dbhelp = DBUtil.GetInstance();
            count = (int)dbhelp.ExecuteScalar(sql, dbhelp.MakeInParam("paperid", paperid));

            // Keyset paging: the inner query takes the first start candidates ordered by userid,
            // and their max becomes a lower bound. The outer top limit then returns the next ids
            // above that bound. For start=20 and limit=10, if the 20th id is 57, the page holds up
            // to 10 ids greater than 57. With start=0, top 0 yields no row, so max is null and
            // isnull turns the bound into 0.
            sql = @"select top " +limit+ @" userid,name,chinesename from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
where userid not in(select studentuserid from teststudent where paperid=@paperid)
" + @" and userid > isnull((
select max(userid) from
(select top " + start + @" userid from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
where userid not in(select studentuserid from teststudent where paperid=@paperid
)
order by userid
) as preUsers
) ,0)";

            // Appended right after the closing parenthesis of isnull, so the page is ordered by
            // userid. This is the same order the bound was taken in, which is what makes TOP pick
            // the next ids rather than any limit rows.
            sql += @"order by Userid";
            DataTable dt = new DataTable();
            // The page query uses @paperid in two places, so it gets its own paperid parameter.
            dbhelp.Fill(dt, sql, dbhelp.MakeInParam("paperid", paperid));
            List<USERINFO> Studentslist = new List<USERINFO>();
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO Studentsinfo = new USERINFO();
                Studentsinfo.UserID = Convert.ToInt32(dr["UserID"]);
                Studentsinfo.Name = dr["Name"].ToString();
                // ChineseName falls back to an empty string through DB2Value, while Name is read
                // with ToString directly.
                Studentsinfo.ChineseName = Convert.ToString(DBUtil.DB2Value(dr["ChineseName"], ""));
                Studentslist.Add(Studentsinfo);
            }
            return Studentslist;

        }


        /// <summary>
        /// 按班级获取未添加的考生的集合
        /// </summary>
        /// <param name="paperid"></param>
        /// <param name="groupid"></param>
        /// <param name="start"></param>
        /// <param name="limit"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<USERINFO> GetAddStudentListByPaperID(int paperid,int groupid, int start, int limit, out int count)
        {
            // Uses the same candidate union as the first paging overload, joined with GroupUser to
            // keep only members of groupid. groupid is bound as an int here, whereas
            // GetAddStudentlimitList binds it as a string.
            string sql = @"select count(Users.userid) from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
 inner join GroupUser gu on Users.UserID=gu.UserID 
where gu.groupID=@groupid and Users.userid not in(select studentuserid from teststudent where paperid=@paperid)";
            count = 0;
            IDBHelper dbhelp = DBUtil.GetInstance();
            count = (int)dbhelp.ExecuteScalar(sql, dbhelp.MakeInParam("paperid", paperid),dbhelp.MakeInParam("groupid",groupid));

           // Paging works as in the first overload. The nested preUsers query repeats the group
           // join, under alias gu1, and the same paper filter, so the bound is taken from the same
           // filtered, ordered set that the page is drawn from.
           sql = @"select top " + limit + @" Users.userid,Users.name,Users.chinesename from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
 inner join GroupUser gu on Users.UserID=gu.UserID 
where gu.groupID=@groupid and Users.userid not in(select studentuserid from teststudent where paperid=@paperid)
" + @" and Users.userid > isnull((
select max(userid) from
(select top " + start + @" Users.userid from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
 inner join GroupUser gu1 on Users.UserID=gu1.UserID 
where gu1.groupID=@groupid and Users.userid not in(select studentuserid from teststudent where paperid=@paperid
)
order by Users.userid
) as preUsers
) ,0)";

            sql += @"order by Users.Userid";
            DataTable dt = new DataTable();
            // Both parameters are bound again for the page query, which refers to @paperid and
            // @groupid in its outer filter and in its bound subquery.
            dbhelp.Fill(dt, sql, dbhelp.MakeInParam("paperid", paperid), dbhelp.MakeInParam("groupid", groupid));
            List<USERINFO> Studentslist = new List<USERINFO>();
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO Studentsinfo = new USERINFO();
                Studentsinfo.UserID = Convert.ToInt32(dr["UserID"]);
                Studentsinfo.Name = dr["Name"].ToString();
                Studentsinfo.ChineseName = Convert.ToString(DBUtil.DB2Value(dr["ChineseName"], ""));
                Studentslist.Add(Studentsinfo);
            }
            return Studentslist;
        }

        /// <summary>
        /// 按班级获取已添加的考生的集合
        /// </summary>
        /// <param name="paperid"></param>
        /// <param name="groupids"></param>
        /// <returns></returns>
        public static List<USERINFO> GetAddStudentListByPaperID(int paperid, string groupids)
        {
            IDBHelper dbhelp = DBUtil.GetInstance();
            // groupids is a comma-separated list. A null value becomes empty, and the empty pieces
            // left by doubled or trailing commas are dropped.
            string[] ids = (groupids ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<DbParameter> paras = new List<DbParameter>();
            paras.Add(dbhelp.MakeInParam("paperid", paperid));
            List<string> names = new List<string>();
            // Each id gets its own generated parameter name, so only names enter the SQL text.
            // Example: "3, 5,,7" yields @groupid0 to @groupid2, bound to "3", "5" and "7" after
            // Trim, and the clause becomes in(@groupid0,@groupid1,@groupid2).
            for (int i = 0; i < ids.Length; i++)
            {
                names.Add("@groupid" + i);
                paras.Add(dbhelp.MakeInParam("groupid" + i, ids[i].Trim()));
            }
            // With no ids the clause reads in(null), which no groupid equals, so the query stays
            // valid and the method returns an empty list.
            string inList = names.Count > 0 ? string.Join(",", names) : "null";
            // A user qualifies once enrolled on the paper and in any listed group; the IN
            // subqueries keep each user to one row.
            string sql = @"select u.userid,u.name,u.chinesename from userinfo u where userid in (select studentuserid from teststudent where paperid=@paperid) and userid in (select userid from groupuser where groupid in(" + inList + "))";
            DataTable dt = new DataTable();
            dbhelp.Fill(dt, sql, paras.ToArray());
            List<USERINFO> Studentslist = new List<USERINFO>();
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO Studentsinfo = new USERINFO();
                Studentsinfo.UserID = Convert.ToInt32(dr["UserID"]);
                Studentsinfo.Name = dr["Name"].ToString();
                Studentsinfo.ChineseName = Convert.ToString(DBUtil.DB2Value(dr["ChineseName"], ""));
                Studentslist.Add(Studentsinfo);
            }
            return Studentslist;
        }

        /// <summary>
        /// 按搜索获取未添加的考生的集合
        /// </summary>
        /// <param name="paperid"></param>
        /// <param name="searchStr"></param>
        /// <param name="start"></param>
        /// <param name="limit"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<USERINFO> GetAddStudentListByPaperID(int paperid, string searchStr, int start, int limit, out int count)
        {
            // A null search becomes empty. '%' + '' + '%' matches any non-null text, so an empty
            // search behaves like no name filter.
            string search = searchStr ?? "";
            // The LIKE test on name or ChineseName appears in the count, in the page and in the
            // bound subquery. All three must stay in step, or the count and the pages will
            // disagree.
            string sql = @"select count(userid) from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
where ([name] like '%' + @search + '%' or [ChineseName] like '%' + @search + '%' ) and userid not in(select studentuserid from teststudent where paperid=@paperid)";
            count = 0;
            IDBHelper dbhelp = DBUtil.GetInstance();
            count = (int)dbhelp.ExecuteScalar(sql, dbhelp.MakeInParam("paperid", paperid), dbhelp.MakeInParam("search", search));

            // Builds the page exactly as the first paging overload does, adding the search
            // condition to the outer filter and to the bound subquery.
            sql = @"select top " + limit + @" userid,name,chinesename from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
where ([name] like '%' + @search + '%' or [ChineseName] like '%' + @search + '%' ) and userid not in(select studentuserid from teststudent where paperid=@paperid)
" + @" and userid > isnull((
select max(userid) from
(select top " + start + @" userid from 
(
select distinct u.userid,u.name,u.chinesename from userinfo u inner join userrole ur on u.userid=ur.userid
 inner join rolesrights rr on rr.roleid=ur.roleid where rr.rightid=71 
union
 select distinct u1.userid,u1.name,u1.chinesename from userinfo u1 inner join groupuser gu on gu.userid=u1.userid
 inner join grouprole gr on gr.groupid=gu.groupid inner join rolesrights rr2 on gr.roleid=rr2.roleid
 where rr2.rightid=71 
) as Users 
where ([name] like '%' + @search + '%' or [ChineseName] like '%' + @search + '%' ) and userid not in(select studentuserid from teststudent where paperid=@paperid
)
order by userid
) as preUsers
) ,0)";

            sql += @"order by Userid";
            DataTable dt = new DataTable();
            // The search text is bound as a parameter, so wildcard characters typed by the user
            // act as LIKE patterns.
            dbhelp.Fill(dt, sql, dbhelp.MakeInParam("paperid", paperid), dbhelp.MakeInParam("search", search));
            List<USERINFO> Studentslist = new List<USERINFO>();
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO Studentsinfo = new USERINFO();
                Studentsinfo.UserID = Convert.ToInt32(dr["UserID"]);
                Studentsinfo.Name = dr["Name"].ToString();
                Studentsinfo.ChineseName = Convert.ToString(DBUtil.DB2Value(dr["ChineseName"], ""));
                Studentslist.Add(Studentsinfo);
            }
            return Studentslist;

        }


        /// <summary>
        /// 获取已添加的考生的集合
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static List<UserStudentsInfo> GetAddAllStudenlimittList(int paperid)
        {
            // Lists every user enrolled on the paper in any arrangement. The IN subquery returns
            // each user once, even when the user sits in several arrangements.
            string sql = "select u.userid,u.name,u.chinesename from userinfo u where userid in (select studentuserid from teststudent where paperid=@paperid)";
            List<UserStudentsInfo> Studentslist = new List<UserStudentsInfo>();
            DataTable dt = new DataTable();
            IDBHelper dbhelp = DBUtil.GetInstance();
            DbParameter[] para =
            {
                dbhelp.MakeInParam("paperid",paperid)
             };
            dbhelp.Fill(dt, sql, para);
            foreach (DataRow dr in dt.Rows)
            {
                UserStudentsInfo Studentsinfo = new UserStudentsInfo();
                Studentsinfo.USERID = Convert.ToInt32(dr["userid"]);
                Studentsinfo.NAME = dr["name"].ToString();
                Studentsinfo.CHINESENAME = dr["chinesename"].ToString();
                Studentslist.Add(Studentsinfo);
            }
            return Studentslist;

        }

        /// <summary>
        /// 获取已登录学生或已参加的人员信息
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static List<UserStudentsInfo> GetLoginOrTrueStudent(int userid, int paperid)
        {
            // Built as nested left joins starting from the one user, so that user is returned even
            // without a group or an arrangement. There is one row per group membership times
            // matching teststudent row. The column order is name, chinesename, userid, groupid,
            // groupname, testarrangeid, testarrangename, and the index reads below depend on it.
            string sql = "select test.*,testarrange.testarrangename from ";
            sql += "(select uc.*,teststudent.testarrangeid from ";
            sql += "(select ug.*,ginfo.name as groupname from ";
            sql += "(select u.name, u.chinesename,u.userid,g.groupid from userinfo u left join groupuser g on u.userid=g.userid where u.userid=@userid) ug left join ";
            sql += "groupinfo ginfo on ug.groupid=ginfo.groupid) uc left join teststudent on ";
            sql += "uc.userid=teststudent.studentuserid and teststudent.paperid=@paperid) test left join testarrange on ";
            sql += "test.testarrangeid=testarrange.testarrangeid";
            IDBHelper dbhelp = DBUtil.GetInstance();
            DbParameter[] para =
            {
                dbhelp.MakeInParam("userid",userid),
                dbhelp.MakeInParam("paperid",paperid)
            };
            List<UserStudentsInfo> Studentslist = new List<UserStudentsInfo>();
            DataTable dt = new DataTable();
            dbhelp.Fill(dt, sql, para);
            foreach (DataRow dr in dt.Rows)
            {
                UserStudentsInfo Studentsinfo = new UserStudentsInfo();
                Studentsinfo.NAME = dr[0].ToString();
                Studentsinfo.CHINESENAME = dr[1].ToString();
                Studentsinfo.USERID = Convert.ToInt32(dr[2]);
                // Index 4 is groupname; index 3, groupid, is not copied.
                Studentsinfo.Groupname = dr[4].ToString();
                // testarrangeid is null when the user has no teststudent row for the paper, and it
                // passes through DB2Null before the conversion.
                Studentsinfo.TestarrangeId = Convert.ToInt32(DBUtil.DB2Null(dr[5]));
                Studentsinfo.TestArrangeAame = dr[6].ToString();
                Studentslist.Add(Studentsinfo);
            }
            return Studentslist;

        }

        /// <summary>
        /// 根据试卷id查询信息
        /// </summary>
        /// <param name="paperid"></param>
        /// <returns></returns>
        public static List<TestStudent> GetTestStudentInfo(int paperid)
        {
            // The select list is named, so positions 0 to 2 below follow it rather than the table
            // layout. There is one TestStudent per teststudent row for the paper.
            string sql = @"select testArrangeid,studentuserid,paperid from teststudent where paperid=@paperid";
            IDBHelper dbhelp = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbhelp.Fill(dt, sql, dbhelp.MakeInParam("paperid", paperid));
            List<TestStudent> list = new List<TestStudent>();
            foreach (DataRow dr in dt.Rows)
            {
                TestStudent ts = new TestStudent();
                ts.TestArrangeID = Convert.ToInt32(dr[0]);
                ts.StudentUserID = Convert.ToInt32(dr[1]);
                ts.PaperID = Convert.ToInt32(dr[2]);
                list.Add(ts);
            }
            return list;
        }

        /// <summary>
        ///  检测数据库是否含有相同考生信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static List<USERINFO> IsExist(string name)
        {
            // The same text is bound twice so that it matches either column. Every matching user
            // is returned, and an empty list means no match.
            string sql = @"select userid,name,chinesename from userinfo where name=@name or chinesename=@chinesename";
            List<USERINFO> uList = new List<USERINFO>();
            IDBHelper dbhelp = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            DbParameter[] para =
            {
                dbhelp.MakeInParam("name",name),
                dbhelp.MakeInParam("chinesename",name)
            };
            dbhelp.Fill(dt, sql, para);
            foreach (DataRow dr in dt.Rows)
            {
                USERINFO u = new USERINFO();
                u.UserID = Convert.ToInt32(dr[0]);
                u.Name = dr[1].ToString();
                u.ChineseName = dr[2].ToString();
                uList.Add(u);
            }
            return uList;
        }


        //插入考生信息sql
        //处理考生导入中的安排考试信息
        public static bool InsertToTestStudent(int TestArrangeID, int StudentUserID, int PaperID)
        {
            // Position is not in the column list, so a new row starts with whatever default the
            // table gives that column.
            string sql = @"insert into teststudent(TestArrangeID,StudentUserID,PaperID) values(@TestArrangeID,@StudentUserID,@PaperID)";

            IDBHelper dbhelp = DBUtil.GetInstance();
            DbParameter[] para =
            {
                 dbhelp.MakeInParam("TestArrangeID", TestArrangeID),
                 dbhelp.MakeInParam("StudentUserID", StudentUserID),
                 dbhelp.MakeInParam("PaperID",PaperID)
             };

            // True only when the insert affected at least one row.
            int row = dbhelp.ExecuteNonQuery(sql, para);
            if (row > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除对应考生信息
        /// </summary>
        /// <param name="testArrangeID"></param>
        /// <param name="delIDs"></param>
        /// <returns></returns>
        public static bool DeleteStudent(int testArrangeID, int delIDs)
        {
            // Removes the row for one student in one arrangement; rows for that student in other
            // arrangements stay. Returns false when nothing matched.
            string sql = @"delete teststudent where testarrangeid=@testarrangeid and studentuserid=@studentuserid";
            IDBHelper dbhelp = DBUtil.GetInstance();
            DbParameter[] para = 
            {
              dbhelp.MakeInParam("testarrangeid", testArrangeID),
              dbhelp.MakeInParam("studentuserid", delIDs)
           };

            int row = dbhelp.ExecuteNonQuery(sql, para);
            if (row > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 获取未分配座位考生数
        /// </summary>
        /// <param name="TestArrangeid"></param>
        /// <returns></returns>
        public static int GetStudentCount(int TestArrangeid)
        {
            // A seat counts as unassigned when position is an empty string or null. count(*)
            // always returns a row, so the zero fallback below only covers a reader that yields no
            // row.
            string sql = @"select count(*) as number from teststudent where testarrangeid=@testarrangeid and (Position ='' or  Position is null)";
            IDBHelper dbhelper = DBUtil.GetInstance();
            using (IDataReader idr = dbhelper.ExecuteReader(sql,
                dbhelper.MakeInParam("testarrangeid", TestArrangeid)))
            {
                if (idr.Read())
                {
                    int count = Convert.ToInt32(idr[0]);
                    // The reader is closed before returning, and the using block disposes it again
                    // on exit.
                    idr.Close();
                    idr.Dispose();
                    return count;
                }

                idr.Close();
                idr.Dispose();
                return 0;
            }
        }

        /// <summary>
        /// 获取考试安排的考生总数
        /// </summary>
        /// <param name="TestArrangeid"></param>
        /// <returns></returns>
        public static int GetStudentTotalCount(int TestArrangeid)
        {
            // Counts every row of the arrangement whatever its position. Subtracting
            // GetStudentCount from this total gives the number of seated students.
            string sql = @"select count(*) as number from teststudent where testarrangeid=@testarrangeid";
            IDBHelper dbhelper = DBUtil.GetInstance();
            using (IDataReader idr = dbhelper.ExecuteReader(sql,
                dbhelper.MakeInParam("testarrangeid", TestArrangeid)))
            {
                if (idr.Read())
                {
                    int count = Convert.ToInt32(idr[0]);
                    idr.Close();
                    idr.Dispose();
                    return count;
                }

                idr.Close();
                idr.Dispose();
                return 0;
            }
        }

        /// <summary>
        /// 更新考生座位号
        /// </summary>
        /// <param name="studentuserid"></param>
        /// <param name="postition"></param>
        /// <param name="testarrangeid"></param>
        /// <returns></returns>
        public static bool UpdateStudentPosition(int studentuserid, string postition, int testarrangeid)
        {
            // Sets the seat for one student in one arrangement. Returns false when that pair has
            // no row, so this method never creates a row.
            string sql = @"update teststudent set position=@position where studentuserid=@studentuserid and testarrangeid=@testarrangeid";

            IDBHelper dbhelper = DBUtil.GetInstance();

            int row = dbhelper.ExecuteNonQuery(sql,
                dbhelper.MakeInParam("studentuserid", studentuserid),
               dbhelper.MakeInParam("position", postition),
               dbhelper.MakeInParam("testarrangeid", testarrangeid));

            if (row > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取考生的条件
        /// </summary>
        /// <param name="testarrangeid"></param>
        /// <returns></returns>
        public static List<TestStudent> SelectTestStudentInfo(int testarrangeid)
        {
            // select * is read by position, so the mapping assumes teststudent's columns run
            // arrange id, student id, paper id, position.
            string sql = @"select * from teststudent where testarrangeid=@testarrangeid ";
            List<TestStudent> tsList = new List<TestStudent>();
            IDBHelper dbhelper = DBUtil.GetInstance();
            DataTable dt = new DataTable();
            dbhelper.Fill(dt, sql,
                dbhelper.MakeInParam("testarrangeid", testarrangeid)
                );
            foreach (DataRow dr in dt.Rows)
            {
                TestStudent ts = new TestStudent();
                ts.TestArrangeID = Convert.ToInt32(dr[0]);
                ts.StudentUserID = Convert.ToInt32(dr[1]);
                ts.PaperID = Convert.ToInt32(dr[2]);
                // A missing position is replaced by the fixed fallback text passed to DB2Value.
                ts.Position = DBUtil.DB2Value(dr[3], "000.000.000.000").ToString();
                tsList.Add(ts);
            }
            return tsList;
        }

        /// <summary>
        /// Clears every seat of the arrangement at once, after which GetStudentCount equals
        /// GetStudentTotalCount. Returns false when the arrangement has no rows at all.
        /// </summary>
        public static bool UpdateStudentPosition(int testarrangeid)
        {
            string sql = @"update teststudent set Position = null where testarrangeid=@testarrangeid";
            IDBHelper dbhelper = DBUtil.GetInstance();
            int row = dbhelper.ExecuteNonQuery(sql,
                dbhelper.MakeInParam("testarrangeid", testarrangeid)
                );
            if (row > 0)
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
