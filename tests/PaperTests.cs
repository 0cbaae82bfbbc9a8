using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Nature.DAL;
using Nature.DAL.Util;
using Nature.Model;
using Xunit;

namespace Nature.Tests
{
    public class PaperTests
    {
        private static int Design(int subject, string name, bool template = false, int minutes = 90)
        {
            return PAPERDESIGNService.AddPaperDesign(new PAPERDESIGN { Subject = new SUBJECT { SubjectID = subject }, Name = name, PaperType = 1, Weight = 1.5f, Score = 100, TimeAllocated = minutes, PassingScore = 60, Template = template, Templatedescription = "t" });
        }

        private static int Paper(int design, string name, string description = "", DateTime? used = null)
        {
            return PAPERService.AddPaper(new PAPER { PaperDesign = new PAPERDESIGN { PaperDesignID = design }, Name = name, Problems = "1,2", Description = description, DateUsed = used, FixedTime = true });
        }

        private static int User(string name)
        {
            return USERService.AddUser(new USERINFO { Name = name, Password = "pw", ChineseName = name.ToUpperInvariant() });
        }

        private static object Scalar(string sql, params object[] nameValues)
        {
            IDBHelper db = DBUtil.GetInstance();
            return db.ExecuteScalar(sql, Enumerable.Range(0, nameValues.Length / 2).Select(i => db.MakeInParam((string)nameValues[2 * i], nameValues[2 * i + 1])).ToArray());
        }

        [Fact]
        public void J33_PaperDesigns()
        {
            TestDb.Fresh();
            int math = SUBJECTService.AddSubject(new SUBJECT { Name = "Math" });
            int plain = Design(math, "Midterm"), template = Design(math, "Standard", true), general = Design(-1, "General", true);
            PAPERDESIGN read = PAPERDESIGNService.GetPaperDesign(plain);
            Assert.Equal(("Midterm", 1.5f, 90, 60f, "Math"), (read.Name, read.Weight, read.TimeAllocated, read.PassingScore, read.Subject.Name));
            Assert.Null(PAPERDESIGNService.GetPaperDesign(999));
            Assert.Equal(new[] { "Midterm", "Standard", "General" }, PAPERDESIGNService.GetAllPaperDesigns().Select(d => d.Name));
            Assert.Equal(new[] { "Standard" }, PAPERDESIGNService.GetAllPaperDesignsTemplate().Select(d => d.Name));
            read.TimeAllocated = 45;
            read.Name = "ignored";
            Assert.True(PAPERDESIGNService.ModifyPaperDesign(read));
            Assert.Equal((45, "Midterm"), (PAPERDESIGNService.GetPaperDesign(plain).TimeAllocated, PAPERDESIGNService.GetPaperDesign(plain).Name));
            Assert.True(PAPERDESIGNService.ModifyTemplete(template));
            Assert.Empty(PAPERDESIGNService.GetAllPaperDesignsTemplate());
            int paper = Paper(plain, "Midterm");
            Assert.Equal(plain, PAPERDESIGNService.GetpaperDesignBypaperID(paper).PaperDesignID);
            Assert.Null(PAPERDESIGNService.GetpaperDesignBypaperID(999));
            Assert.True(PAPERDESIGNService.ModifyTimeAllocated(paper, 120));
            Assert.Equal(120, PAPERDESIGNService.GetPaperDesign(plain).TimeAllocated);
            Assert.True(PAPERDESIGNService.DelPaperDesign(general));
            Assert.False(PAPERDESIGNService.DelPaperDesign(general));
        }

