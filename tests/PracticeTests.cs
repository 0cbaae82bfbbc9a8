/*
 * Exercises PracticeService and PracticeResultService against a freshly reset database, asserting
 * what each call returns as rows are added, queried, changed and deleted. Each test builds its own
 * rows through the Practice helper or AddPracticeResult, so every id, count and sum asserted can
 * be worked out from those rows alone. The first test takes practices from creation through
 * problem setup, scoring and deletion. The second pins the filters, ordering and paging of
 * QueryPractice. The last two cover results, favorite-based lookups, answer history and the three
 * UpdatePracticeResult forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nature.DAL;
using Nature.DAL.Util;
using Nature.Model;
using Xunit;

namespace Nature.Tests
{
    public class PracticeTests
    {
        /// <summary>
        /// Adds one practice and returns the id AddPractice gives back. Unless overridden, content
        /// is 0, type 1 and finished 1, so a practice counts as finished unless a test passes
        /// finished: 0.
        /// </summary>
        private static int Practice(int user, string title, DateTime start, int during, int content = 0, int type = 1, int finished = 1)
        {
            return PracticeService.AddPractice(new Practice { UserID = user, ContentID = content, PracticeTitle = title, StartTime = start, During = during, Finished = finished, PracticeType = type });
        }

        [Fact]
        public void J43_PracticesAreAddedFoundModifiedAndDropped()
        {
            // Every count below assumes the database holds only the rows this test adds after this
            // reset.
            TestDb.Fresh();
            DateTime day = new DateTime(2024, 5, 1, 8, 0, 0);
            int first = Practice(7, "Sets", day, 10, content: 3);
            // Both practices belong to user 7 and content 3. second starts a day later, has type 2
            // and is unfinished, so the lookups below can tell the two apart.
            int second = Practice(7, "Maps", day.AddDays(1), 20, content: 3, type: 2, finished: 0);
            Practice read = PracticeService.GetPracticeByID(first);
            // No end time was set when adding, so EndTime reads back as null.
            Assert.Equal(("Sets", 3, day, 10, (DateTime?)null), (read.PracticeTitle, read.ContentID, read.StartTime, read.During, read.EndTime));
            Assert.Null(PracticeService.GetPracticeByID(999));
            Assert.Equal(2, PracticeService.GetAllPractices().Count);
            // Both of user 7's practices are on content 3, and second, the later and unfinished
            // one, is the expected match. User 8 has none, so the result is null.
            Assert.Equal(second, PracticeService.GetPracticeByContentID(7, 3).PracticeID);
            Assert.Null(PracticeService.GetPracticeByContentID(8, 3));
            Assert.Equal(first, PracticeService.GetPracticeByTypeID(7, 1).PracticeID);
            // GetType returns the stored type, and 0 rather than null for an unknown id.
            Assert.Equal(2, PracticeService.GetType(second));
            Assert.Equal(0, PracticeService.GetType(999));

            // Every field but the id is passed as a string. Start is null here, and the rest are
            // parsed into During, Finished, TotalCount, ObjectiveCount and ObjectiveRightCount;
            // one changed row is reported.
            Assert.Equal(1, PracticeService.ModifyPractice(second, null, "25", "1", "4", "3", "2"));
            read = PracticeService.GetPracticeByID(second);
            Assert.Equal((25, 1, 4, 3, 2), (read.During, read.Finished, read.TotalCount, read.ObjectiveCount, read.ObjectiveRightCount));
            Assert.True(read.EndTime.HasValue);
            // Only the start is given, so the null fields keep their values; that is why During is
            // still 25 when the totals are checked.
            Assert.Equal(1, PracticeService.ModifyPractice(second, "2024-05-03 09:00:00", null, null, null, null, null));
            Assert.Equal(new DateTime(2024, 5, 3, 9, 0, 0), PracticeService.GetPracticeByID(second).StartTime);
            Assert.Equal(0, PracticeService.ModifyPractice(999, null, "1", null, null, null, null));

            // The list form keeps only ids of existing problems. Neither 100 nor 200 exists, so
            // nothing is stored, and of problem and 999 only problem is kept.
            PracticeService.InitPracticeProblems(first, new List<int> { 100, 200 });
            Assert.Empty(PracticeService.GetProblemIDsByPracticeID(first));
            int problem = PROBLEMService.AddProblem(new PROBLEM { Details = "p" });
            PracticeService.InitPracticeProblems(first, new List<int> { problem, 999 });
            // The dictionary form stores 300 and 400 although no such problems exist, and records
            // each value as that result's Score.
            PracticeService.InitPracticeProblems(second, new Dictionary<int, double> { { 300, 2.5 }, { 400, 1 } });
            Assert.Equal(new[] { problem }, PracticeService.GetProblemIDsByPracticeID(first));
            Assert.Equal(new[] { 300, 400 }, PracticeService.GetProblemIDsByPracticeID(second));
            Assert.Equal(2.5, PracticeResultService.GetPracticeResultByID(second, 300).Score);
            // second has two result rows and none is right until the update marks 300 right. That
            // raises its count to 1, while first stays at 0.
            Assert.Equal(2, PracticeService.GetCountsByPracticeID(second));
            Assert.Equal(0, PracticeService.GetRightCount(second));
            PracticeResultService.UpdatePracticeResult(second, 300, "A", true, 2.5, true, 30);
            Assert.Equal(1, PracticeService.GetRightCount(second));
            Assert.Equal(0, PracticeService.GetRightCount(first));

            // Durations are 10 for first and 25 for second, so GetTimes sums to 35. GetTotalDuring
            // is expected to give 35 for mode 1, only second's 25 for mode 2 and 0 for mode 3.
            Assert.Equal(35, PracticeService.GetTimes());
            Assert.Equal(35, PracticeService.GetTotalDuring(first, 1));
            Assert.Equal(25, PracticeService.GetTotalDuring(first, 2));
            Assert.Equal(0, PracticeService.GetTotalDuring(first, 3));
            // The latest start is second's changed 2024-05-03 09:00, returned as a string in the
            // form DateTime.ToString gives under the current culture.
            Assert.Equal(new DateTime(2024, 5, 3, 9, 0, 0).ToString(), PracticeService.GetLastDated());

            // DelPractice takes a comma list. first plus a non-number still succeeds, a list with
            // no valid id fails, and a second delete of first fails, leaving only second.
            Assert.True(PracticeService.DelPractice(first + ",x"));
            Assert.False(PracticeService.DelPractice("x"));
            Assert.False(PracticeService.DelPractice(first.ToString()));
            Assert.Single(PracticeService.GetAllPractices());
        }

        [Fact]
        public void QueryPracticeFiltersAndPages()
        {
            TestDb.Fresh();
            DateTime day = new DateTime(2024, 5, 1, 8, 0, 0);
            // Five practices, ids[0] to ids[4], start one day apart. The first four belong to user
            // 7 and the last to user 8. Even indexes are titled Sets and odd ones Maps. ids[0] and
            // ids[1] are on content 3 and the rest on 4. Only ids[0] has type 2 and only ids[3] is
            // unfinished.
            var ids = Enumerable.Range(0, 5).Select(i => Practice(i < 4 ? 7 : 8, i % 2 == 0 ? "Sets " + i : "Maps " + i, day.AddDays(i), 10, content: i < 2 ? 3 : 4, type: i == 0 ? 2 : 1, finished: i == 3 ? 0 : 1)).ToArray();

            // Calls QueryPractice with its second argument fixed at 0. It expects exactly one
            // pair: the page of practices and the number of matches before paging.
            KeyValuePair<List<Practice>, int> Query(int user, int type, int content, string finished, string name, string from, string to, string limit, string start)
            {
                return PracticeService.QueryPractice(user, 0, type, content, finished, name, from, to, limit, start).Single();
            }
            // User 0 applies no user filter. With limit 2 and offset 0 the newest starts come
            // first, ids[4] then ids[3], and the total counts all 5. Offset 2 gives the next two.
            var page = Query(0, 0, 0, null, null, null, null, "2", "0");
            Assert.Equal(new[] { ids[4], ids[3] }, page.Key.Select(p => p.PracticeID));
            Assert.Equal(5, page.Value);
            Assert.Equal(new[] { ids[2], ids[1] }, Query(0, 0, 0, null, null, null, null, "2", "2").Key.Select(p => p.PracticeID));
            // The name filter ignores case, so sets matches Sets 0 and Sets 2 of user 7, a total
            // of 2. Offset 1 skips the newer ids[2] and leaves ids[0].
            page = Query(7, 0, 0, null, "sets", null, null, "10", "1");
            Assert.Equal(new[] { ids[0] }, page.Key.Select(p => p.PracticeID));
            Assert.Equal(2, page.Value);
            // Finished 0 matches only ids[3] and type 2 only ids[0]. Content 3 matches ids[1] and
            // ids[0], newest first.
            Assert.Equal(new[] { ids[3] }, Query(0, 0, 0, "0", null, null, null, "10", "0").Key.Select(p => p.PracticeID));
            Assert.Equal(new[] { ids[0] }, Query(0, 2, 0, null, null, null, null, "10", "0").Key.Select(p => p.PracticeID));
            Assert.Equal(new[] { ids[1], ids[0] }, Query(0, 0, 3, null, null, null, null, "10", "0").Key.Select(p => p.PracticeID));
            // The from bound 05-02 08:00 keeps ids[1], which starts exactly then. The to bound
            // 2024-05-04 drops ids[3], which starts at 08:00 that day, so ids[2] and ids[1]
            // remain, total 2.
            page = Query(0, 0, 0, null, null, "2024-05-02T08:00:00", "2024-05-04", "10", "0");
            Assert.Equal(new[] { ids[2], ids[1] }, page.Key.Select(p => p.PracticeID));
            Assert.Equal(2, page.Value);
            // User 7's newest practice is ids[3], and index 3 is odd, hence Maps 3.
            Assert.Equal("Maps 3", Query(7, 0, 0, null, null, null, null, "1", "0").Key.Single().PracticeTitle);
        }

        [Fact]
        public void J44_PracticeResults()
        {
            TestDb.Fresh();
            int practice = Practice(7, "Sets", new DateTime(2024, 5, 1), 10);
            // AddPracticeResult reports one added row. Problem 100 is answered right, 200 is wrong
            // with an answer, and 300 is wrong with an empty answer and no time.
            Assert.Equal(1, PracticeResultService.AddPracticeResult(new PracticeResult { PracticeID = practice, ProblemID = 100, Result = "A", Scored = true, Score = 2, Right = true, TimeSpend = 5 }));
            PracticeResultService.AddPracticeResult(new PracticeResult { PracticeID = practice, ProblemID = 200, Result = "B", Score = 1, TimeSpend = 6 });
            PracticeResultService.AddPracticeResult(new PracticeResult { PracticeID = practice, ProblemID = 300, Result = "", TimeSpend = 0 });
            Assert.Equal(3, PracticeResultService.GetAllPracticeResults().Count);
            Assert.Equal(new[] { 100, 200, 300 }, PracticeResultService.GetPracticeResultsByPracticeID(practice).Select(r => r.ProblemID));
            PracticeResult read = PracticeResultService.GetPracticeResultByID(practice, 100);
            Assert.Equal(("A", true, 2.0, true, 5, practice, 100), (read.Result, read.Scored, read.Score, read.Right, read.TimeSpend, read.PracticeID, read.ProblemID));
            Assert.Null(PracticeResultService.GetPracticeResultByID(practice, 999));
            Assert.Equal("B", PracticeResultService.GetAnswerByID(practice, 200));
            // A missing result gives an empty answer rather than null.
            Assert.Equal("", PracticeResultService.GetAnswerByID(practice, 999));
            // Only the results not marked right are returned, 200 and 300.
            Assert.Equal(new[] { 200, 300 }, PracticeResultService.GetErrorPracticeResults(practice));
            // With true and 0 only 300, the result with an empty answer and no time, is expected.
            Assert.Equal(new[] { 300 }, PracticeResultService.GetPracticeResultByCondition(practice, true, 0).Select(r => r.ProblemID));
            // User 7 owns the practice and marks 100 as favorite type 4 and 200 as type 5, while
            // user 8 marks 300. With false and 0, only problems user 7 marked are expected, 100
            // and 200; with 5, only 200.
            USERPROBLEMService.SetFavoriteType(7, 100, 4);
            USERPROBLEMService.SetFavoriteType(7, 200, 5);
            USERPROBLEMService.SetFavoriteType(8, 300, 5);
            Assert.Equal(new[] { 100, 200 }, PracticeResultService.GetPracticeResultByCondition(practice, false, 0).Select(r => r.ProblemID));
            Assert.Equal(new[] { 200 }, PracticeResultService.GetPracticeResultByCondition(practice, false, 5).Select(r => r.ProblemID));

            // Sets Finished to 1 through ModifyPractice, leaving the other fields as they are,
            // before the answer history is read.
            PracticeService.ModifyPractice(practice, null, null, "1", null, null, null);
            int later = Practice(7, "Again", new DateTime(2024, 6, 1), 5);
            PracticeResultService.AddPracticeResult(new PracticeResult { PracticeID = later, ProblemID = 200, Result = "C" });
            // Items are cast to Data. Problem 200's answers come newest start first: C from June,
            // then B from May. Problem 100, answered once and right, is expected to have no
            // history.
            var history = PracticeResultService.GetHistoryAnswer(200).Cast<Data>().ToList();
            Assert.Equal(new[] { ("C", new DateTime(2024, 6, 1)), ("B", new DateTime(2024, 5, 1)) }, history.Select(d => (d.result, d.startTime)));
            Assert.Empty(PracticeResultService.GetHistoryAnswer(100));
        }

        [Fact]
        public void UpdatePracticeResultChangesOnlyWhatEachFormNames()
        {
            TestDb.Fresh();
            // No Practice row is created for id 1; only result rows are added.
            PracticeResultService.AddPracticeResult(new PracticeResult { PracticeID = 1, ProblemID = 100, Result = "A", Scored = true, Score = 2, Right = true, TimeSpend = 5 });
            PracticeResultService.AddPracticeResult(new PracticeResult { PracticeID = 1, ProblemID = 200, Result = "B", TimeSpend = 6 });

            // The answer-only form changes Result and leaves Scored, Score, Right and TimeSpend as
            // they were added. A null answer reads back as an empty string.
            Assert.Equal(1, PracticeResultService.UpdatePracticeResult(1, 100, "D"));
            PracticeResult read = PracticeResultService.GetPracticeResultByID(1, 100);
            Assert.Equal(("D", true, 2.0, true, 5), (read.Result, read.Scored, read.Score, read.Right, read.TimeSpend));
            Assert.Equal(1, PracticeResultService.UpdatePracticeResult(1, 100, null));
            Assert.Equal("", PracticeResultService.GetAnswerByID(1, 100));

            // The full form sets the answer, Scored, Score, Right and TimeSpend, in that order.
            Assert.Equal(1, PracticeResultService.UpdatePracticeResult(1, 100, "E", false, 0.5, false, 9));
            read = PracticeResultService.GetPracticeResultByID(1, 100);
            Assert.Equal(("E", false, 0.5, false, 9), (read.Result, read.Scored, read.Score, read.Right, read.TimeSpend));

            // The object form finds the row by PracticeID and ProblemID and changes only that row,
            // so problem 100 keeps E.
            Assert.Equal(1, PracticeResultService.UpdatePracticeResult(new PracticeResult { PracticeID = 1, ProblemID = 200, Result = "F", Scored = true, Score = 3, Right = true, TimeSpend = 7 }));
            read = PracticeResultService.GetPracticeResultByID(1, 200);
            Assert.Equal(("F", true, 3.0, true, 7), (read.Result, read.Scored, read.Score, read.Right, read.TimeSpend));
            Assert.Equal("E", PracticeResultService.GetAnswerByID(1, 100));
            // There is no row for practice 2 and problem 100, so nothing changes and 0 is
            // returned.
            Assert.Equal(0, PracticeResultService.UpdatePracticeResult(2, 100, "G"));
        }
    }
}
