/*
 * Builds a small problem bank and checks PROBLEMGROUPService, PROBLEMService and Pro_ConService
 * against it. ProblemBank resets the database and creates one subject and one course whose XML
 * lists two contents. It also attaches two partitions of feature 1 to the course. Its Problem
 * method adds a problem, links it to a content, and saves its type as feature 1 and its mark as
 * feature 2. Tests then add problems with chosen types, marks, groups and creators, so every
 * expected id, order and count follows from those values.
 */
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
    /// <summary>A course with two contents, problem types "single" (1) and "multiple" (2), and problems with a type and a mark.</summary>
    public class ProblemBank
    {
        /// <summary>
        /// Ids of the subject, the course, its two contents and the two type partitions, all set
        /// once by the constructor.
        /// </summary>
        public int Math, Course, Content1, Content2, Single, Multiple;

        public ProblemBank()
        {
            // Resets the database first, so each bank starts empty and its own rows are the only
            // ones.
            TestDb.Fresh();
            Math = SUBJECTService.AddSubject(new SUBJECT { Name = "Math" });
            Course = COURSEService.AddCourse(new COURSE { Name = "Algebra", KeySubjectID = Math });
            Cour_SubService.AddCourseSubjects(Course, Math);
            Content1 = CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = Course }, Name = "Sets" });
            Content2 = CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = Course }, Name = "Maps" });
            // The course XML lists both contents as children of the root element.
            COURSEService.ModifyCourseXml(Course, $"<C><C ID=\"{Content1}\" /><C ID=\"{Content2}\" /></C>");
            // Single covers feature 1 value 1 and Multiple covers value 2. Both are attached to
            // the course with a third argument of 1.
            Single = FEATUREPARTITIONService.AddFeaturePartition(new FEATUREPARTITION { Feature = new FEATURE { FeatureID = 1 }, Name = "single", Minimum = 1, Maximum = 1 });
            Multiple = FEATUREPARTITIONService.AddFeaturePartition(new FEATUREPARTITION { Feature = new FEATURE { FeatureID = 1 }, Name = "multiple", Minimum = 2, Maximum = 2 });
            Course_FeaService.AddCourseFeaturePartitions(Course, Single, 1);
            Course_FeaService.AddCourseFeaturePartitions(Course, Multiple, 1);
        }

        /// <summary>A problem group whose hierarchy lists the problems in the given order.</summary>
        public static void Hierarchy(int group, params int[] problems)
        {
            // Reads the group, replaces its whole hierarchy with one PROBLEM element per id in the
            // given order, and writes it back. The group must exist, since GetProblemGroup returns
            // null for an unknown id.
            PROBLEMGROUP g = PROBLEMGROUPService.GetProblemGroup(group);
            g.Problemhierarchy = "<PROBLEMS>" + string.Concat(problems.Select(p => $"<PROBLEM ID=\"{p}\" />")) + "</PROBLEMS>";
            PROBLEMGROUPService.ModifyProblemGroup(g);
        }

        public int Problem(int content, int type, double mark, string details = "p", int group = 0, int creator = 0)
        {
            // Adds the problem, links it to one content, and saves type as feature 1 and mark as
            // feature 2, both with subject -1. Group and creator default to 0.
            int id = PROBLEMService.AddProblem(new PROBLEM { Details = details, Problemgroupid = group, CreateID = creator });
            Pro_ConService.AddProblemContents(id, content);
            Pro_FeaService.SaveProblemFeature(id, 1, -1, type);
            Pro_FeaService.SaveProblemFeature(id, 2, -1, mark);
            return id;
        }
    }

    public class ProblemTests
    {
        [Fact]
        public void J17_ProblemGroups()
        {
            TestDb.Fresh();
            int group = PROBLEMGROUPService.AddProblemGroup(new PROBLEMGROUP { Preamble = "Read this", Problemhierarchy = "<PROBLEMS />", Scripts = "s" });
            // A null preamble reads back as an empty string.
            int other = PROBLEMGROUPService.AddProblemGroup(new PROBLEMGROUP { Preamble = null });
            Assert.Equal(new[] { "Read this", "" }, PROBLEMGROUPService.GetAllProblemGroups().Select(g => g.Preamble));
            PROBLEMGROUP read = PROBLEMGROUPService.GetProblemGroup(group);
            Assert.Equal(("Read this", "<PROBLEMS />", "s"), (read.Preamble, read.Problemhierarchy, read.Scripts));
            // An unknown id gives null. Deleting succeeds once, and the second call returns false.
            Assert.Null(PROBLEMGROUPService.GetProblemGroup(999));
            read.Preamble = "Read that";
            Assert.True(PROBLEMGROUPService.ModifyProblemGroup(read));
            Assert.Equal("Read that", PROBLEMGROUPService.GetProblemGroup(group).Preamble);
            Assert.True(PROBLEMGROUPService.DelProblemGroup(other));
            Assert.False(PROBLEMGROUPService.DelProblemGroup(other));
            Assert.Single(PROBLEMGROUPService.GetAllProblemGroups());
        }

        [Fact]
        public void J18_ProblemsAreAddedReadModifiedAndDropped()
        {
            var bank = new ProblemBank();
            int group = PROBLEMGROUPService.AddProblemGroup(new PROBLEMGROUP { Preamble = "story" });
            // a and b sit in Content1 and the group, with types 1 and 2 and marks 5 and 3. c sits
            // alone in Content2 with no group.
            int a = bank.Problem(bank.Content1, 1, 5, "a", group), b = bank.Problem(bank.Content1, 2, 3, "b", group);
            int c = bank.Problem(bank.Content2, 1, 2, "c");
            ProblemBank.Hierarchy(group, a, b);

            PROBLEM read = PROBLEMService.GetProblem(a);
            Assert.Equal(("a", group), (read.Details, read.Problemgroupid));
            Assert.Null(PROBLEMService.GetProblem(999));
            Assert.Equal(new[] { "a", "b", "c" }, PROBLEMService.GetAllProblems(true).Select(p => p.Details));
            // With false the details come back empty.
            Assert.Equal("", PROBLEMService.GetAllProblems(false)[0].Details);
            // Results follow id order rather than the list's order, and the non-number x is
            // skipped.
            Assert.Equal(new[] { a, c }, PROBLEMService.GetProblemDetails(c + "," + a + ",x").Select(p => p.Problemid));
            // The course is found through c's content, and an unknown problem gives 0.
            Assert.Equal(bank.Course, PROBLEMService.GetCourseByProblemID(c));
            Assert.Equal(0, PROBLEMService.GetCourseByProblemID(999));
            Assert.Equal(new[] { a, b }, PROBLEMService.GetProblemIDsByContentID(bank.Content1));
            Assert.Equal(new[] { a, b, c }, PROBLEMService.GetProblemIDsByCourseID(bank.Course));
            Assert.Equal(new[] { "a", "b", "c" }, PROBLEMService.GetProblemByCourseID(bank.Course, true).Select(p => p.Details));
            Assert.Equal(new[] { a, b }, PROBLEMService.GetProblemsByContentID(bank.Content1).Select(p => p.Problemid));
            var types = new Dictionary<int, double>();
            var marks = new Dictionary<int, double>();
            // This overload also fills both dictionaries with each problem's type and mark, keyed
            // by problem id.
            Assert.Equal(new[] { a, b }, PROBLEMService.GetProblemsByContentID(bank.Content1, types, marks).Select(p => p.Problemid));
            Assert.Equal((1.0, 2.0, 5.0), (types[a], types[b], marks[a]));
            // User 9 marks c as favorite type 4, so only c is found for that type.
            USERPROBLEMService.SetFavoriteType(9, c, 4);
            Assert.Equal(new[] { "c" }, PROBLEMService.GetProblemByFavoriteID(4).Select(p => p.Details));

            // The cleared group id and new details are written back. A missing id returns false.
            read.Details = "a2";
            read.Problemgroupid = 0;
            Assert.True(PROBLEMService.ModifyProblem(read));
            Assert.Equal((0, "a2"), (PROBLEMService.GetProblem(a).Problemgroupid, PROBLEMService.GetProblem(a).Details));
            Assert.False(PROBLEMService.ModifyProblem(new PROBLEM { Problemid = 999, Details = "x" }));

            // Deleting c also removes its content link, its feature 1 value (leaving a and b) and
            // its favorite mark.
            Assert.True(PROBLEMService.DelProblem(c));
            Assert.Null(PROBLEMService.GetProblem(c));
            Assert.Empty(PROBLEMService.GetProblemIDsByContentID(bank.Content2));
            Assert.Equal(2, Pro_FeaService.GetproblemsByfeatureID(1));
            Assert.Empty(PROBLEMService.GetProblemByFavoriteID(4));
            Assert.False(PROBLEMService.DelProblem(999));
        }

        [Fact]
        public void DroppingTheLastProblemsOfAGroupDropsTheGroup()
        {
            var bank = new ProblemBank();
            int group = PROBLEMGROUPService.AddProblemGroup(new PROBLEMGROUP { Preamble = "story", Scripts = "gs" });
            int a = bank.Problem(bank.Content1, 1, 5, "a", group), b = bank.Problem(bank.Content1, 1, 5, "b", group);
            ProblemBank.Hierarchy(group, a, b);
            // Deleting a removes its element from the group hierarchy and keeps the scripts.
            // Deleting b, the last member, removes the group itself.
            Assert.True(PROBLEMService.DelProblem(a));
            Assert.Equal(($"<PROBLEMS><PROBLEM ID=\"{b}\" /></PROBLEMS>", "gs"), (PROBLEMGROUPService.GetProblemGroup(group).Problemhierarchy, PROBLEMGROUPService.GetProblemGroup(group).Scripts));
            Assert.True(PROBLEMService.DelProblem(b));
            Assert.Null(PROBLEMGROUPService.GetProblemGroup(group));
        }
    
        [Fact]
        public void J19_ProblemsAreSearchedAndPaged()
        {
            var bank = new ProblemBank();
            int author = USERService.AddUser(new USERINFO { Name = "ann", Password = "pw" });
            // ids[0] to ids[3] are in Content1 and ids[4] in Content2. Types alternate 1, 2, 1, 2,
            // 1, marks run 1 to 5, and ann created only ids[0] and ids[1].
            var ids = Enumerable.Range(0, 5).Select(i => bank.Problem(i < 4 ? bank.Content1 : bank.Content2, i % 2 + 1, i + 1, "p" + i, creator: i < 2 ? author : 0)).ToArray();
            string contents = bank.Content1 + "," + bank.Content2;

            // A condition reads feature,min,max with an inclusive range. 1,2,2 keeps type 2,
            // ids[1] and ids[3]; 2,3,4.5 keeps marks 3 and 4, ids[2] and ids[3]. A course list can
            // stand in for the content list.
            Assert.Equal(ids, PROBLEMService.GetSearchedProblemIDs(null, contents, null, bank.Math, null, null, null));
            Assert.Equal(new[] { ids[1], ids[3] }, PROBLEMService.GetSearchedProblemIDs("1,2,2", null, bank.Course.ToString(), bank.Math, null, null, null));
            Assert.Equal(new[] { ids[2], ids[3] }, PROBLEMService.GetSearchedProblemIDs("2,3,4.5", contents, null, bank.Math, null, null, null));
            // The creator name matches regardless of case.
            Assert.Equal(new[] { ids[0], ids[1] }, PROBLEMService.GetSearchedProblemIDs(null, contents, null, bank.Math, "ANN", null, null));
            // Creation time must fall inside the window, so a window starting a minute ahead finds
            // nothing.
            Assert.Equal(ids, PROBLEMService.GetSearchedProblemIDs(null, contents, null, bank.Math, null, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)));
            Assert.Empty(PROBLEMService.GetSearchedProblemIDs(null, contents, null, bank.Math, null, DateTime.Now.AddMinutes(1), null));

            // The fourth argument is the page size and the fifth a row offset. Offsets 0, 2 and 4
            // with size 2 give ids 0 and 1, ids 2 and 3, and ids 4.
            Assert.Equal(new[] { ids[0], ids[1] }, PROBLEMService.GetSearchInfo(null, contents, null, 2, 0, bank.Math, null, null, null).Select(p => p.Problemid));
            Assert.Equal(new[] { ids[2], ids[3] }, PROBLEMService.GetSearchInfo(null, contents, null, 2, 2, bank.Math, null, null, null).Select(p => p.Problemid));
            Assert.Equal(new[] { ids[4] }, PROBLEMService.GetSearchInfo(null, null, bank.Course.ToString(), 2, 4, bank.Math, null, null, null).Select(p => p.Problemid));
            // Conditions are joined with &, and a 0,0 range is expected not to narrow the result.
            // Of the type-2 problems ids[1] and ids[3], offset 1 leaves ids[3].
            Assert.Equal(new[] { ids[3] }, PROBLEMService.GetSearchInfo("1,2,2&2,0,0", null, bank.Course.ToString(), 1, 1, bank.Math, null, null, null).Select(p => p.Problemid));
            Assert.Equal(new[] { ids[1] }, PROBLEMService.GetSearchInfo(null, contents, null, 5, 1, bank.Math, "ann", null, null).Select(p => p.Problemid));

            // GetPageCount returns the number of matching problems, not pages: 5 overall, 2 for
            // type 2, and 5 for the 0,0 mark range.
            Assert.Equal(5, PROBLEMService.GetPageCount(null, contents, null));
            Assert.Equal(2, PROBLEMService.GetPageCount("1,2,2", null, bank.Course.ToString()));
            Assert.Equal(5, PROBLEMService.GetPageCount("2,0,0", contents, null));
            // Content1 holds 4 problems and the course holds 5.
            Assert.Equal(4, PROBLEMService.GetTotalCount(bank.Content1.ToString(), null));
            Assert.Equal(5, PROBLEMService.GetTotalCount(null, bank.Course.ToString()));
            Assert.Equal(0, PROBLEMService.GetTotalCount("1", "1"));

            var types = new Dictionary<int, double>();
            var marks = new Dictionary<int, double>();
            // Only type-1 problems fall in Single: ids[0], ids[2] and ids[4]. The marks dictionary
            // gets ids[4]'s mark of 5.
            Assert.Equal(new[] { ids[0], ids[2], ids[4] }, PROBLEMService.GetProblemsBySearch(contents, bank.Single.ToString(), types, marks).Select(p => p.Problemid));
            Assert.Equal(5.0, marks[ids[4]]);
            // With two partitions, ids are grouped by partition in the order given, then ascending
            // within each group.
            Assert.Equal(new[] { ids[0], ids[2], ids[4], ids[1], ids[3] }, PROBLEMService.GetProblemIDsBySearch(contents, bank.Single + "," + bank.Multiple));
            // Problems come back in ascending id order, ids[1] then ids[3], whatever the list
            // order; the Reverse here turns that into ids[3], ids[1].
            Assert.Equal(new[] { ids[3], ids[1] }, PROBLEMService.GetProblemsByProblemIDs(ids[3] + "," + ids[1], types, marks).Select(p => p.Problemid).Reverse());
            Assert.Equal(2.0, types[ids[3]]);
            Assert.Equal(new[] { ids[1], ids[3] }, PROBLEMService.GetProblemsByProblemIDs(ids[3] + "," + ids[1]).Select(p => p.Problemid));
        }

        [Fact]
        public void WrongAndMarkedProblemsArePaged()
        {
            var bank = new ProblemBank();
            // Four problems in Content1: ids[0] and ids[1] have type 1, ids[2] and ids[3] type 2.
            var ids = Enumerable.Range(0, 4).Select(i => bank.Problem(bank.Content1, i < 2 ? 1 : 2, 1, "p" + i)).ToArray();
            IDBHelper db = DBUtil.GetInstance();
            // Practices are inserted with raw SQL, and select @@identity returns each new id. Both
            // belong to user 9; done is finished and open is not.
            int done = Convert.ToInt32(db.ExecuteScalar("insert into Practice (UserID,Finished) values (9,1) select @@identity"));
            int open = Convert.ToInt32(db.ExecuteScalar("insert into Practice (UserID,Finished) values (9,0) select @@identity"));
            // Wrong answers in done: ids[0] three times, ids[1] and ids[2] once each, and ids[3]
            // twice.
            foreach (int i in new[] { 0, 0, 0, 1, 2, 3, 3 })
            {
                db.ExecuteNonQuery("insert into PracticeResult (PracticeID,ProblemID,[Right]) values (@p,@q,0)", db.MakeInParam("p", done), db.MakeInParam("q", ids[i]));
            }
            // The wrong answer in the unfinished practice is not expected to count. A right answer
            // for ids[2] does not remove it from the wrong set.
            db.ExecuteNonQuery("insert into PracticeResult (PracticeID,ProblemID,[Right]) values (@p,@q,0)", db.MakeInParam("p", open), db.MakeInParam("q", ids[1]));
            db.ExecuteNonQuery("insert into PracticeResult (PracticeID,ProblemID,[Right]) values (@p,@q,1)", db.MakeInParam("p", done), db.MakeInParam("q", ids[2]));

            var errors = new Dictionary<int, int>();
            var types = new Dictionary<int, double>();
            // Start 0 and limit 2 give ids[0] and ids[1], in id order rather than by error count.
            // errors receives 3 and 1, leaving out the open practice's answer.
            Assert.Equal(new[] { ids[0], ids[1] }, PROBLEMService.GetErrorProblems(9, null, null, "0", "2", null, null, errors, types).Select(p => p.Problemid));
            Assert.Equal((3, 1, 1.0), (errors[ids[0]], errors[ids[1]], types[ids[1]]));
            errors.Clear(); types.Clear();
            // Content1, Multiple and a minimum of 2 errors leave only ids[3], which has two.
            Assert.Equal(new[] { ids[3] }, PROBLEMService.GetErrorProblems(9, bank.Content1.ToString(), bank.Multiple.ToString(), "0", "5", "2", null, errors, types).Select(p => p.Problemid));
            // The last two arguments bound the error count. With no bounds all 4 count; 2 to 3
            // gives ids[0] and ids[3]; at most 1 within Single gives ids[1].
            Assert.Equal(4, PROBLEMService.GetErrorCount(9, null, null, null, null));
            Assert.Equal(2, PROBLEMService.GetErrorCount(9, bank.Content1.ToString(), null, "2", "3"));
            Assert.Equal(1, PROBLEMService.GetErrorCount(9, null, bank.Single.ToString(), null, "1"));

            // User 9 marks ids[3] and ids[0] as type 5 and ids[1] as type 6. User 8 also marks
            // ids[0] as type 6.
            USERPROBLEMService.SetFavoriteType(9, ids[3], 5);
            USERPROBLEMService.SetFavoriteType(9, ids[0], 5);
            USERPROBLEMService.SetFavoriteType(9, ids[1], 6);
            USERPROBLEMService.SetFavoriteType(8, ids[0], 6);
            var marked = new Dictionary<int, double>();
            // Here the limit comes before the offset. Type 5 gives ids[0] and ids[3]. Type 0 gives
            // each marked problem once, ids[0], ids[1] and ids[3], and offset 2 leaves ids[3].
            Assert.Equal(new[] { ids[0], ids[3] }, PROBLEMService.GetMarkProblems(5, null, null, "10", "0", marked).Select(p => p.Problemid));
            Assert.Equal(new[] { ids[0], ids[1], ids[3] }, PROBLEMService.GetMarkProblems(0, null, null, "10", "0", marked).Select(p => p.Problemid));
            Assert.Equal(new[] { ids[3] }, PROBLEMService.GetMarkProblems(0, null, null, "2", "2", marked).Select(p => p.Problemid));
            // Partition and content filters, Multiple in Content1, leave ids[3], and its type 2
            // lands in marked.
            Assert.Equal(new[] { ids[3] }, PROBLEMService.GetMarkProblems(0, bank.Multiple.ToString(), bank.Content1.ToString(), "10", "0", marked).Select(p => p.Problemid));
            Assert.Equal(2.0, marked[ids[3]]);
        }
    
        [Fact]
        public void J20_ProblemsAreCopiedAndMovedToAnotherCourse()
        {
            var bank = new ProblemBank();
            int group = PROBLEMGROUPService.AddProblemGroup(new PROBLEMGROUP { Preamble = "story", Scripts = "gs" });
            // a has type 2 and mark 5, and b has type 1 and mark 3; both share one group listed b
            // then a. c has type 1, mark 4 and no group.
            int a = bank.Problem(bank.Content1, 2, 5, "a", group), b = bank.Problem(bank.Content1, 1, 3, "b", group);
            int c = bank.Problem(bank.Content2, 1, 4, "c");
            ProblemBank.Hierarchy(group, b, a);

            // Geometry gets Single, a mark partition from 0 to 100 and a Level partition, but not
            // Multiple. Level's default value is 7.
            int geometry = COURSEService.AddCourse(new COURSE { Name = "Geometry", KeySubjectID = bank.Math });
            Cour_SubService.AddCourseSubjects(geometry, -1);
            int target = CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = geometry }, Name = "Lines" });
            int level = FEATUREService.AddFeature(new FEATURE { Name = "Level", Type = 1, Maximum = 10, DefaultValue = 7, Featureformat = new FEATUREFORMAT() });
            Course_FeaService.AddCourseFeaturePartitions(geometry, bank.Single, 1);
            Course_FeaService.AddCourseFeaturePartitions(geometry, FEATUREPARTITIONService.AddFeaturePartition(new FEATUREPARTITION { Feature = new FEATURE { FeatureID = 2 }, Name = "any", Minimum = 0, Maximum = 100 }), 1);
            Course_FeaService.AddCourseFeaturePartitions(geometry, FEATUREPARTITIONService.AddFeaturePartition(new FEATUREPARTITION { Feature = new FEATURE { FeatureID = level }, Name = "all", Minimum = 0, Maximum = 10 }), 1);

            // Copies land in target in list order. Each keeps its type and mark and receives
            // Level's default of 7.
            Assert.True(PROBLEMService.CopyProblems(a + "," + b, target));
            List<int> copies = PROBLEMService.GetProblemIDsByContentID(target);
            Assert.Equal(new[] { "a", "b" }, copies.Select(id => PROBLEMService.GetProblem(id).Details));
            int copyA = copies[0], copyB = copies[1];
            Assert.Equal((2f, 5f, 7f), (Pro_FeaService.GetValue(copyA, 1), Pro_FeaService.GetValue(copyA, 2), Pro_FeaService.GetValue(copyA, level)));
            // copyA has type 2, so Multiple is expected to be attached to geometry.
            Assert.True(Course_FeaService.CheckCourseFeaturePartitionExist(geometry, bank.Multiple));
            // The copies share a new group whose hierarchy keeps the b, a order using copy ids,
            // with scripts gs. The originals stay in Content1.
            int newGroup = PROBLEMService.GetProblem(copyA).Problemgroupid;
            Assert.NotEqual(group, newGroup);
            Assert.Equal(newGroup, PROBLEMService.GetProblem(copyB).Problemgroupid);
            Assert.Equal(($"<PROBLEMS><PROBLEM ID=\"{copyB}\" /><PROBLEM ID=\"{copyA}\" /></PROBLEMS>", "gs"), (PROBLEMGROUPService.GetProblemGroup(newGroup).Problemhierarchy, PROBLEMGROUPService.GetProblemGroup(newGroup).Scripts));
            Assert.Equal(new[] { a, b }, PROBLEMService.GetProblemIDsByContentID(bank.Content1));

            // Moving puts a and c into target beside the copies. c keeps its type and mark and
            // gains Level's 7.
            Assert.True(PROBLEMService.MoveProblems(c + "," + a, target));
            Assert.Equal(new[] { a, c, copyA, copyB }, PROBLEMService.GetProblemIDsByContentID(target).OrderBy(i => i));
            Assert.Equal(new[] { c }, PROBLEMService.GetProblemIDsByContentID(bank.Content2));
            Assert.Equal((1f, 4f, 7f), (Pro_FeaService.GetValue(c, 1), Pro_FeaService.GetValue(c, 2), Pro_FeaService.GetValue(c, level)));
            // a leaves its group for a new one holding only itself, with the scripts copied. b
            // stays in the old group.
            int splitGroup = PROBLEMService.GetProblem(a).Problemgroupid;
            Assert.NotEqual(group, splitGroup);
            Assert.Equal(group, PROBLEMService.GetProblem(b).Problemgroupid);
            Assert.Equal(($"<PROBLEMS><PROBLEM ID=\"{a}\" /></PROBLEMS>", "gs"), (PROBLEMGROUPService.GetProblemGroup(splitGroup).Problemhierarchy, PROBLEMGROUPService.GetProblemGroup(splitGroup).Scripts));
        }

        [Fact]
        public void J21_ProblemContentLinksAndTotals()
        {
            var bank = new ProblemBank();
            int empty = COURSEService.AddCourse(new COURSE { Name = "Empty" });
            int sub = CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = bank.Course }, Name = "Subsets" });
            // sub is nested under Content1 in the course XML.
            COURSEService.ModifyCourseXml(bank.Course, $"<C><C ID=\"{bank.Content1}\"><C ID=\"{sub}\" /></C><C ID=\"{bank.Content2}\" /></C>");
            int a = bank.Problem(bank.Content1, 1, 5), b = bank.Problem(bank.Content2, 1, 3);
            // Linking a to sub succeeds twice, yet only three links exist: a to Content1 and to
            // sub, and b to Content2.
            Assert.True(Pro_ConService.AddProblemContents(a, sub));
            Assert.True(Pro_ConService.AddProblemContents(a, sub));

            Assert.Equal(3, Pro_ConService.GetAllProblemContents().Count);
            // While a is linked to sub, its lookup returns sub; once that link is deleted it
            // returns Content1.
            Assert.Equal(sub, Pro_ConService.GetProblemContentsByProID(a).ContentID);
            Assert.Null(Pro_ConService.GetProblemContentsByProID(999));
            Assert.Equal(1, Pro_ConService.GetTotalproblemsByContentID(sub));
            // Counts are of distinct problems, so a and b give 2 for the course although a has two
            // links. A non-numeric list gives 0.
            Assert.Equal(2, Pro_ConService.GetTotalproblemsByCourseID(bank.Course));
            Assert.Equal(2, Pro_ConService.GetTotalproblemsByCourseIDs(bank.Course + "," + empty));
            Assert.Equal(0, Pro_ConService.GetTotalproblemsByCourseIDs("x"));
            // Each of the three contents holds one problem.
            var perContent = Pro_ConService.GetTotalproblems(a + "," + b);
            Assert.Equal((1, 1, 1), (perContent[bank.Content1], perContent[sub], perContent[bank.Content2]));
            Assert.Equal(3, Pro_ConService.GetTotalproblemValues(a + "," + b).Count);
            Assert.True(Pro_ConService.CourseContainsProblems(bank.Course));
            Assert.False(Pro_ConService.CourseContainsProblems(empty));
            // Of a and b only a is in Content1, and an empty list yields nothing. The empty course
            // is the only one without problems.
            Assert.Equal(new[] { a }, Pro_ConService.GetExistedProblemsInContent(a + "," + b, bank.Content1));
            Assert.Empty(Pro_ConService.GetExistedProblemsInContent("", bank.Content1));
            Assert.Equal(new[] { empty }, Pro_ConService.GetNoProblemCourseIDs());

            // With level 1 the rows are for Content2 and sub, not Content1, and Content2's
            // TotalSum is 3, b's mark. With level 3 for Content1 only sub appears.
            DataTable level1 = Pro_ConService.GetTotalProblemsByContentIDs(bank.Content1 + "," + bank.Content2, 1);
            Assert.Equal(new[] { bank.Content2, sub }, level1.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["contentid"])));
            Assert.Equal(3.0, Convert.ToDouble(level1.Rows[0]["TotalSum"]));
            DataTable deep = Pro_ConService.GetTotalProblemsByContentIDs(bank.Content1.ToString(), 3);
            Assert.Equal(new[] { sub }, deep.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["contentid"])));
            // Only courses with problems get a row: Algebra, with 2.
            DataTable stat = Pro_ConService.StatProblemCountByCourseIDs(bank.Course + "," + empty);
            Assert.Equal(("Algebra", 2), ((string)stat.Rows[0]["name"], Convert.ToInt32(stat.Rows[0]["Count"])));
            Assert.Equal(1, stat.Rows.Count);

            // Deleting the sub link succeeds once, and the second attempt returns false.
            Assert.True(Pro_ConService.DelProblemContents(a, sub));
            Assert.False(Pro_ConService.DelProblemContents(a, sub));
            Assert.Equal(bank.Content1, Pro_ConService.GetProblemContentsByProID(a).ContentID);
        }
    }
}