        [Fact]
        public void J34_PapersAreAddedReadModifiedAndDropped()
        {
            TestDb.Fresh();
            int design = Design(-1, "Final");
            int paper = Paper(design, "Final A", "3,5", new DateTime(2024, 6, 1));
            PAPER read = PAPERService.GetPaper(paper);
            Assert.Equal(("Final A", "1,2", "3,5", new DateTime(2024, 6, 1), true, false, "Final"), (read.Name, read.Problems, read.Description, read.DateUsed.Value, read.FixedTime, read.AutoChange, read.PaperDesign.Name));
            Assert.Null(PAPERService.GetPaper(999));
            Assert.Equal("3,5", PAPERService.GetCourseIDs(design));
            Assert.Null(PAPERService.GetCourseIDs(999));
            PAPER byDesign = PAPERService.GetpaperByDesignID(design);
            Assert.Equal((paper, "Final A", "3,5", true, design), (byDesign.PaperID, byDesign.Name, byDesign.Description, byDesign.FixedTime, byDesign.PaperDesign.PaperDesignID));
            read.Name = "Final B";
            read.DateUsed = null;
            Assert.True(PAPERService.ModifyPaper(read));
            Assert.Equal(("Final B", (DateTime?)null), (PAPERService.GetPaper(paper).Name, PAPERService.GetPaper(paper).DateUsed));
            Assert.True(PAPERService.SaveLimitSetting(0, 1, paper, "30,60"));
            Assert.Equal(("30,60", false, true), (PAPERService.GetPaper(paper).Problems, PAPERService.GetPaper(paper).FixedTime, PAPERService.GetPaper(paper).AutoChange));
            Assert.False(PAPERService.SaveLimitSetting(0, 1, 999, ""));

            int arrange = TestArrangeService.AddArrange(paper, "Room 1", DateTime.Now, DateTime.Now.AddHours(1), 0, 1);
            TestPaperStudentsService.InsertToTestStudent(TestArrangeService.GetTestArrangeId(paper), 5, paper);
            TestSettingService.InsertTestSettingInfo(paper, "s");
            PaperPrintSettingService.SavePaperPrintSetting(paper, "p");
            BatchVolumeSetService.SaveTeacher(paper, 7);
            AnswerSheetService.AddAnswerSheet(new Answersheet { PaperID = paper, StudentId = "5", StudentName = "s", Results = "r" });
            Assert.True(PAPERService.DelPaper(paper));
            Assert.Null(PAPERService.GetPaper(paper));
            foreach (string table in new[] { "TestArrange", "TestStudent", "TestSetting", "PaperPrintSetting", "PaperTeacher", "PaperTeacherProblem", "PaperTeacherStudent", "ANSWERSHEET" })
            {
                Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from " + table)));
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
            int p3 = Paper(artDesign, "Colour quiz", "5,7", new DateTime(2024, 3, 10));
            int p4 = Paper(mathDesign, "Algebra final", "13", new DateTime(2024, 4, 10));

            KeyValuePair<List<PAPER>, int> Query(string subject, string course, string from, string to, string name, int start, int limit)
            {
                return PAPERService.QueryPaper(subject, course, from, to, name, start, limit).Single();
            }
            var page = Query("0", "0", null, null, null, 0, 2);
            Assert.Equal(new[] { p4, p3 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(4, page.Value);
            Assert.Equal(new[] { p2, p1 }, Query("0", "", null, null, null, 2, 2).Key.Select(p => p.PaperID));
            Assert.Equal("m", Query("0", "0", null, null, null, 3, 2).Key.Single().PaperDesign.Name);
            page = Query(art.ToString(), "0", null, null, null, 0, 10);
            Assert.Equal(new[] { p3 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(1, page.Value);
            page = Query("0", "3", null, null, null, 0, 10);
            Assert.Equal(new[] { p2, p1 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(2, page.Value);
            Assert.Equal(new[] { p3, p2 }, Query("0", "5,9", null, null, null, 0, 10).Key.Select(p => p.PaperID));
            page = Query("0", "0", "2024-02-01", "2024-03-31", null, 0, 10);
            Assert.Equal(new[] { p3, p2 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(2, page.Value);
            page = Query("0", "0", null, null, "algebra", 1, 10);
            Assert.Equal(new[] { p1 }, page.Key.Select(p => p.PaperID));
            Assert.Equal(2, page.Value);
        }

        [Fact]
        public void J35_PrintSettingsAndTemplates()
        {
            TestDb.Fresh();
            Assert.Equal("", PaperPrintSettingService.GetPaperPrintSetting(4));
            Assert.True(PaperPrintSettingService.SavePaperPrintSetting(4, "a4"));
            Assert.Equal("a4", PaperPrintSettingService.GetPaperPrintSetting(4));
            Assert.True(PaperPrintSettingService.SavePaperPrintSetting(4, "a3"));
            Assert.Equal("a3", PaperPrintSettingService.GetPaperPrintSetting(4));
            Assert.Equal(1, Convert.ToInt32(Scalar("select count(*) from PaperPrintSetting")));

            Assert.True(PaperPrintSettingService.IsOnlyName("wide"));
            Assert.True(PaperPrintSettingService.AddTemplate("wide", "w"));
            Assert.True(PaperPrintSettingService.AddTemplate("narrow", "n"));
            Assert.False(PaperPrintSettingService.IsOnlyName("wide"));
            var templates = PaperPrintSettingService.GetTemplateList();
            Assert.Equal(("wide", "narrow"), (templates[-1], templates[-2]));
            Assert.True(PaperPrintSettingService.UpdateTemplate(-2, "slim", "s"));
            Assert.Equal(("slim", "s"), (PaperPrintSettingService.GetTemplateList()[-2], PaperPrintSettingService.GetPaperPrintSetting(-2)));
            Assert.True(PaperPrintSettingService.DeletePaperPrintSettings(-1));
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
            TestArrangeService.AddArrange(paper, "Morning", begin, begin.AddHours(2), 0, admin);
            TestArrangeService.AddArrange(paper, "Afternoon", begin.AddHours(4), begin.AddHours(6), 1, admin);
            int morning = TestArrangeService.GetArrangeNameList(paper)[0].TestArrangeID, afternoon = TestArrangeService.GetTestArrangeId(paper);
            TestPaperStudentsService.InsertToTestStudent(morning, 11, paper);
            TestPaperStudentsService.InsertToTestStudent(morning, 12, paper);

            List<TestArrange> arranges = new TestArrangeService().GetTestArrange(paper);
            Assert.Equal(new[] { ("Morning", "ADMIN(admin)", 2), ("Afternoon", "ADMIN(admin)", 0) }, arranges.Select(a => (a.TestArrangeName, a.AdminUserName, a.Studentcount)));
            TestArrange read = TestArrangeService.GetTestArrangeByID(afternoon);
            Assert.Equal((begin.AddHours(4), 1, false), (read.TestBeginTime, read.IsFreeTimeStart, read.AlreadyTest));
            Assert.Null(TestArrangeService.GetTestArrangeByID(999));
            Assert.Equal(new[] { "Morning", "Afternoon" }, TestArrangeService.GetArrangeNameList(paper).Select(a => a.TestArrangeName));
            Assert.Equal(("Afternoon", begin.AddHours(6)), (TestArrangeService.GetTestArrangeTime(paper).TestArrangeName, TestArrangeService.GetTestArrangeTime(paper).TestEndTime));
            Assert.Equal(90, TestArrangeService.GetPaperTotalTime(paper).TimeAllocated);
            Assert.Equal(2, TestArrangeService.GetTestArrangeNumber(paper));
            Assert.Equal(design, TestArrangeService.GetPaperBypaperdesignid(paper));
            Assert.Equal(90, TestArrangeService.GetTimellocated(paper));
            Assert.True(TestArrangeService.UpdatePaperBypaperdesignid(design, 100));
            Assert.Equal(100, TestArrangeService.GetTimellocated(paper));
            Assert.Equal((2, 2), (TestArrangeService.GetArrangeOrStudentsCount(paper, 1), TestArrangeService.GetArrangeOrStudentsCount(paper, 2)));

            Assert.True(TestArrangeService.UpdateArrange(afternoon, "Evening", begin.AddHours(8), begin.AddHours(9), 0, admin, paper));
            Assert.False(TestArrangeService.UpdateArrange(afternoon, "Evening", begin, begin, 0, admin, paper + 1));
            Assert.Equal("Evening", TestArrangeService.GetTestArrangeByID(afternoon).TestArrangeName);
            Assert.True(TestArrangeService.DeleteStudentPerson(morning));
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
            var starts = new[] { ("soon", now.AddMinutes(25)), ("later", now.AddMinutes(35)), ("running", now.AddMinutes(-10)), ("over", now.AddMinutes(-120)) };
            foreach (var (name, start) in starts)
            {
                TestArrangeService.AddArrange(paper, name, start, start.AddMinutes(60), 0, 1);
                TestPaperStudentsService.InsertToTestStudent(TestArrangeService.GetTestArrangeId(paper), 8, paper);
            }
            Assert.Equal(new[] { "Quiz--soon", "Quiz--running" }, TestArrangeService.GetTestArrangeByStudentID(8).Select(a => a.TestArrangeName));
            int running = TestArrangeService.GetArrangeNameList(paper)[2].TestArrangeID;
            ExamControlService.UpdateStudentCommitInfo(running, 8, 1);
            Assert.Equal(new[] { "Quiz--soon" }, TestArrangeService.GetTestArrangeByStudentID(8).Select(a => a.TestArrangeName));
            Assert.Empty(TestArrangeService.GetTestArrangeByStudentID(9));
        }
    }
}
