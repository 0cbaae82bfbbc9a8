/*
 * xUnit tests that drive the course data-access services against a test database: courses, their
 * contents and hierarchy XML, subject, group and user links, syllabus weights and problem feature
 * values, plus the logger and the ID-joining helper. Every test that touches the database calls
 * TestDb.Fresh first, then builds rows through the Course and Content helpers or the services' Add
 * methods. The IDs those return feed later calls and assertions. Several assertions pin down edge
 * behaviour: unknown IDs, empty lists, repeated deletes, and the -1 subject or course ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nature.DAL;
using Nature.DAL.Util;
using Nature.Model;
using Xunit;

namespace Nature.Tests
{
    public class CourseTests
    {
        /// <summary>
        /// Adds a course and returns the ID from AddCourse, which the tests use as the course's ID.
        /// A null code makes the name serve as the course code, so courses with different names
        /// also have different codes. The hierarchy starts as an empty COURSE element. The key
        /// subject defaults to 1.
        /// </summary>
        private static int Course(string name, int keySubject = 1, int sensitive = 0, string code = null)
        {
            return COURSEService.AddCourse(new COURSE { Name = name, KeySubjectID = keySubject, Subjectsensitive = sensitive, CourseCode = code ?? name, Contenthieyarchy = "<COURSE />" });
        }

        /// <summary>
        /// Adds a content row that points at its course through a COURSE carrying only the ID. The
        /// parent defaults to 0. ModifyCourseXml later rewrites parents and levels from the
        /// hierarchy XML.
        /// </summary>
        private static int Content(int course, string name, int parent = 0)
        {
            return CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = course }, Name = name, ParentContentId = parent });
        }

        [Fact]
        public void J04_LoggerAppendsTimedLines()
        {
            // The logger writes to this fixed path. Deleting the file first leaves only this
            // test's two lines to check.
            string file = "c:\\naturelog.txt";
            File.Delete(file);
            Logger.getInstance().WriteLog(Logger.LEVEL._ERROR, "Source.Method", "first");
            // The source argument need not be a string: 42 is written as "[42]".
            Logger.getInstance().WriteLog(Logger.LEVEL._INFO, 42, "second");
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            // A line is a bracketed timestamp to the millisecond, then the enum name of the level
            // with its underscore, then the source, then the message directly after the last
            // bracket.
            Assert.Matches(@"^\[\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}\]\[_ERROR\]\[Source\.Method\]first$", lines[0]);
            // Only the end of the line is checked, because the timestamp varies.
            Assert.EndsWith("][_INFO][42]second", lines[1]);
        }

        [Fact]
        public void J05_IdListsAreJoined()
        {
            // The one-argument overload separates the IDs with commas.
            Assert.Equal("1,2,3", DALUtil.Join(new[] { 1, 2, 3 }));
            Assert.Equal("4;5", DALUtil.Join(";", new[] { 4, 5 }));
            // An empty array gives an empty string, not null.
            Assert.Equal("", DALUtil.Join(",", new int[0]));
            // The generic overload also takes a List.
            Assert.Equal("6,7", DALUtil.Join<int>(",", new List<int> { 6, 7 }));
        }

        [Fact]
        public void J07_CoursesAreAddedFoundModifiedAndDropped()
        {
            TestDb.Fresh();
            int math = SUBJECTService.AddSubject(new SUBJECT { Name = "Math" });
            int algebra = Course("Algebra", math);
            int geometry = Course("Geometry", math);
            Cour_SubService.AddCourseSubjects(algebra, math);
            // Geometry is linked only to subject -1, not to math.
            Cour_SubService.AddCourseSubjects(geometry, -1);

            COURSE read = COURSEService.GetCourseById(algebra);
            Assert.Equal("Algebra", read.Name);
            Assert.Equal(math, read.KeySubjectID);
            // An unknown ID gives null rather than an exception.
            Assert.Null(COURSEService.GetCourseById(999));
            Assert.Equal(new[] { "Algebra", "Geometry" }, COURSEService.GetAllCourses().Select(c => c.Name));
            // With true, the hierarchy XML is filled in on each course.
            Assert.Equal("<COURSE />", COURSEService.GetAllCourses(true)[0].Contenthieyarchy);
            // Both courses are counted, though only Algebra has a math link: both have math as
            // their key subject.
            Assert.Equal(2, COURSEService.GetCourseBySubID(math));
            Assert.Equal(2, COURSEService.GetCoursesBySubID(math).Count);
            // The second argument is a comma-separated list of course IDs to leave out. The stray
            // "x" is tolerated, so only Geometry remains.
            Assert.Equal(new[] { geometry }, COURSEService.GetCoursesBySubID(math, algebra + ",x").Select(c => c.CourseID));
            // Subject 0 with an empty exclusion list returns both courses.
            Assert.Equal(new[] { algebra, geometry }, COURSEService.GetCoursesBySubID(0, "").Select(c => c.CourseID));

            CourseGroupService.AddCourseGroup(7, geometry);
            // With a group ID as second argument, courses already in group 7 are left out, so only
            // Algebra remains.
            Assert.Equal(new[] { algebra }, COURSEService.GetCoursesBySubID(math, 7).Select(c => c.CourseID));
            // User 3 joins group 7 directly in GROUPUSER.
            DBUtil.GetInstance().ExecuteNonQuery("insert into GROUPUSER (GROUPID,USERID) values (7,3)");
            CoursesUserService.AddCourseUser(3, algebra);
            // The result joins the direct enrolment (Algebra) with the group course (Geometry).
            // Their order is not fixed, so they are sorted before comparing.
            Assert.Equal(new[] { algebra, geometry }, COURSEService.GetCoursesByUserID(3).Select(c => c.CourseID).OrderBy(i => i));
            Assert.Equal(new[] { geometry }, COURSEService.GetCoursesByUserID(3, 99).Select(c => c.CourseID));
            // Only courses reached through group membership are returned, so the directly enrolled
            // Algebra is absent.
            Assert.Equal(new[] { geometry }, COURSEService.GetGroupCoursesByUserID(3));

            read.Name = "Linear algebra";
            read.CourseCode = "LA";
            Assert.True(COURSEService.ModifyCourse(read));
            // The new name is read back through a freshly added content of the renamed course.
            Assert.Equal("Linear algebra", COURSEService.GetCourseNameByContentID(Content(algebra, "Vectors")));
            Assert.Null(COURSEService.GetCourseNameByContentID(999));

            Assert.True(COURSEService.DelCourse(geometry));
            Assert.Equal(new[] { "Linear algebra" }, COURSEService.GetAllCourses().Select(c => c.Name));
            // Dropping Geometry also removes its link to group 7.
            Assert.Empty(CourseGroupService.GetCoursesByGroupID(7));
        }

        [Fact]
        public void CourseCodesAndNamesClashOnlyWithOtherCourses()
        {
            TestDb.Fresh();
            int algebra = Course("Algebra", code: "A1");
            Course("Geometry", code: "G1");
            // True means a clash. With no course to exclude, A1 clashes with Algebra.
            Assert.True(COURSEService.CheckCourseCode("A1", null));
            // Excluding Algebra's own ID, its own code no longer counts as a clash.
            Assert.False(COURSEService.CheckCourseCode("A1", algebra.ToString()));
            Assert.True(COURSEService.CheckCourseCode("G1", algebra.ToString()));
            // An unknown code with an empty exclusion gives no clash.
            Assert.False(COURSEService.CheckCourseCode("Z9", ""));
            // "algebra" matches "Algebra", so the name check here ignores case.
            Assert.True(COURSEService.CheckCourseNameExist("algebra", null));
            Assert.False(COURSEService.CheckCourseNameExist("Algebra", algebra.ToString()));
            Assert.True(COURSEService.CheckCourseNameExist("Geometry", algebra.ToString()));
        }

        [Fact]
        public void ModifyCourseXmlGivesContentsTheirParentsAndLevels()
        {
            TestDb.Fresh();
            int course = Course("Algebra");
            int a = Content(course, "a"), a1 = Content(course, "a1"), a11 = Content(course, "a11"), b = Content(course, "b");
            // Nesting sets the tree: a holds a1, which holds a11, and b is a second top-level
            // node.
            string xml = $"<COURSE><CONTENT ID=\"{a}\"><CONTENT ID=\"{a1}\"><CONTENT ID=\"{a11}\" /></CONTENT></CONTENT><CONTENT ID=\"{b}\" /></COURSE>";
            Assert.True(COURSEService.ModifyCourseXml(course, xml));
            // The XML is stored and returned exactly as given.
            Assert.Equal(xml, COURSEService.GetContentHierarchy(course));
            CONTENT deepest = CONTENTService.GetContentByID(a11);
            // Levels count from 0 at the top, so a11, two steps down, has level 2 and parent a1.
            Assert.Equal((a1, 2), (deepest.ParentContentId, deepest.Level));
            Assert.Equal((a, 1), (CONTENTService.GetContentByID(a1).ParentContentId, CONTENTService.GetContentByID(a1).Level));
            // Given the course ID as a string, only the top-level contents a and b come back.
            Assert.Equal(new[] { "a", "b" }, CONTENTService.GetContentsByCouID(course.ToString()).Select(c => c.Name));
            // An unknown course gives false.
            Assert.False(COURSEService.ModifyCourseXml(999, xml));
        }

        [Fact]
        public void DroppingACourseOrContentLeavesNothingOfIt()
        {
            TestDb.Fresh();
            int kept = Course("Kept"), gone = Course("Gone");
            int keptContent = Content(kept, "k");
            int a = Content(gone, "a"), a1 = Content(gone, "a1"), b = Content(gone, "b");
            // Element names do not matter here: <C> works like CONTENT, and only nesting and ID
            // attributes are used.
            COURSEService.ModifyCourseXml(gone, $"<C><C ID=\"{a}\"><C ID=\"{a1}\" /></C><C ID=\"{b}\" /></C>");
            foreach (int content in new[] { keptContent, a, a1, b })
            {
                // Each content gets one problem link, to problem content*10, and one syllabus row
                // under subject -1.
                Pro_ConService.AddProblemContents(content * 10, content);
                SYSLLABUSService.AddSyllabus(new SYSLLABUS { Content = new CONTENT { ContentID = content }, Subject = new SUBJECT { SubjectID = -1 }, Defaultweight = 1 });
            }

            Assert.True(CONTENTService.DelContent(a));
            // Deleting a also deletes its child a1, leaving b as the course's only content.
            Assert.Equal(new[] { b }, CONTENTService.GetIDsByCouID(gone));
            // The problem links of a and a1 go with them: 4 rows minus 2 leaves 2. The syllabus
            // rows drop the same way.
            Assert.Equal(2, Convert.ToInt32(TestDb.Scalar("select count(*) from PROBLEMSCONTENTS")));
            Assert.Equal(2, Convert.ToInt32(TestDb.Scalar("select count(*) from SYLLABUS")));

            Cour_SubService.AddCourseSubjects(gone, -1);
            CourseGroupService.AddCourseGroup(1, gone);
            CoursesUserService.AddCourseUser(1, gone);
            // Dropping the course removes its contents with their problem links and syllabus rows,
            // plus its subject, group and user links. The kept course's rows stay, one in each
            // table.
            Assert.True(COURSEService.DelCourse(gone));
            Assert.Equal(new[] { "Kept" }, COURSEService.GetAllCourses().Select(c => c.Name));
            Assert.Equal(new[] { keptContent }, CONTENTService.GetAllContents().Select(c => c.ContentID));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select count(*) from PROBLEMSCONTENTS")));
            Assert.Equal(1, Convert.ToInt32(TestDb.Scalar("select count(*) from SYLLABUS")));
            Assert.Empty(Cour_SubService.GetSubjectIDs(gone));
            Assert.Empty(CourseGroupService.GetAllCourseGroups());
            Assert.Empty(CoursesUserService.GetCoursesUsers());
        }
    
        /// <summary>
        /// Reads the stored value for one problem, feature and subject through parameters. It
        /// returns null when the lookup yields nothing, which the tests use to prove a row is gone.
        /// </summary>
        private static double? Value(int problem, int feature, int subject)
        {
            object found = DBUtil.GetInstance().ExecuteScalar("select [VALUE] from PROBLEMSFEATURES where PROBLEMID=@p and FEATUREID=@f and SUBJECTID=@s",
                DBUtil.GetInstance().MakeInParam("p", problem), DBUtil.GetInstance().MakeInParam("f", feature), DBUtil.GetInstance().MakeInParam("s", subject));
            return found == null ? (double?)null : Convert.ToDouble(found);
        }

        [Fact]
        public void AdjustCourseRelationSubjectsMovesWeightsLinksAndValues()
        {
            TestDb.Fresh();
            int s1 = SUBJECTService.AddSubject(new SUBJECT { Name = "s1" }), s2 = SUBJECTService.AddSubject(new SUBJECT { Name = "s2" });
            int s3 = SUBJECTService.AddSubject(new SUBJECT { Name = "s3" });
            int course = Course("Algebra", s1);
            int content = Content(course, "a");
            Cour_SubService.AddCourseSubjects(course, -1);
            SYSLLABUSService.AddSyllabus(new SYSLLABUS { Content = new CONTENT { ContentID = content }, Subject = new SUBJECT { SubjectID = -1 }, Defaultweight = 2.5f });
            // Features are inserted by SQL that returns the new ID via @@identity. This one is
            // subject-sensitive, the next one is not.
            int sensitive = Convert.ToInt32(DBUtil.GetInstance().ExecuteScalar("insert into FEATURE (NAME,SUBJECTSENSITIVE) values ('level',1) select @@identity"));
            int plain = Convert.ToInt32(DBUtil.GetInstance().ExecuteScalar("insert into FEATURE (NAME,SUBJECTSENSITIVE) values ('size',0) select @@identity"));
            Pro_ConService.AddProblemContents(100, content);
            // Both feature values start under subject -1: 3 for the sensitive feature, 4 for the
            // plain one.
            Pro_FeaService.SaveProblemFeature(100, sensitive, -1, 3);
            Pro_FeaService.SaveProblemFeature(100, plain, -1, 4);

            // Moving from the -1 state to subjects s1 and s2 replaces the -1 link with both
            // subjects. The 2.5 weight is copied to each, and the sensitive value 3 is copied to
            // s1 and s2 and removed from -1.
            Assert.True(COURSEService.AdjustCourseRelationSubjects(course, 0, 1, s1, s1 + "," + s2));
            Assert.Equal(new[] { s1, s2 }, Cour_SubService.GetSubjectIDs(course).OrderBy(i => i));
            Assert.Equal(new[] { 2.5f, 2.5f }, SYSLLABUSService.GetSyllabusByConID(content).Select(s => s.Defaultweight));
            Assert.Equal((3.0, 3.0, (double?)null), (Value(100, sensitive, s1), Value(100, sensitive, s2), Value(100, sensitive, -1)));
            // The plain feature is not subject-sensitive, so its value stays under -1.
            Assert.Equal(4.0, Value(100, plain, -1));

            // Replacing s1,s2 with s2,s3 drops s1 and its feature value, while s2 keeps its value
            // 3.
            Assert.True(COURSEService.AdjustCourseRelationSubjects(course, 1, 1, s1, s2 + "," + s3));
            Assert.Equal(new[] { s2, s3 }, Cour_SubService.GetSubjectIDs(course).OrderBy(i => i));
            Assert.Null(Value(100, sensitive, s1));
            Assert.Equal(3.0, Value(100, sensitive, s2));

            Pro_FeaService.SaveProblemFeature(100, sensitive, s2, 5);
            // Going back to no subjects leaves one -1 link and -1 syllabus rows. The value 5 saved
            // for s2 moves to -1, and the s2 row is removed.
            Assert.True(COURSEService.AdjustCourseRelationSubjects(course, 1, 0, s2, ""));
            Assert.Equal(new[] { -1 }, Cour_SubService.GetSubjectIDs(course));
            Assert.Equal(new[] { -1 }, SYSLLABUSService.GetSyllabusByConID(content).Select(s => s.Subject.SubjectID));
            Assert.Equal((5.0, (double?)null), (Value(100, sensitive, -1), Value(100, sensitive, s2)));
        }

        [Fact]
        public void FeatureDefaultValuesAreAddedAndRemovedForACoursesProblems()
        {
            TestDb.Fresh();
            int course = Course("Algebra"), other = Course("Other");
            Cour_SubService.AddCourseSubjects(course, -1);
            Pro_ConService.AddProblemContents(100, Content(course, "a"));
            Pro_ConService.AddProblemContents(200, Content(other, "b"));
            int feature = Convert.ToInt32(DBUtil.GetInstance().ExecuteScalar("insert into FEATURE (NAME,[SYSTEM]) values ('size',0) select @@identity"));
            // The default 1.5 is written under -1 only for problems of this course's contents;
            // problem 200 of the other course gets nothing.
            Assert.True(COURSEService.InsertFeatureDefaltValues(course, feature, 1.5f));
            Assert.Equal(1.5, Value(100, feature, -1));
            Assert.Null(Value(200, feature, -1));
            Pro_FeaService.SaveProblemFeature(200, feature, -1, 2);
            // Deleting removes values only for this course's problems, so problem 200 keeps its 2.
            Assert.True(COURSEService.DeleteFeatureValues(course, feature));
            Assert.Null(Value(100, feature, -1));
            Assert.Equal(2.0, Value(200, feature, -1));
        }

        [Fact]
        public void J08_CourseSubjectLinks()
        {
            TestDb.Fresh();
            // Links take any IDs; no course or subject rows are needed.
            Assert.True(Cour_SubService.AddCourseSubjects(5, 1));
            Assert.True(Cour_SubService.AddCourseSubjects(5, 2));
            Assert.True(Cour_SubService.AddCourseSubjects(6, 2));
            Assert.Equal(new[] { 1, 2 }, Cour_SubService.GetSubjectIDs(5));
            Assert.Equal(new[] { 1, 2 }, Cour_SubService.GetCourseSubjectByCourseID(5).Select(l => l.SubjectID));
            Assert.Equal(new[] { 5, 6 }, Cour_SubService.GetCourseSubjectBySubjectID(2).Select(l => l.CourseID));
            // Lastupdated is stamped near the current time on insert.
            Assert.True(Cour_SubService.GetCourseSubjectBySubjectID(2)[0].Lastupdated > DateTime.Now.AddMinutes(-1));
            Assert.True(Cour_SubService.DelCourseSubjectsByCouID(5));
            // A repeated delete finds no rows and gives false.
            Assert.False(Cour_SubService.DelCourseSubjectsByCouID(5));
            Assert.Empty(Cour_SubService.GetSubjectIDs(5));
        }

        [Fact]
        public void J09_CourseGroupLinks()
        {
            TestDb.Fresh();
            int algebra = Course("Algebra"), geometry = Course("Geometry");
            Assert.True(CourseGroupService.AddCourseGroup(1, algebra));
            // Group 2 is linked to course -1.
            Assert.True(CourseGroupService.AddCourseGroup(2, -1));
            Assert.True(CourseGroupService.AddCourseGroup(3, geometry));
            Assert.Equal(3, CourseGroupService.GetAllCourseGroups().Count);
            Assert.Equal(new[] { algebra }, CourseGroupService.GetCoursesByGroupID(1));
            Assert.Equal(new[] { 1 }, CourseGroupService.GetGroupsByCourseID(algebra));
            Assert.Equal(new[] { "Algebra" }, CourseGroupService.GetCourseByGroupID(1).Select(c => c.Name));
            // The -1 link makes group 2 list every course.
            Assert.Equal(new[] { "Algebra", "Geometry" }, CourseGroupService.GetCourseByGroupID(2).Select(c => c.Name));
            Assert.True(CourseGroupService.DelCourseGroup(1, algebra));
            // Deleting a link that is already gone gives false. The same holds for the group-wide
            // delete below.
            Assert.False(CourseGroupService.DelCourseGroup(1, algebra));
            Assert.True(CourseGroupService.DelCourseGroupByGroupID(2));
            Assert.False(CourseGroupService.DelCourseGroupByGroupID(2));
            Assert.True(CourseGroupService.DelCourseGroupByCourseID(geometry));
            Assert.Empty(CourseGroupService.GetAllCourseGroups());
        }

        [Fact]
        public void J10_CourseUserLinks()
        {
            TestDb.Fresh();
            Assert.True(CoursesUserService.AddCourseUser(1, 5));
            Assert.True(CoursesUserService.AddCourseUser(1, 6));
            Assert.True(CoursesUserService.AddCourseUser(2, 6));
            // RoleID is 0 when not given, and the rows come back in the order shown.
            Assert.Equal(new[] { (1, 5, 0), (1, 6, 0), (2, 6, 0) }, CoursesUserService.GetCoursesUsers().Select(c => (c.UserID, c.CourseID, c.RoleID)));
            Assert.Equal(new[] { 5, 6 }, CoursesUserService.GetCoursesByuserID(1));
            Assert.Equal(new[] { 1, 2 }, CoursesUserService.GetUsersBycourseID(6));
            Assert.True(CoursesUserService.DelCourseUser(1, 5));
            Assert.False(CoursesUserService.DelCourseUser(1, 5));
            // Removes user 1's remaining link, to course 6.
            Assert.True(CoursesUserService.DelCourseUserByuserID(1));
            Assert.True(CoursesUserService.DelCourseUserBycourseID(6));
            Assert.False(CoursesUserService.DelCourseUserBycourseID(6));
            Assert.Empty(CoursesUserService.GetCoursesUsers());
        }

        [Fact]
        public void J11_ContentsOfACourse()
        {
            TestDb.Fresh();
            int course = Course("Algebra");
            int a = Content(course, "Sets"), b = Content(course, "Maps"), b1 = Content(course, "Inverses");
            // Sets and Maps are top level, and Inverses sits under Maps.
            COURSEService.ModifyCourseXml(course, $"<C><C ID=\"{a}\" /><C ID=\"{b}\"><C ID=\"{b1}\" /></C></C>");
            Assert.Equal(3, CONTENTService.GetAllContents().Count);
            CONTENT read = CONTENTService.GetContentByID(b1);
            // The read fills in the course name, and Inverses has level 1 under Maps.
            Assert.Equal(("Inverses", b, 1, "Algebra"), (read.Name, read.ParentContentId, read.Level, read.Course.Name));
            Assert.Null(CONTENTService.GetContentByID(999));
            // The string argument lists content IDs to leave out. Excluding Sets leaves the other
            // two, joined with commas.
            Assert.Equal(b + "," + b1, CONTENTService.GetContentByID(a.ToString(), course));
            Assert.Equal(a + "," + b + "," + b1, CONTENTService.GetContentByID("", course));
            // An empty course string gives an empty list.
            Assert.Empty(CONTENTService.GetContentsByCouID(""));
            Assert.Equal(course, CONTENTService.GetCourseID(a));
            // An unknown content gives -1 rather than null.
            Assert.Equal(-1, CONTENTService.GetCourseID(999));
            Assert.Equal(new[] { a, b, b1 }, CONTENTService.GetIDsByCouID(course));
            Assert.Equal("Maps", CONTENTService.GetContentName(b, course));
            // A name lookup with the wrong course gives null.
            Assert.Null(CONTENTService.GetContentName(b, course + 1));
            Assert.Equal("Sets", CONTENTService.GetContentName(a));
            Assert.Null(CONTENTService.GetContentName(999));
            Pro_ConService.AddProblemContents(100, b1);
            Pro_ConService.AddProblemContents(100, b);
            // The path runs from the course name through the parent to the child, each part
            // followed by a backslash.
            Assert.Equal("Algebra\\Maps\\Inverses\\", CONTENTService.GetConIdNameByproID(100));
            // A problem with no content links gives an empty string.
            Assert.Equal("", CONTENTService.GetConIdNameByproID(200));
            Assert.True(CONTENTService.ModifyContent(new CONTENT { ContentID = a, Name = "Sets and classes" }));
            // An unknown content ID gives false.
            Assert.False(CONTENTService.ModifyContent(new CONTENT { ContentID = 999, Name = "x" }));
            Assert.Equal("Sets and classes", CONTENTService.GetContentName(a));
        }

        [Fact]
        public void J12_SyllabusWeights()
        {
            TestDb.Fresh();
            int s1 = SUBJECTService.AddSubject(new SUBJECT { Name = "s1" }), s2 = SUBJECTService.AddSubject(new SUBJECT { Name = "s2" });
            int course = Course("Algebra");
            int a = Content(course, "a"), b = Content(course, "b");
            // Builds a syllabus row for one content and subject, with Requirement fixed at 1.
            SYSLLABUS Weight(int content, int subject, float weight) => new SYSLLABUS { Content = new CONTENT { ContentID = content }, Subject = new SUBJECT { SubjectID = subject }, Defaultweight = weight, Requirement = 1 };
            Assert.True(SYSLLABUSService.AddSyllabus(Weight(a, s1, 2)));
            Assert.True(SYSLLABUSService.AddSyllabus(Weight(a, -1, 1)));
            Assert.True(SYSLLABUSService.AddSyllabus(Weight(b, s1, 0.5f)));
            Assert.Equal(3, SYSLLABUSService.GetAllSyllabus().Count);
            Assert.Equal(new[] { "a", "b" }, SYSLLABUSService.GetSyllabusBySubID(s1).Select(s => s.Content.Name));
            Assert.Equal(new[] { s1, -1 }, SYSLLABUSService.GetSyllabusByConID(a).Select(s => s.Subject.SubjectID));
            Assert.Equal(2f, SYSLLABUSService.GetSyllabus(s1, a).Defaultweight);
            // Content a has no s2 row, so its -1 row is returned, with weight 1.
            Assert.Equal(1f, SYSLLABUSService.GetSyllabus(s2, a).Defaultweight);
            // b has neither an s2 row nor a -1 row, so the result is null.
            Assert.Null(SYSLLABUSService.GetSyllabus(s2, b));
            // The weight comes back as a string, "0.5" here.
            Assert.Equal("0.5", SYSLLABUSService.GetTime(s1, b));
            Assert.Null(SYSLLABUSService.GetTime(s2, b));
            // The overload taking only a content returns b's one weight.
            Assert.Equal("0.5", SYSLLABUSService.GetTime(b));
            // The new weight is passed as a string.
            Assert.True(SYSLLABUSService.UpdateSyllabus(b, s1, "1.25"));
            Assert.Equal("1.25", SYSLLABUSService.GetTime(b));
            Assert.True(SYSLLABUSService.ModifySyllabus(b, s1, s2));
            // The row already moved from s1 to s2, so no s1 row is left and the call gives false.
            Assert.False(SYSLLABUSService.ModifySyllabus(b, s1, s2));
            // Takes a comma list of content IDs, ignoring "x". Only b has an s2 row, so that row
            // is removed.
            Assert.True(SYSLLABUSService.DelSyllabus(a + ",x," + b, s2));
            Assert.False(SYSLLABUSService.DelSyllabus("x", s2));
            Assert.True(SYSLLABUSService.DelSyllabusBySubID(s1));
            // Removes a's -1 row, the last row left.
            Assert.True(SYSLLABUSService.DelSyllabusByConID(a));
            Assert.Empty(SYSLLABUSService.GetAllSyllabus());
            SYSLLABUSService.AddSyllabus(Weight(a, -1, 1));
            SYSLLABUSService.AddSyllabus(Weight(a, s1, 2));
            // With both rows present, the subject's own weight 2 wins over the -1 weight 1, even
            // though the -1 row was added first.
            Assert.Equal("2", SYSLLABUSService.GetTime(s1, a));
        }
    }
}
