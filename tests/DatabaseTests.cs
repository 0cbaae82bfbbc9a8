/*
 * Checks the schema upgrader. A fresh database must hold every listed table and procedure at
 * version 1.0.9. DBUpdater.UpgradeDatabase must leave a current database alone, rerun its script
 * for a 1.0.7 database, convert older-form rows when no version is recorded, and return false
 * without recording a version when the script fails. Each test starts from TestDb.Fresh(), and
 * Version() reads the DBVersion row of SystemConfig.
 */
using System;
using System.Data;
using System.Linq;
using Nature.DAL;
using Nature.DAL.Util;
using Xunit;

namespace Nature.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Every user table the upgraded schema must contain; each name is looked up in sysobjects
        /// with xtype 'U' and must match exactly one row.
        /// </summary>
        private static readonly string[] Tables = {
            "SystemConfig", "SUBJECT", "COURSE", "CONTENT", "COURSESSUBJECTS", "CoursesGroups", "CoursesUsers", "CoursePermission",
            "SYLLABUS", "FEATUREFORMAT", "FEATURE", "FEATUREPARTITION", "COURSESFEATUREPARTITIONS", "PROBLEMGROUP", "PROBLEM",
            "PROBLEMSCONTENTS", "PROBLEMSFEATURES", "PAPERDESIGN", "PAPER", "PaperPrintSetting", "PaperTeacher", "PaperTeacherProblem",
            "PaperTeacherStudent", "TestArrange", "TestSetting", "TestStudent", "ANSWERSHEET", "Practice", "PracticeResult", "USERINFO",
            "GROUPINFO", "GROUPUSER", "GROUPROLE", "ROLEADMIN", "USERROLE", "RolesRights", "UsersRights", "USERLOG", "USERFAVORITETYPE",
            "USERPROBLEM", "UserTextSettings" };
        private static readonly string[] Procedures = {
            "sp_drop_subject", "sp_drop_course", "sp_drop_content", "sp_drop_feature", "sp_drop_featurepartition",
            "sp_drop_course_featurepartition", "sp_drop_problem", "sp_drop_paper", "sp_drop_role", "sp_drop_user", "sp_Update_ProblemsContents" };

        private static string Version()
        {
            // Returns null when SystemConfig holds no DBVersion row, which the failing-script test
            // relies on after it deletes the row.
            return (string)TestDb.Scalar("select value from SystemConfig where ItemName='DBVersion'");
        }

        [Fact]
        public void J01_AnEmptyDatabaseGetsTheWholeSchemaAndVersion()
        {
            TestDb.Fresh();
            Assert.Equal("1.0.9", Version());
            foreach (string table in Tables)
            {
                Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select count(*) from sysobjects where xtype='U' and name=@name", "name", table)));
            }
            foreach (string procedure in Procedures)
            {
                Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select count(*) from sysobjects where xtype='P' and name=@name", "name", procedure)));
            }
        }

        [Fact]
        public void J01_ADatabaseAtTheCurrentVersionIsLeftAlone()
        {
            TestDb.Fresh();
            // This row is a marker: a rerun of the script clears UserTextSettings, as the 1.0.7
            // test shows, so one surviving row proves the script did not run.
            TextSettingsService.AddTextSettings(3, "kept", "text");
            Assert.True(DBUpdater.UpgradeDatabase());
            Assert.Single(TextSettingsService.GetTextSetingsListByUserID(3));
            // A single SystemConfig row shows the upgrade added no second version record.
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select count(*) from SystemConfig")));
        }

        [Fact]
        public void J01_ADatabaseAt107RunsTheScriptAgainAndForgetsTextSettings()
        {
            TestDb.Fresh();
            // Rolling the recorded version back to 1.0.7 makes the upgrader run its script over a
            // populated database.
            TestDb.Scalar("update SystemConfig set value='1.0.7' where ItemName='DBVersion'");
            TextSettingsService.AddTextSettings(3, "old", "text");
            int subject = SUBJECTService.AddSubject(new Nature.Model.SUBJECT { Name = "kept" });
            Assert.True(DBUpdater.UpgradeDatabase());
            Assert.Equal("1.0.9", Version());
            // The rerun empties UserTextSettings, yet the subject added before it keeps its name.
            Assert.Equal(0, Convert.ToInt32(TestDb.Scalar("select count(*) from UserTextSettings")));
            Assert.Equal("kept", SUBJECTService.GetSubject(subject).Name);
        }

        [Fact]
        public void J01_OlderDataIsMovedToTheCurrentForms()
        {
            TestDb.Fresh();
            // With no version row, the upgrade starts from scratch and converts the old-form rows
            // inserted below.
            TestDb.Scalar("delete from SystemConfig");
            TestDb.Scalar("insert into USERINFO (NAME,PWD,[Role]) values ('alice','616263',0)");
            TestDb.Scalar("insert into USERINFO (NAME,PWD,[Role]) values ('bob','78797a',2)");
            TestDb.Scalar("insert into USERINFO (NAME,PWD,[Role]) values ('carol','6364',null)");
            // The hierarchy XML nests content 2 under content 1 and leaves content 3 at the top;
            // select @@identity returns the new course ID.
            int course = Convert.ToInt32(TestDb.Scalar("insert into COURSE (NAME,CONTENTHIERARCHY) values ('Algebra',@xml) select @@identity",
                "xml", "<COURSE><CONTENT ID=\"1\"><CONTENT ID=\"2\" /></CONTENT><CONTENT ID=\"3\" /></COURSE>"));
            // The checks at the end assume these rows get CONTENTIDs 1, 2 and 3 in insert order,
            // matching the IDs in the XML.
            foreach (string name in new[] { "a", "a1", "b" })
            {
                TestDb.Scalar("insert into CONTENT (COURSEID,NAME) values (@c,@n)", "c", course, "n", name);
            }
            // This permission row must reappear in CoursesUsers with the same course, user and
            // role.
            TestDb.Scalar("insert into CoursePermission (CourseID,UserID,[Role]) values (@c,2,1)", "c", course);
            TestDb.Scalar("insert into PROBLEM (DETAILS) values ('1+1')");
            // Partitions 0-20 and 20-40 share the boundary 20. After the upgrade the larger
            // minimum must exceed 20, so the second range no longer starts on the first one's
            // maximum.
            int feature = Convert.ToInt32(TestDb.Scalar("insert into FEATURE (NAME,TYPE) values ('score',1) select @@identity"));
            TestDb.Scalar("insert into FEATUREPARTITION (FEATUREID,MINIMUM,MAXIMUM) values (@f,0,20)", "f", feature);
            TestDb.Scalar("insert into FEATUREPARTITION (FEATUREID,MINIMUM,MAXIMUM) values (@f,20,40)", "f", feature);
            int point = Convert.ToInt32(TestDb.Scalar("insert into FEATURE (NAME,TYPE) values ('point',1) select @@identity"));
            // A single-point partition such as 0.5-0.5 must come through unchanged.
            TestDb.Scalar("insert into FEATUREPARTITION (FEATUREID,MINIMUM,MAXIMUM) values (@f,0.5,0.5)", "f", point);

            Assert.True(DBUpdater.UpgradeDatabase());

            Assert.Equal("1.0.9", Version());
            // After conversion, checkUser must accept these plain passwords against the stored PWD
            // values.
            Assert.True(USERService.checkUser("alice", "abc"));
            Assert.True(USERService.checkUser("bob", "xyz"));
            Assert.Equal("bob", USERService.GetUser(2).UserCode);
            // The old Role values move into USERROLE: 2 for user 2 and 0 for user 1.
            Assert.Contains(2, USERROLEService.GetRolessByUserID(2));
            Assert.Contains(0, USERROLEService.GetRolessByUserID(1));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select count(*) from CoursesUsers where CourseID=@c and UserID=2 and Role=1", "c", course)));
            // User 1, whose old role was 0, also gets a CoursesUsers row with CourseID -1 and role
            // 0.
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select count(*) from CoursesUsers where CourseID=-1 and UserID=1 and Role=0")));
            // CourseCode is filled from NAME, and the next two checks require every problem and
            // feature to get a code.
            Assert.Equal("Algebra", TestDb.Scalar("select CourseCode from COURSE"));
            Assert.Equal(0, Convert.ToInt32(TestDb.Scalar("select count(*) from PROBLEM where ProblemCode is null")));
            Assert.Equal(0, Convert.ToInt32(TestDb.Scalar("select count(*) from FEATURE where FeatureCode is null")));
            Assert.True(Convert.ToDouble(TestDb.Scalar("select max(MINIMUM) from FEATUREPARTITION where FEATUREID=@f", "f", feature)) > 20);
            Assert.Equal(0.5, TestDb.Scalar("select MINIMUM from FEATUREPARTITION where FEATUREID=@f", "f", point));
            // PARENTCONTENTID and LEVEL come from the XML: content 2 sits under content 1 at level
            // 1, while top-level content 3 gets level 0.
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select PARENTCONTENTID from CONTENT where CONTENTID=2")));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select [LEVEL] from CONTENT where CONTENTID=2")));
            Assert.Equal(0, Convert.ToInt32(TestDb.Scalar("select [LEVEL] from CONTENT where CONTENTID=3")));
        }

        [Fact]
        public void J01_AFailingScriptIsNotRecordedAndRunsAgain()
        {
            TestDb.Fresh();
            TestDb.Scalar("delete from SystemConfig");
            // Replacing ROLEADMIN with a one-column table makes the upgrade script fail.
            TestDb.Scalar("drop table ROLEADMIN");
            TestDb.Scalar("create table ROLEADMIN (ROLEID int)");
            Assert.False(DBUpdater.UpgradeDatabase());
            // The failed run records no version, so the next call starts over.
            Assert.Null(Version());
            // Once the broken table is gone, the script can create it and the retry succeeds.
            TestDb.Scalar("drop table ROLEADMIN");
            Assert.True(DBUpdater.UpgradeDatabase());
            Assert.Equal("1.0.9", Version());
        }
    }
}
