/*
 * Checks Pro_FeaService, which stores per-problem feature values and counts, sums and groups
 * problems by feature partition. ScoredBank extends ProblemBank with a Score feature split into a
 * low and a high partition, plus four problems in the first content. Each expected count or sum
 * can therefore be traced from their scores and marks. The first test pins how a value on a
 * partition edge is counted. The second covers saving, reading, deleting and bulk-setting values,
 * and the course and partition statistics.
 */
using System;
using System.Data;
using System.Linq;
using Nature.DAL;
using Nature.Model;
using Xunit;

namespace Nature.Tests
{
    public class ProblemFeatureTests
    {
        /// <summary>A numeric feature from 0 to 80 split at 60, and problems scored 0, 60, 70 and 80 with marks 1 to 4.</summary>
        private class ScoredBank : ProblemBank
        {
            /// <summary>
            /// Ids of the Score feature and its two partitions. low spans 0 to 60 and high 60 to
            /// 80, so 60 lies on both bounds.
            /// </summary>
            public int Score, Low, High;
            public int[] Ids;

            public ScoredBank()
            {
                Score = FEATUREService.AddFeature(new FEATURE { Name = "Score", Type = 1, Minimum = 0, Maximum = 80, Featureformat = new FEATUREFORMAT() });
                Low = FEATUREPARTITIONService.AddFeaturePartition(new FEATUREPARTITION { Feature = new FEATURE { FeatureID = Score }, Name = "low", Minimum = 0, Maximum = 60 });
                High = FEATUREPARTITIONService.AddFeaturePartition(new FEATUREPARTITION { Feature = new FEATURE { FeatureID = Score }, Name = "high", Minimum = 60, Maximum = 80 });
                double[] scores = { 0, 60, 70, 80 };
                // Scores 0, 60, 70 and 80 go to Ids[0] to Ids[3]. The first two get type 1 and the
                // last two type 2, and marks run 1 to 4. Low therefore holds marks 1+2=3 and high
                // 3+4=7.
                Ids = scores.Select((score, i) => Problem(Content1, i < 2 ? 1 : 2, i + 1)).ToArray();
                for (int i = 0; i < Ids.Length; i++)
                {
                    // Score values are saved with subject -1, the same way ProblemBank saves type
                    // and mark.
                    Pro_FeaService.SaveProblemFeature(Ids[i], Score, -1, scores[i]);
                }
            }
        }

