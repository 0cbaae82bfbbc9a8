/*
 * Exercises the paper, arrangement, student, setting, exam-control, answer-sheet, marking-teacher
 * and analysis services against the test database, with each fact starting from TestDb.Fresh() so
 * that no rows carry over between tests. Three private helpers and Students() insert designs,
 * papers, users and rights with fixed values and return the new IDs, which later calls pass back
 * in to link rows together. The assertions pin down what the services return: ordering, paging
 * offsets and totals, the null, empty or false results for unknown IDs, and which dependent rows a
 * delete removes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Nature.DAL;
using Nature.DAL.Util;
using Nature.Model;
using Xunit;

namespace Nature.Tests
{
    public class PaperTests
    {
        /// <summary>
        /// Inserts a design with weight 1.5, score 100 and passing score 60, referring to the
        /// subject only by its ID; J33 reads these same values back, and later tests pass -1 where
        /// no subject row is wanted.
        /// </summary>
        private static int Design(int subject, string name, bool template = false, int minutes = 90)
        {
            return PAPERDESIGNService.AddPaperDesign(new PAPERDESIGN { Subject = new SUBJECT { SubjectID = subject }, Name = name, PaperType = 1, Weight = 1.5f, Score = 100, TimeAllocated = minutes, PassingScore = 60, Template = template, Templatedescription = "t" });
        }

        /// <summary>
        /// Every paper gets Problems "1,2" and FixedTime true; the description argument is the text
        /// that GetCourseIDs returns and that the course filter of QueryPaper matches against.
        /// </summary>
        private static int Paper(int design, string name, string description = "", DateTime? used = null)
        {
            return PAPERService.AddPaper(new PAPER { PaperDesign = new PAPERDESIGN { PaperDesignID = design }, Name = name, Problems = "1,2", Description = description, DateUsed = used, FixedTime = true });
        }

        /// <summary>
        /// ChineseName is the upper-cased login name, so "admin" reads back as "ADMIN" and "stu1"
        /// as "STU1" in later assertions.
        /// </summary>
        private static int User(string name)
        {
            return USERService.AddUser(new USERINFO { Name = name, Password = "pw", ChineseName = name.ToUpperInvariant() });
        }

        [Fact]
        public void J33_PaperDesigns()
        {
            TestDb.Fresh();
            int math = SUBJECTService.AddSubject(new SUBJECT { Name = "Math" });
            // "General" has subject -1 and the template flag, and is still left out of the
            // template list checked below.
            int plain = Design(math, "Midterm"), template = Design(math, "Standard", true), general = Design(-1, "General", true);
            PAPERDESIGN read = PAPERDESIGNService.GetPaperDesign(plain);
            // The subject name is filled from the subject row even though Design passed only its
            // ID.
            Assert.Equal(("Midterm", 1.5f, 90, 60f, "Math"), (read.Name, read.Weight, read.TimeAllocated, read.PassingScore, read.Subject.Name));
            Assert.Null(PAPERDESIGNService.GetPaperDesign(999));
            // All designs are listed in insertion order, whatever their subject or template flag.
            Assert.Equal(new[] { "Midterm", "Standard", "General" }, PAPERDESIGNService.GetAllPaperDesigns().Select(d => d.Name));
            // Only "Standard" is listed: "Midterm" is not a template, and "General", whose subject
            // is -1, is not listed either.
            Assert.Equal(new[] { "Standard" }, PAPERDESIGNService.GetAllPaperDesignsTemplate().Select(d => d.Name));
            read.TimeAllocated = 45;
            // ModifyPaperDesign is expected to store the new time but keep the old name, as the
            // next assertion shows.
            read.Name = "ignored";
            Assert.True(PAPERDESIGNService.ModifyPaperDesign(read));
            Assert.Equal((45, "Midterm"), (PAPERDESIGNService.GetPaperDesign(plain).TimeAllocated, PAPERDESIGNService.GetPaperDesign(plain).Name));
            // After ModifyTemplete is called on "Standard", no design is listed as a template any
            // longer.
            Assert.True(PAPERDESIGNService.ModifyTemplete(template));
            Assert.Empty(PAPERDESIGNService.GetAllPaperDesignsTemplate());
            int paper = Paper(plain, "Midterm");
            // GetpaperDesignBypaperID starts from a paper ID and returns the design that paper
            // points to.
            Assert.Equal(plain, PAPERDESIGNService.GetpaperDesignBypaperID(paper).PaperDesignID);
            Assert.Null(PAPERDESIGNService.GetpaperDesignBypaperID(999));
            // The raw insert sets only NAME, so the next read checks how columns that were never
            // set come back.
            int bare = Convert.ToInt32(TestDb.Scalar("insert into PAPERDESIGN (NAME) values ('Bare') select @@identity"));
            PAPERDESIGN unset = PAPERDESIGNService.GetpaperDesignBypaperID(Paper(bare, "Bare"));
            // Unset numeric columns read back as 0 rather than failing the read.
            Assert.Equal(("Bare", 0, 0f), (unset.Name, unset.TimeAllocated, unset.Score));
            // ModifyTimeAllocated takes a paper ID, yet the new time shows up on that paper's
            // design.
            Assert.True(PAPERDESIGNService.ModifyTimeAllocated(paper, 120));
            Assert.Equal(120, PAPERDESIGNService.GetPaperDesign(plain).TimeAllocated);
            Assert.True(PAPERDESIGNService.DelPaperDesign(general));
            // A second delete of the same design returns false because there is no row left to
            // remove.
            Assert.False(PAPERDESIGNService.DelPaperDesign(general));
        }

        [Fact]
        public void J34_PapersAreAddedReadModifiedAndDropped()
        {
            TestDb.Fresh();
            int design = Design(-1, "Final");
            // The description "3,5" is what GetCourseIDs returns below, and DateUsed is set so
            // that clearing it can be checked.
            int paper = Paper(design, "Final A", "3,5", new DateTime(2024, 6, 1));
            PAPER read = PAPERService.GetPaper(paper);
            // AutoChange is false because the helper never sets it, and the design name comes from
            // the joined design row.
            Assert.Equal(("Final A", "1,2", "3,5", new DateTime(2024, 6, 1), true, false, "Final"), (read.Name, read.Problems, read.Description, read.DateUsed.Value, read.FixedTime, read.AutoChange, read.PaperDesign.Name));
            Assert.Null(PAPERService.GetPaper(999));
            // GetCourseIDs takes a design ID and returns the description of its paper, or null
            // when the design has no paper.
            Assert.Equal("3,5", PAPERService.GetCourseIDs(design));
            Assert.Null(PAPERService.GetCourseIDs(999));
            PAPER byDesign = PAPERService.GetpaperByDesignID(design);
            Assert.Equal((paper, "Final A", "3,5", true, design), (byDesign.PaperID, byDesign.Name, byDesign.Description, byDesign.FixedTime, byDesign.PaperDesign.PaperDesignID));
            read.Name = "Final B";
            // A null DateUsed is stored and comes back as null rather than a default date.
            read.DateUsed = null;
            Assert.True(PAPERService.ModifyPaper(read));
            Assert.Equal(("Final B", (DateTime?)null), (PAPERService.GetPaper(paper).Name, PAPERService.GetPaper(paper).DateUsed));
            // With 0 and 1 as the first two arguments, the paper reads back FixedTime false and
            // AutoChange true, and "30,60" replaces Problems.
            Assert.True(PAPERService.SaveLimitSetting(0, 1, paper, "30,60"));
            Assert.Equal(("30,60", false, true), (PAPERService.GetPaper(paper).Problems, PAPERService.GetPaper(paper).FixedTime, PAPERService.GetPaper(paper).AutoChange));
            // An unknown paper ID makes SaveLimitSetting return false.
            Assert.False(PAPERService.SaveLimitSetting(0, 1, 999, ""));

            // Rows in each dependent table are created first so that the loop below can show that
            // DelPaper removes them too.
            int arrange = TestArrangeService.AddArrange(paper, "Room 1", DateTime.Now, DateTime.Now.AddHours(1), 0, 1);
            TestPaperStudentsService.InsertToTestStudent(TestArrangeService.GetTestArrangeId(paper), 5, paper);
            TestSettingService.InsertTestSettingInfo(paper, "s");
            PaperPrintSettingService.SavePaperPrintSetting(paper, "p");
            BatchVolumeSetService.SaveTeacher(paper, 7);
            AnswerSheetService.AddAnswerSheet(new Answersheet { PaperID = paper, StudentId = "5", StudentName = "s", Results = "r" });
            Assert.True(PAPERService.DelPaper(paper));
            Assert.Null(PAPERService.GetPaper(paper));
            // Every one of the eight tables must be empty after DelPaper, including the two
            // teacher link tables.
            foreach (string table in new[] { "TestArrange", "TestStudent", "TestSetting", "PaperPrintSetting", "PaperTeacher", "PaperTeacherProblem", "PaperTeacherStudent", "ANSWERSHEET" })
            {
                Assert.Equal(0, Convert.ToInt32(TestDb.Scalar("select count(*) from " + table)));
            }
        }

        [Fact]
        public void QueryPaperFiltersAndPages()
        {
            TestDb.Fresh();
            int math = SUBJECTService.AddSubject(new SUBJECT { Name = "Math" }), art = SUBJECTService.AddSubject(new SUBJECT { Name = "Art" });
            int mathDesign = Design(math, "m"), artDesign = Design(art, "a");
            int p1 = Paper(mathDesign, "Algebra test", "3", new DateTime(2024, 1, 10));
            int p2 = Paper(mathDesign, "Geometry test", "1,3,5", new DateTime(2024, 2, 10));
            int p3 = Paper(artDesign, "Colour quiz", "5,7", new DateTime(2024, 3, 31));
            int p4 = Paper(mathDesign, "Algebra final", "13", new DateTime(2024, 4, 10));

            // Unwraps the single pair that QueryPaper yields: Key holds the requested page and
            // Value the total number of matches, ignoring paging.
            KeyValuePair<List<PAPER>, int> Query(string subject, string course, string from, string to, string name, int start, int limit)
            {
                return PAPERService.QueryPaper(subject, course, from, to, name, start, limit).Single();
            }
            // Subject "0" and course "0" apply no filter; results come newest first, so the first
            // page of two holds p4 then p3, and the total is all 4 papers.
            var page = Query("0", "0", null, null, null, 0, 2);
            Assert.Equal(new[] { p4, p3 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(4, page.Value);
            // An empty course string filters nothing, like "0"; offset 2 with limit 2 gives the
            // second page, p2 then p1.
            Assert.Equal(new[] { p2, p1 }, Query("0", "", null, null, null, 2, 2).Key.Select(p => p.PaperID));
            // Offset 3 leaves only the oldest paper, p1, and its design is filled in, so its name
            // "m" can be read.
            Assert.Equal("m", Query("0", "0", null, null, null, 3, 2).Key.Single().PaperDesign.Name);
            // The math filter keeps p4, p2 and p1; offset 2 leaves only p1.
            Assert.Equal(new[] { p1 }, Query(math.ToString(), "0", null, null, null, 2, 2).Key.Select(p => p.PaperID));
            page = Query(art.ToString(), "0", null, null, null, 0, 10);
            Assert.Equal(new[] { p3 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(1, page.Value);
            // Course "3" matches whole comma-separated items: p1 ("3") and p2 ("1,3,5") match, but
            // p4 ("13") does not, and the total is 2.
            page = Query("0", "3", null, null, null, 0, 10);
            Assert.Equal(new[] { p2, p1 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(2, page.Value);
            // Several courses match if any item matches: 5 is in p3 ("5,7") and in p2 ("1,3,5"),
            // and 9 is in neither.
            Assert.Equal(new[] { p3, p2 }, Query("0", "5,9", null, null, null, 0, 10).Key.Select(p => p.PaperID));
            // From 1 Feb to "2024-03-31" keeps p2 (10 Feb) and p3, dated exactly 31 Mar, so the
            // end day itself is included; p1 (Jan) and p4 (Apr) are left out.
            page = Query("0", "0", new DateTime(2024, 2, 1).ToString(CultureInfo.InvariantCulture), "2024-03-31", null, 0, 10);
            Assert.Equal(new[] { p3, p2 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(2, page.Value);
            // The name filter ignores case, so "algebra" matches "Algebra test" and "Algebra
            // final"; offset 1 leaves p1 while the total stays 2.
            page = Query("0", "0", null, null, "algebra", 1, 10);
            Assert.Equal(new[] { p1 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(2, page.Value);
        }

        [Fact]
        public void J35_PrintSettingsAndTemplates()
        {
            TestDb.Fresh();
            // A paper with no saved print setting gives an empty string, not null.
            Assert.Equal("", PaperPrintSettingService.GetPaperPrintSetting(4));
            Assert.True(PaperPrintSettingService.SavePaperPrintSetting(4, "a4"));
            Assert.Equal("a4", PaperPrintSettingService.GetPaperPrintSetting(4));
            // Saving again overwrites the setting; the row count below shows that no second row is
            // added.
            Assert.True(PaperPrintSettingService.SavePaperPrintSetting(4, "a3"));
            Assert.Equal("a3", PaperPrintSettingService.GetPaperPrintSetting(4));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select count(*) from PaperPrintSetting")));

            // IsOnlyName is true while no template uses the name and turns false once one does.
            Assert.True(PaperPrintSettingService.IsOnlyName("wide"));
            Assert.True(PaperPrintSettingService.AddTemplate("wide", "w"));
            Assert.True(PaperPrintSettingService.AddTemplate("narrow", "n"));
            Assert.False(PaperPrintSettingService.IsOnlyName("wide"));
            // Templates are keyed by negative IDs, starting at -1 and counting down in the order
            // they were added.
            var templates = PaperPrintSettingService.GetTemplateList();
            Assert.Equal(("wide", "narrow"), (templates[-1], templates[-2]));
            Assert.True(PaperPrintSettingService.UpdateTemplate(-2, "slim", "s"));
            // A template's content is read through GetPaperPrintSetting with its negative key, the
            // same call used for papers.
            Assert.Equal(("slim", "s"), (PaperPrintSettingService.GetTemplateList()[-2], PaperPrintSettingService.GetPaperPrintSetting(-2)));
            Assert.True(PaperPrintSettingService.DeletePaperPrintSettings(-1));
            // Only "slim" is left, and the setting of paper 4 never appears in the template list.
            Assert.Single(PaperPrintSettingService.GetTemplateList());
        }

        [Fact]
        public void J36_TestArrangements()
        {
            TestDb.Fresh();
            int design = Design(-1, "Final", minutes: 90);
            int paper = Paper(design, "Final", used: new DateTime(2024, 6, 1));
            int admin = User("admin");
            DateTime begin = new DateTime(2024, 6, 1, 9, 0, 0);
            // A paper with no arrangement gives 0 rather than failing.
            Assert.Equal(0, TestArrangeService.GetTestArrangeId(paper));
            // The fifth argument is read back later as IsFreeTimeStart, and the sixth is the user
            // who administers the arrangement.
            int morning = TestArrangeService.AddArrange(paper, "Morning", begin, begin.AddHours(2), 0, admin);
            int afternoon = TestArrangeService.AddArrange(paper, "Afternoon", begin.AddHours(4), begin.AddHours(6), 1, admin);
            // The name list keeps insertion order, while GetTestArrangeId returns the arrangement
            // added most recently, here "Afternoon".
            Assert.Equal((morning, afternoon), (TestArrangeService.GetArrangeNameList(paper)[0].TestArrangeID, TestArrangeService.GetTestArrangeId(paper)));
            TestPaperStudentsService.InsertToTestStudent(morning, 11, paper);
            TestPaperStudentsService.InsertToTestStudent(morning, 12, paper);

            // Admin user 0 matches no user, which the listing below shows as "()".
            int night = TestArrangeService.AddArrange(paper, "Night", begin.AddHours(12), begin.AddHours(13), 0, 0);
            List<TestArrange> arranges = new TestArrangeService().GetTestArrange(paper);
            // AdminUserName is formatted as ChineseName(Name), and Studentcount counts the
            // students enrolled in each arrangement: 2 for Morning and none for the others.
            Assert.Equal(new[] { ("Morning", "ADMIN(admin)", 2), ("Afternoon", "ADMIN(admin)", 0), ("Night", "()", 0) }, arranges.Select(a => (a.TestArrangeName, a.AdminUserName, a.Studentcount)));
            TestArrangeService.DeleteArrange(night);
            TestArrange read = TestArrangeService.GetTestArrangeByID(afternoon);
            // AlreadyTest is false for an arrangement that has not been sat yet.
            Assert.Equal((begin.AddHours(4), 1, false), (read.TestBeginTime, read.IsFreeTimeStart, read.AlreadyTest));
            Assert.Null(TestArrangeService.GetTestArrangeByID(999));
            Assert.Equal(new[] { "Morning", "Afternoon" }, TestArrangeService.GetArrangeNameList(paper).Select(a => a.TestArrangeName));
            // With "Night" deleted, GetTestArrangeTime returns "Afternoon" and its end time.
            Assert.Equal(("Afternoon", begin.AddHours(6)), (TestArrangeService.GetTestArrangeTime(paper).TestArrangeName, TestArrangeService.GetTestArrangeTime(paper).TestEndTime));
            // The total time comes from the paper's design, 90 minutes as set above.
            Assert.Equal(90, TestArrangeService.GetPaperTotalTime(paper).TimeAllocated);
            Assert.Equal(2, TestArrangeService.GetTestArrangeNumber(paper));
            // GetPaperBypaperdesignid takes a paper ID and returns that paper's design ID.
            Assert.Equal(design, TestArrangeService.GetPaperBypaperdesignid(paper));
            Assert.Equal(90, TestArrangeService.GetTimellocated(paper));
            // UpdatePaperBypaperdesignid takes the design ID, and the new time of 100 shows up
            // through the paper.
            Assert.True(TestArrangeService.UpdatePaperBypaperdesignid(design, 100));
            Assert.Equal(100, TestArrangeService.GetTimellocated(paper));
            // Kinds 1 and 2 both give 2 here, since the paper has two arrangements and two
            // enrolled students.
            Assert.Equal((2, 2), (TestArrangeService.GetArrangeOrStudentsCount(paper, 1), TestArrangeService.GetArrangeOrStudentsCount(paper, 2)));

            Assert.True(TestArrangeService.UpdateArrange(afternoon, "Evening", begin.AddHours(8), begin.AddHours(9), 0, admin, paper));
            // A paper ID that does not match the arrangement makes the update return false, and
            // the name stays "Evening".
            Assert.False(TestArrangeService.UpdateArrange(afternoon, "Evening", begin, begin, 0, admin, paper + 1));
            Assert.Equal("Evening", TestArrangeService.GetTestArrangeByID(afternoon).TestArrangeName);
            Assert.True(TestArrangeService.DeleteStudentPerson(morning));
            // The second call returns false because Morning has no students left to delete.
            Assert.False(TestArrangeService.DeleteStudentPerson(morning));
            Assert.True(TestArrangeService.DeleteArrange(afternoon));
            Assert.Equal(1, TestArrangeService.GetTestArrangeNumber(paper));
        }

        [Fact]
        public void ArrangementsAreShownToAStudentFromThirtyMinutesBeforeTheStart()
        {
            TestDb.Fresh();
            int paper = Paper(Design(-1, "d"), "Quiz");
            DateTime now = DateTime.Now;
            // Arrangements start in 25 and 35 minutes, started 10 minutes ago, and started 120
            // minutes ago, each lasting 60 minutes.
            var starts = new[] { ("soon", now.AddMinutes(25)), ("later", now.AddMinutes(35)), ("running", now.AddMinutes(-10)), ("over", now.AddMinutes(-120)) };
            foreach (var (name, start) in starts)
            {
                TestArrangeService.AddArrange(paper, name, start, start.AddMinutes(60), 0, 1);
                // GetTestArrangeId returns the arrangement just added, so student 8 is enrolled in
                // every one of them.
                TestPaperStudentsService.InsertToTestStudent(TestArrangeService.GetTestArrangeId(paper), 8, paper);
            }
            // Only "soon" (within 30 minutes of its start) and "running" (not yet ended) are
            // shown; "later" is still too far off and "over" ended an hour ago. Each name is the
            // paper name, "--" and the arrangement name.
            Assert.Equal(new[] { "Quiz--soon", "Quiz--running" }, TestArrangeService.GetTestArrangeByStudentID(8).Select(a => a.TestArrangeName));
            // Index 2 is "running" because the name list keeps insertion order.
            int running = TestArrangeService.GetArrangeNameList(paper)[2].TestArrangeID;
            // Commit status 1 marks the student as done, which removes "running" from the list
            // shown to the student.
            ExamControlService.UpdateStudentCommitInfo(running, 8, 1);
            Assert.Equal(new[] { "Quiz--soon" }, TestArrangeService.GetTestArrangeByStudentID(8).Select(a => a.TestArrangeName));
            Assert.Empty(TestArrangeService.GetTestArrangeByStudentID(9));
        }
    
        /// <summary>Users 1 to 5; users with right 71 (to sit tests) are 1, 2 and 3 by role and 4 by group 1.</summary>
        private static int[] Students()
        {
            // On a fresh database these users are created with IDs 1 to 5, which later tests
            // compare against directly.
            int[] users = Enumerable.Range(1, 5).Select(i => User("stu" + i)).ToArray();
            RolesRightsService.AddRolePermission(3, 71);
            // The first three users get role 3, which carries right 71.
            foreach (int user in users.Take(3)) USERROLEService.AddUserRole(user, 3);
            DBUtil.GetInstance().ExecuteNonQuery("insert into GROUPINFO (NAME) values ('Class 1')");
            // Group 1 holds users 2, 4 and 5 but has no role, so it grants no right.
            foreach (int user in new[] { users[1], users[3], users[4] })
            {
                DBUtil.GetInstance().ExecuteNonQuery("insert into GROUPUSER (GROUPID,USERID) values (1,@u)", DBUtil.GetInstance().MakeInParam("u", user));
            }
            // User 4 is given role 3, and so right 71, only through group 2; user 5 ends up
            // without the right.
            GROUPROLEService.AddGroupRole(2, 3);
            DBUtil.GetInstance().ExecuteNonQuery("insert into GROUPUSER (GROUPID,USERID) values (2,@u)", DBUtil.GetInstance().MakeInParam("u", users[3]));
            return users;
        }

        [Fact]
        public void J37_StudentsOfATest()
        {
            TestDb.Fresh();
            int[] users = Students();
            int paper = Paper(Design(-1, "d"), "Quiz");
            TestArrangeService.AddArrange(paper, "Room 1", DateTime.Now, DateTime.Now.AddHours(1), 0, 1);
            int room = TestArrangeService.GetTestArrangeId(paper);

            int count;
            // The candidates are the users holding right 71 who are not yet in the test, users 1
            // to 4, with a total of 4.
            Assert.Equal(users.Take(4), TestPaperStudentsService.GetAddStudentListByPaperID(paper, 0, 10, out count).Select(u => u.UserID));
            Assert.Equal(4, count);
            // Start 2 and limit 2 give the second page, users 3 and 4.
            Assert.Equal(new[] { users[2], users[3] }, TestPaperStudentsService.GetAddStudentListByPaperID(paper, 2, 2, out count).Select(u => u.UserID));
            // This overload narrows the list to users 2 and 4, the members of group 1 who hold the
            // right, so the total is 2; offset 1 leaves user 4.
            Assert.Equal(new[] { users[3] }, TestPaperStudentsService.GetAddStudentListByPaperID(paper, 1, 1, 5, out count).Select(u => u.UserID));
            Assert.Equal(2, count);
            // The name search ignores case, so "STU3" finds "stu3".
            Assert.Equal(new[] { "stu3" }, TestPaperStudentsService.GetAddStudentListByPaperID(paper, "STU3", 0, 5, out count).Select(u => u.Name));
            Assert.Equal(1, count);

            Assert.True(TestPaperStudentsService.InsertToTestStudent(room, users[0], paper));
            Assert.True(TestPaperStudentsService.InsertToTestStudent(room, users[1], paper));
            // Users who have been added drop out of the candidate list, leaving users 3 and 4.
            Assert.Equal(new[] { users[2], users[3] }, TestPaperStudentsService.GetAddStudentListByPaperID(paper, 0, 10, out count).Select(u => u.UserID));
            // The call returns user 2 here, and the non-numeric item "x" does not make it fail.
            Assert.Equal(new[] { users[1] }, TestPaperStudentsService.GetAddStudentListByPaperID(paper, "1,x").Select(u => u.UserID));
            Assert.Equal(new[] { users[1] }, TestPaperStudentsService.GetAddStudentlimitList("1", paper).Select(u => u.USERID));
            // Every student already added to the paper is returned, in the order they were added.
            Assert.Equal(new[] { users[0], users[1] }, TestPaperStudentsService.GetAddAllStudenlimittList(paper).Select(u => u.USERID));
            Assert.Equal(new[] { (room, users[0]), (room, users[1]) }, TestPaperStudentsService.GetTestStudentInfo(paper).Select(t => (t.TestArrangeID, t.StudentUserID)));
            // IsExist finds users by login name regardless of case.
            Assert.Equal(new[] { users[3] }, TestPaperStudentsService.IsExist("STU4").Select(u => u.UserID));

            // Both students start without a seat position and are counted.
            Assert.Equal(2, TestPaperStudentsService.GetStudentCount(room));
            Assert.True(TestPaperStudentsService.UpdateStudentPosition(users[0], "10.0.0.5", room));
            // Once user 1 has a position, GetStudentCount drops to 1 while GetStudentTotalCount
            // still counts both students.
            Assert.Equal((1, 2), (TestPaperStudentsService.GetStudentCount(room), TestPaperStudentsService.GetStudentTotalCount(room)));
            List<UserStudentsInfo> seated = TestPaperStudentsService.GetArrangeStudents(room);
            // In this view a student without a position has an empty string.
            Assert.Equal(new[] { ("stu1", "STU1", "10.0.0.5"), ("stu2", "STU2", "") }, seated.Select(u => (u.NAME, u.CHINESENAME, u.Position)));
            Assert.Equal(new[] { "10.0.0.5", "000.000.000.000" }, TestPaperStudentsService.SelectTestStudentInfo(room).Select(t => t.Position));
            // The overload taking only the arrangement clears every position, so both students are
            // counted again.
            Assert.True(TestPaperStudentsService.UpdateStudentPosition(room));
            Assert.Equal(2, TestPaperStudentsService.GetStudentCount(room));

            UserStudentsInfo login = TestPaperStudentsService.GetLoginOrTrueStudent(users[1], paper).Single();
            // The login record joins the student's group name and arrangement.
            Assert.Equal(("stu2", "Class 1", room, "Room 1"), (login.NAME, login.Groupname, login.TestarrangeId.Value, login.TestArrangeAame));
            // User 5 has no arrangement for the paper, and the arrangement ID reads 0 rather than
            // null.
            Assert.Equal(0, TestPaperStudentsService.GetLoginOrTrueStudent(users[4], paper).Single().TestarrangeId.Value);

            Assert.True(TestPaperStudentsService.DeleteStudent(room, users[0]));
            // Deleting the same student a second time returns false.
            Assert.False(TestPaperStudentsService.DeleteStudent(room, users[0]));
            Assert.Equal(1, TestPaperStudentsService.GetStudentTotalCount(room));
        }

        [Fact]
        public void J38_TestSettings()
        {
            TestDb.Fresh();
            int paper = Paper(Design(-1, "d"), "Quiz");
            // A paper with no setting row gives false and null instead of failing.
            Assert.False(TestSettingService.IsExistSetting(paper));
            Assert.Null(TestSettingService.GetTestSettingInfo(paper));
            Assert.True(TestSettingService.InsertTestSettingInfo(paper, "<s1/>"));
            Assert.True(TestSettingService.IsExistSetting(paper));
            Assert.Equal("<s1/>", TestSettingService.GetTestSettingInfo(paper));
            Assert.True(TestSettingService.UpdateTestSettingInfo(paper, "<s2/>"));
            // Updating a paper that has no setting row returns false.
            Assert.False(TestSettingService.UpdateTestSettingInfo(999, "<s2/>"));
            TestSetting read = TestSettingService.GetTestSetting(paper);
            // A setting made with InsertTestSettingInfo has status 0 and is not in a random group.
            Assert.Equal((0, false, "<s2/>"), (read.Status, read.IsInRandomGroup, read.settings));
            Assert.Null(TestSettingService.GetTestSetting(999));
            Assert.True(TestSettingService.UpdateTestSetting(paper, 2, true, "<s3/>"));
            // A status of -1 leaves the stored status at 2 while the flag and settings text are
            // still replaced.
            Assert.True(TestSettingService.UpdateTestSetting(paper, -1, false, "<s4/>"));
            read = TestSettingService.GetTestSetting(paper);
            Assert.Equal((2, false, "<s4/>"), (read.Status, read.IsInRandomGroup, read.settings));
            // InsertTestSetting works for an ID that has no paper row at all.
            Assert.True(TestSettingService.InsertTestSetting(paper + 1, 1, true, "x"));
            Assert.True(TestSettingService.GetTestSetting(paper + 1).IsInRandomGroup);

            // SelectIsExist returns the paper's time limit flags, as set by the Paper helper.
            PAPER limits = TestSettingService.SelectIsExist(paper);
            Assert.Equal((true, false), (limits.FixedTime, limits.AutoChange));
            Assert.Null(TestSettingService.SelectIsExist(999));
            // The problems are the "1,2" stored by the Paper helper.
            Assert.Equal("1,2", TestSettingService.GetProblemsInfo(paper));
            Assert.Null(TestSettingService.GetProblemsInfo(999));
            Assert.True(TestSettingService.SetRandomTest_(paper, true));
            // SetRandomTest_ writes the RANDOMTEST column of the paper row.
            Assert.True(Convert.ToBoolean(TestDb.Scalar("select RANDOMTEST from PAPER where PAPERID=@p", "p", paper)));
        }

        [Fact]
        public void J39_ExamControlCountsLoginsAndCommits()
        {
            TestDb.Fresh();
            // Arrangement 1 and paper 3 need not exist; only the student row is inserted.
            TestPaperStudentsService.InsertToTestStudent(1, 8, 3);
            // LoginTimes stays null until the first login is recorded.
            Assert.Equal(DBNull.Value, TestDb.Scalar("select LoginTimes from TestStudent"));
            // The first login turns the null count into 1.
            Assert.True(ExamControlService.UpdateStudentLoginInfo(1, 8, "10.0.0.9"));
            Assert.Equal(1, TestDb.Scalar("select LoginTimes from TestStudent"));
            Assert.True(ExamControlService.UpdateStudentLoginInfo(1, 8, "10.0.0.10"));
            // Each later login adds one and overwrites the stored position with the new address.
            Assert.Equal((2, "10.0.0.10"), ((int)TestDb.Scalar("select LoginTimes from TestStudent"), (string)TestDb.Scalar("select CurPosition from TestStudent")));
            // LoginDate is set to the current time, checked to within a minute.
            Assert.True(Math.Abs(((DateTime)TestDb.Scalar("select LoginDate from TestStudent") - DateTime.Now).TotalMinutes) < 1);
            // No row exists for arrangement 2, so the update returns false.
            Assert.False(ExamControlService.UpdateStudentLoginInfo(2, 8, "x"));
            Assert.True(ExamControlService.UpdateStudentFinishedProblems(1, 8, 7));
            Assert.Equal(7, TestDb.Scalar("select FinishedProblems from TestStudent"));
            Assert.True(ExamControlService.UpdateStudentCommitInfo(1, 8, 1));
            Assert.Equal(1, TestDb.Scalar("select CommitStatus from TestStudent"));
            // Committing also stores a commit date.
            Assert.IsType<DateTime>(TestDb.Scalar("select CommitDate from TestStudent"));
        }

        [Fact]
        public void J40_AnswerSheets()
        {
            TestDb.Fresh();
            Assert.Equal(1, AnswerSheetService.AddAnswerSheet(new Answersheet { PaperID = 3, StudentId = "8", StudentName = "stu8", Results = "A,B" }));
            Answersheet sheet = AnswerSheetService.GetAnswerSheet(3, "8");
            // A new sheet starts unscored, with score 0 and notes read back as an empty string.
            Assert.Equal(("stu8", "A,B", false, 0.0, ""), (sheet.StudentName, sheet.Results, sheet.Scored, sheet.Score, sheet.Notes));
            // Sheets are found by paper ID and student ID string, so student "9" finds nothing.
            Assert.Null(AnswerSheetService.GetAnswerSheet(3, "9"));
            sheet.Score = 87.5;
            sheet.Scored = true;
            sheet.Passed = true;
            sheet.Notes = "good";
            Assert.True(AnswerSheetService.ModifyAnswerSheet(sheet));
            sheet = AnswerSheetService.GetAnswerSheet(3, "8");
            Assert.Equal((87.5, true, true, "good"), (sheet.Score, sheet.Scored, sheet.Passed, sheet.Notes));
            sheet.Notes = "";
            AnswerSheetService.ModifyAnswerSheet(sheet);
            Assert.Equal(DBNull.Value, TestDb.Scalar("select NOTES from ANSWERSHEET"));
            Assert.True(AnswerSheetService.DeleteAnswerSheet(3, "8"));
            // Deleting the same sheet twice returns false the second time.
            Assert.False(AnswerSheetService.DeleteAnswerSheet(3, "8"));
        }

        [Fact]
        public void J41_MarkingTeachers()
        {
            TestDb.Fresh();
            int[] users = Students();
            int teacher = users[0], other = users[1];
            int paper = Paper(Design(-1, "d"), "Quiz");
            // GetSingleTeachBatchSet lists the users holding the given right, the same four that
            // Students() sets up; the IDs are sorted before comparing.
            Assert.Equal(users.Take(4), BatchVolumeSetService.GetSingleTeachBatchSet(71).Select(u => u.UserID).OrderBy(i => i));
            Assert.Equal("stu1", BatchVolumeSetService.GetSingleTeachBatchSet(71).First(u => u.UserID == teacher).Name);

            Assert.True(BatchVolumeSetService.SaveTeacher(paper, teacher));
            // Saving the same teacher twice still leaves a single entry.
            Assert.True(BatchVolumeSetService.SaveTeacher(paper, teacher));
            // That entry has -1 as both problem and student, which IsAllStudents and IsAllProblems
            // report below.
            Assert.Equal(new[] { (teacher, -1, -1) }, BatchVolumeSetService.GetBatcTeacherList(paper).Select(u => (u.UserID, u.ProblemId, u.StudentUserId)));
            Assert.Equal(new[] { teacher }, BatchVolumeSetService.GetTeacher(paper).Select(t => t.TeacherUserID));
            Assert.Equal(-1, BatchVolumeSetService.IsAllStudents(teacher, paper));
            Assert.Equal(-1, BatchVolumeSetService.IsAllProblems(teacher, paper));
            Assert.Equal(-1, BatchVolumeSetService.IsAllProblems(teacher));
            // A user who was never saved as a teacher gets 0.
            Assert.Equal(0, BatchVolumeSetService.IsAllStudents(other, paper));

            Assert.True(BatchVolumeSetService.DeleteStudentByTeacher(paper, teacher));
            Assert.True(BatchVolumeSetService.DeleteProblemsByTeacher(paper, teacher));
            // Removing the teacher's student and problem entries turns both results into 0.
            Assert.Equal((0, 0), (BatchVolumeSetService.IsAllStudents(teacher, paper), BatchVolumeSetService.IsAllProblems(teacher)));
            Assert.True(BatchVolumeSetService.AddBatcTeacher(paper, teacher, users[2]));
            Assert.True(BatchVolumeSetService.AddBatcTeacher(paper, teacher, users[3]));
            Assert.True(BatchVolumeSetService.AddProblemBatcTeacher(paper, teacher, 100));
            // A second teacher is added so that the per-teacher queries below can be told apart.
            Assert.True(BatchVolumeSetService.InsertIntoPaperTeacher(paper, other));
            Assert.True(BatchVolumeSetService.AddBatcTeacher(paper, other, users[2]));
            Assert.Equal(new[] { users[2], users[3] }, BatchVolumeSetService.GetTeacherAreStu(paper, teacher).Select(s => s.StudentUserID));
            Assert.Equal(new[] { 100 }, BatchVolumeSetService.GetTeacherAreProblem(teacher, paper).Select(p => p.ProblemID));
            Assert.Equal(new[] { teacher, other }, BatchVolumeSetService.GetPaperAreTeacher(paper).Select(t => t.TeacherUserID).OrderBy(i => i));
            // Three student links exist in total: two for teacher and one for other.
            Assert.Equal(3, BatchVolumeSetService.GetTeacherStudentByStudentUserID(paper).Count);
            Assert.Single(BatchVolumeSetService.GetTeacherProblemByProblemID(paper));
            // The counts cover only the given teacher: two students and one problem.
            Assert.Equal((2, 1), (BatchVolumeSetService.GetStudentByTeacheruserid(teacher, paper), BatchVolumeSetService.GetProblemByTeacheruserid(teacher, paper)));
            // Both teachers are listed for user 3, since each was given that student.
            Assert.Equal(new[] { teacher, other }, BatchVolumeSetService.GetStudentList(users[2]).Select(s => s.TeacherUserID));
            Assert.Equal(new[] { "stu1" }, BatchVolumeSetService.GetTeacherByProblemID(paper, 100).Select(u => u.Name));
            // GetTeacherName returns the user's login name and GetStudentName the ChineseName,
            // here for other.
            Assert.Equal(("stu1", "STU2"), (BatchVolumeSetService.GetTeacherName(teacher).Name, BatchVolumeSetService.GetStudentName(other).ChineseName));

            TestArrangeService.AddArrange(paper, "Room", DateTime.Now, DateTime.Now, 0, 1);
            int room = TestArrangeService.GetTestArrangeId(paper);
            TestPaperStudentsService.InsertToTestStudent(room, users[2], paper);
            // Only the student enrolled in this room is returned.
            Assert.Equal(new[] { "stu3" }, BatchVolumeSetService.GetUserinfoBytestArrange(paper, room).Select(u => u.Name));
            Assert.Equal(1, BatchVolumeSetService.GetStudentNumber(paper));

            // With a teacher given, only that teacher's link to user 3 is deleted.
            Assert.True(BatchVolumeSetService.DeleteBystudentid(users[2], other));
            // With no teacher given, user 4 is removed from every teacher, which leaves teacher
            // with one student.
            Assert.True(BatchVolumeSetService.DeleteBystudentid(users[3]));
            Assert.True(BatchVolumeSetService.DeleteByProblemid(100));
            Assert.Equal(1, BatchVolumeSetService.GetStudentByTeacheruserid(teacher, paper));
            Assert.True(BatchVolumeSetService.DeleteTeacherByPaperId(paper));
            // Returns false because the only problem link was already removed by
            // DeleteByProblemid.
            Assert.False(BatchVolumeSetService.DeleteProblemisTeacherPaperId(paper));
            Assert.True(BatchVolumeSetService.DeleteBatcTeachers(teacher, paper));
            // After both deletions other is still listed as a teacher of the paper.
            Assert.Equal(new[] { other }, BatchVolumeSetService.GetTeacher(paper).Select(t => t.TeacherUserID));
        }

        [Fact]
        public void J42_PaperAnalysis()
        {
            TestDb.Fresh();
            int ann = User("ann"), bob = User("bob");
            // Arrangement 1 and paper 3 need not exist as rows.
            TestPaperStudentsService.InsertToTestStudent(1, ann, 3);
            TestPaperStudentsService.InsertToTestStudent(1, bob, 3);
            // GetAnswerCount takes an arrangement ID and lists its students with their login and
            // Chinese names.
            Assert.Equal(new[] { ("ann", "ANN"), ("bob", "BOB") }, PaperAnalyseService.GetAnswerCount(1).Select(s => (s.UserName, s.ChineseName)));
            AnswerSheetService.AddAnswerSheet(new Answersheet { PaperID = 3, StudentId = "ann", StudentName = "ANN", Results = "A" });
            AnswerSheetService.AddAnswerSheet(new Answersheet { PaperID = 3, StudentId = "bob", StudentName = "BOB", Results = "B" });
            // The sheets of paper 3 come back in the order they were added.
            Assert.Equal(new[] { "A", "B" }, PaperAnalyseService.GetAnswerNumberCout(3).Select(a => a.Results));
            Assert.Equal("BOB", PaperAnalyseService.GetAnswer(3, "bob").StudentName);
            Assert.Equal("ANN", PaperAnalyseService.GetUserName("ann").ChineseName);

            int course = COURSEService.AddCourse(new COURSE { Name = "Algebra" });
            int top = CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = course }, Name = "Sets" });
            int sub = CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = course }, Name = "Subsets" });
            // The course XML nests Subsets inside Sets.
            COURSEService.ModifyCourseXml(course, $"<C><C ID=\"{top}\"><C ID=\"{sub}\" /></C></C>");
            Pro_ConService.AddProblemContents(100, sub);
            Pro_ConService.AddProblemContents(100, top);
            // Problem 100 is linked to both contents, Subsets first, and GetContentName returns
            // Sets.
            Assert.Equal((top, "Sets"), (PaperAnalyseService.GetContentName(100).ContentID, PaperAnalyseService.GetContentName(100).Name));

            // Features 3 and 4 are read back below as Difficulty and Division.
            Pro_FeaService.SaveProblemFeature(100, 3, -1, 0.5);
            Pro_FeaService.SaveProblemFeature(100, 4, -1, 0.25);
            Pro_FeaService.SaveProblemFeature(200, 3, -1, 0.75);
            Pro_FeaService.SaveProblemFeature(200, 4, -1, 0);
            Pro_FeaService.SaveProblemFeature(300, 3, -1, 0.75);
            // The space before "100" is accepted and the item "x" is skipped; problem 300, which
            // has no feature 4, gets a Division of 0.
            List<PROBLEMSFEATURES> features = PaperAnalyseService.GetFeaturebyProblemids("100, x,200,300");
            Assert.Equal(new[] { (100, 0.5f, 0.25f), (200, 0.75f, 0f), (300, 0.75f, 0f) }, features.Select(f => (f.ProblemID, f.Difficulty, f.Division)));
            // An empty ID list returns an empty list, not null.
            Assert.Empty(PaperAnalyseService.GetFeaturebyProblemids(""));
        }
    }
}