        [Fact]
        public void CountsByPartitionPutAnEdgeValueInOnePartition()
        {
            var bank = new ScoredBank();
            string content = bank.Content1.ToString();
            // 60 is counted only in low, so each partition counts 2, with summed marks of 3 and 7.
            // The course-level overload gives the same counts.
            Assert.Equal(2, Pro_FeaService.GetProblemsCount(bank.Score, bank.Low, content, bank.Math));
            Assert.Equal(2, Pro_FeaService.GetProblemsCount(bank.Score, bank.High, content, bank.Math));
            Assert.Equal(3.0, Pro_FeaService.GetValuesByFeaID(bank.Score, bank.Low, content, bank.Math));
            Assert.Equal(7.0, Pro_FeaService.GetValuesByFeaID(bank.Score, bank.High, content, bank.Math));
            Assert.Equal(2, Pro_FeaService.GetProblemsCount(bank.Score, bank.Low, bank.Course.ToString()));
            Assert.Equal(2, Pro_FeaService.GetProblemsCount(bank.Score, bank.High, bank.Course.ToString()));
            // Keys are partition ids as strings. Values are comma lists of the problem ids that
            // fall in each partition.
            var byPartition = Pro_FeaService.GetProblemsDic(string.Join(",", bank.Ids), bank.Math, bank.Score);
            Assert.Equal(bank.Ids[0] + "," + bank.Ids[1], byPartition[bank.Low.ToString()]);
            Assert.Equal(bank.Ids[2] + "," + bank.Ids[3], byPartition[bank.High.ToString()]);
            // Of Ids[1] and Ids[2], only Ids[1], scored 60, lies in low.
            Assert.Equal(new[] { bank.Ids[1] }, Pro_FeaService.StatResContentProblemFeaturePartCount(bank.Score, bank.Low, bank.Math, bank.Ids[1] + "," + bank.Ids[2], bank.Content1).GetValues(0).Select(int.Parse));

            // Feature 1 holds the type. Single has the two type-1 problems, and Multiple's marks
            // sum to 3+4=7. An unknown content list yields 0.
            Assert.Equal(2, Pro_FeaService.GetProblemsCount(1, bank.Single, content, bank.Math));
            Assert.Equal(7.0, Pro_FeaService.GetValuesByFeaID(1, bank.Multiple, content, bank.Math));
            Assert.Equal(0, Pro_FeaService.GetProblemsCount(bank.Score, bank.Low, "x", bank.Math));
            // markOne is a partition of feature 2, so it is expected to have no entry, read as
            // null, in the dictionary built for feature 1.
            int markOne = FEATUREPARTITIONService.AddFeaturePartition(new FEATUREPARTITION { Feature = new FEATURE { FeatureID = 2 }, Name = "one", Minimum = 1, Maximum = 1 });
            var byType = Pro_FeaService.GetProblemsDic(string.Join(",", bank.Ids), bank.Math, 1);
            Assert.Equal((bank.Ids[0] + "," + bank.Ids[1], null), (byType[bank.Single.ToString()], byType[markOne.ToString()]));
        }

        [Fact]
        public void J22_ProblemFeatureValuesAndStatistics()
        {
            var bank = new ScoredBank();
            int[] ids = bank.Ids;
            // A second save for the same problem, feature and subject replaces the value, which
            // reads back as 0.25.
            Assert.True(Pro_FeaService.SaveProblemFeature(ids[0], 3, bank.Math, 0.5));
            Assert.True(Pro_FeaService.SaveProblemFeature(ids[0], 3, bank.Math, 0.25));
            Pro_FeaService.SaveProblemFeature(ids[0], 4, -1, 0.75);
            // Ids[0] now has a value saved under Math, while Ids[1] only has values saved with
            // subject -1.
            Assert.True(Pro_FeaService.checkProblemSensitive(bank.Math, ids[0]));
            Assert.False(Pro_FeaService.checkProblemSensitive(bank.Math, ids[1]));
            // Values are keyed by feature id: type 1, mark 1, Score 0, and features 3 and 4 at
            // 0.25 and 0.75.
            var features = Pro_FeaService.GetProblemFeatures(0, ids[0]);
            Assert.Equal((1.0, 1.0, 0.0, 0.25, 0.75), (features[1], features[2], features[bank.Score], features[3], features[4]));
            // A Math-specific Score of 5 is read back, then deleted again.
            Pro_FeaService.SaveProblemFeature(ids[0], bank.Score, bank.Math, 5);
            Assert.Equal(5.0, Pro_FeaService.GetProblemFeatures(bank.Math, ids[0])[bank.Score]);
            Pro_FeaService.DelProblemFeature(ids[0], bank.Score, bank.Math);
            // The single-feature overload returns the row with its float value and subject, or
            // null when the problem has no such value.
            PROBLEMSFEATURES difficulty = Pro_FeaService.GetProblemFeatures(bank.Math, ids[0], 3);
            Assert.Equal((0.25f, bank.Math), (difficulty.Value, difficulty.SubjectID));
            Assert.Null(Pro_FeaService.GetProblemFeatures(bank.Math, ids[1], 3));
            Assert.Equal(0.25f, Pro_FeaService.GetValue(ids[0], 3));
            // The first row holds Ids[0] followed by its feature 3 and 4 values, 0.25 and 0.75.
            DataTable diffi = Pro_FeaService.GetDiffi(string.Join(",", ids));
            Assert.Equal((ids[0], 0.25, 0.75), (Convert.ToInt32(diffi.Rows[0][0]), Convert.ToDouble(diffi.Rows[0][1]), Convert.ToDouble(diffi.Rows[0][2])));
            // Deleting succeeds once; the second call finds nothing and returns false.
            Assert.True(Pro_FeaService.DelProblemFeature(ids[0], 3, bank.Math));
            Assert.False(Pro_FeaService.DelProblemFeature(ids[0], 3, bank.Math));

            // Marks 1 to 4 all sit in Content1, so its total is 10 and Content2's is 0. The course
            // total is also 10.
            Assert.Equal(10.0, Pro_FeaService.GetTotalValues(bank.Content1));
            Assert.Equal(0.0, Pro_FeaService.GetTotalValues(bank.Content2));
            Assert.Equal(10.0, Pro_FeaService.GetTotalValuesByCourseID(bank.Course));
            // One row per partition: its id first, then TotalCount and TotalSum. Low gives 2 and
            // 3, high gives 2 and 7.
            DataTable totals = Pro_FeaService.GetTotalByFeatureID(bank.Score, bank.Content1.ToString(), bank.Math);
            Assert.Equal(new[] { (bank.Low, 2, 3.0), (bank.High, 2, 7.0) }, totals.Rows.Cast<DataRow>().Select(r => (Convert.ToInt32(r[0]), Convert.ToInt32(r["TotalCount"]), Convert.ToDouble(r["TotalSum"]))));
            // Single and Multiple each cover two problems, while low is expected to give 0.
            Assert.Equal(2, Pro_FeaService.HasProblemByPartitionID(bank.Single, bank.Course));
            Assert.Equal(2, Pro_FeaService.HasProblemByPartitionID(bank.Multiple));
            Assert.Equal(0, Pro_FeaService.HasProblemByPartitionID(bank.Low));
            // Score values run from 0 to 80, and four problems carry a Score value.
            Assert.Equal((0f, 80f), (Pro_FeaService.GetProblemMinValue(bank.Score), Pro_FeaService.GetProblemMaxValue(bank.Score)));
            Assert.Equal(0f, Pro_FeaService.GetProblemMaxValue(1));
            Assert.Equal(4, Pro_FeaService.GetproblemsByfeatureID(bank.Score));

            // Sets Score to 65 for both Ids[2] and Ids[3] and leaves Ids[1] at 60. Both stay in
            // high, so its count is still 2.
            Assert.True(Pro_FeaService.SaveProblemsFeature(bank.Math, ids[2] + "," + ids[3], bank.Score, 65));
            Assert.Equal((65f, 65f, 60f), (Pro_FeaService.GetValue(ids[2], bank.Score), Pro_FeaService.GetValue(ids[3], bank.Score), Pro_FeaService.GetValue(ids[1], bank.Score)));
            DataTable perCourse = Pro_FeaService.StatProblemCountByCourseIDs(bank.Course.ToString(), bank.Math);
            Assert.Equal(2, perCourse.Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["FeaturePartitionID"]) == bank.Low).Select(r => Convert.ToInt32(r["Count"])).Single());
            Assert.Equal(2, Pro_FeaService.StatProblemCountByCourseIDs(bank.Course.ToString(), 0).Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["FeaturePartitionID"]) == bank.High).Select(r => Convert.ToInt32(r["Count"])).Single());
            // Each row starts with the feature id, 1 for both type partitions, followed by the
            // partition id and its problem count.
            DataTable perPaper = Pro_FeaService.StatFPProblemCountByCourseIDs(bank.Course.ToString(), 0);
            Assert.Equal(new[] { (1, bank.Single, 2), (1, bank.Multiple, 2) }, perPaper.Rows.Cast<DataRow>().Take(2).Select(r => (Convert.ToInt32(r[0]), Convert.ToInt32(r[1]), Convert.ToInt32(r["Count"]))));
        }
    }
}
