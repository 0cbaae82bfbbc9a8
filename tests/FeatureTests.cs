/*
 * Exercises the feature, feature-format, feature-partition and course-partition services against a
 * fresh database. The helpers Format, Feature and Partition insert a row with fixed extra fields
 * and return its new ID. Each test then chains calls whose results depend on the rows added or
 * removed by the lines before them. A fresh database already holds features 1 to 4, named "Problem
 * type", "Mark", "Difficulty" and "Division", which several expected ID lists include.
 */
using System;
using System.Linq;
using Nature.DAL;
using Nature.DAL.Util;
using Nature.Model;
using Xunit;

namespace Nature.Tests
{
    public class FeatureTests
    {
        /// <summary>
        /// Lastupdated is a fixed date so that reads can compare it exactly, except after a modify,
        /// which stamps the current time.
        /// </summary>
        private static int Format(string name = "decimal", string format = "0.00")
        {
            return FEATUREFORMATService.AddFeatureformat(new FEATUREFORMAT { Name = name, Format = format, Description = "d", Lastupdated = new DateTime(2020, 1, 1) });
        }

        /// <summary>
        /// The format is passed as a stub carrying only its ID, and ValueIncrement and DefaultValue
        /// are fixed. The tests add type-1 features such as Level and type-0 features such as
        /// Colour.
        /// </summary>
        private static int Feature(string name, int type, int format, int system = 0, float min = 0, float max = 10)
        {
            return FEATUREService.AddFeature(new FEATURE { Name = name, Type = type, System = system, Minimum = min, Maximum = max, ValueIncrement = 0.5f, DefaultValue = 1, Featureformat = new FEATUREFORMAT { FeatureformatID = format } });
        }

        /// <summary>
        /// ExtProperties is the name plus "-ext", so a test can tell which partition an extension
        /// value came from.
        /// </summary>
        private static int Partition(int feature, string name, float min, float max)
        {
            return FEATUREPARTITIONService.AddFeaturePartition(new FEATUREPARTITION { Feature = new FEATURE { FeatureID = feature }, Name = name, Minimum = min, Maximum = max, ExtProperties = name + "-ext" });
        }

        [Fact]
        public void J13_FeaturesAreAddedFoundModifiedAndDropped()
        {
            TestDb.Fresh();
            int format = Format();
            int level = Feature("Level", 1, format, min: 1.4f, max: 9.6f);
            int colour = Feature("Colour", 0, format);
            // The four built-in features come first, then the new ones in insert order.
            Assert.Equal(new[] { "Problem type", "Mark", "Difficulty", "Division", "Level", "Colour" }, FEATUREService.GetAllFeatures().Select(f => f.Name));
            // This ordering puts the two new features first, Colour ahead of Level.
            Assert.Equal(new[] { "Colour", "Level" }, FEATUREService.GetAllFeatureASC().Take(2).Select(f => f.Name));
            // Type 0 matches built-in feature 1 and Colour.
            Assert.Equal(new[] { 1, colour }, FEATUREService.GetFeatureByType(0).Select(f => f.FeatureID));
            // Only built-in features 2 to 4 come back; the added ones are not included.
            Assert.Equal(new[] { 2, 3, 4 }, FEATUREService.GetFeatureIDs());
            // Returns true for built-in feature 2 and false for the newly added Level.
            Assert.True(FEATUREService.CheckFeatureExist(2));
            Assert.False(FEATUREService.CheckFeatureExist(level));

            FEATURE read = FEATUREService.GetFeature(level);
            // The float limits 1.4 and 9.6 round-trip exactly, and the format comes back with its
            // Name filled.
            Assert.Equal(("Level", 1.4f, 9.6f, 0.5f, "decimal"), (read.Name, read.Minimum, read.Maximum, read.ValueIncrement, read.Featureformat.Name));
            Assert.Null(FEATUREService.GetFeature(999));
            Assert.Equal("Colour", FEATUREService.GetFatureName(colour));
            Assert.Null(FEATUREService.GetFatureName(999));
            // Equals the last assigned feature ID plus one.
            Assert.Equal(colour + 1, FEATUREService.GetFeatureNumber());
            Assert.Equal(new[] { level, colour }, FEATUREService.GetFeatureByFeatureformatID(format).Select(f => f.FeatureID));

            int algebra = COURSEService.AddCourse(new COURSE { Name = "Algebra" }), geometry = COURSEService.AddCourse(new COURSE { Name = "Geometry" });
            // "choice" is a partition of built-in feature 1, which decides the validity check
            // below.
            int low = Partition(level, "low", 0, 5), red = Partition(colour, "red", 1, 1), choice = Partition(1, "choice", 1, 1);
            Course_FeaService.AddCourseFeaturePartitions(algebra, low, 1);
            Course_FeaService.AddCourseFeaturePartitions(algebra, red, 1);
            Course_FeaService.AddCourseFeaturePartitions(geometry, red, 1);
            // Algebra links to both Level and Colour, but with argument 1 only Level, the type-1
            // feature, comes back.
            Assert.Equal(new[] { level }, FEATUREService.GetFeatureBycourseID(algebra, 1).Select(f => f.FeatureID));
            // With a comma list, only Colour comes back, the one feature linked to both courses.
            // The plural method below returns the union instead and accepts a space after the
            // comma.
            Assert.Equal(new[] { colour }, FEATUREService.GetFeaturesByCouID(algebra + "," + geometry).Select(f => f.FeatureID));
            Assert.Equal(new[] { level, colour }, FEATUREService.GetFeaturesByCouIDs(algebra + ", " + geometry).Select(f => f.FeatureID));
            // Algebra has no partition of feature 1, so it is not valid. Geometry becomes valid
            // once "choice" is linked to it.
            Assert.False(FEATUREService.isValidFeaturesByCourseID(algebra));
            Course_FeaService.AddCourseFeaturePartitions(geometry, choice, 1);
            Assert.True(FEATUREService.isValidFeaturesByCourseID(geometry));
            int content = CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = geometry }, Name = "g" });
            Pro_ConService.AddProblemContents(100, content);
            // Problem 100 reaches geometry through its content, so it gets the features of
            // geometry's partitions: feature 1 and Colour.
            Assert.Equal(new[] { 1, colour }, FEATUREService.GetFeatureByProblem(100).Select(f => f.FeatureID));

            read.Name = "Height";
            read.Minimum = 2;
            Assert.True(FEATUREService.ModifyFeature(read));
            Assert.Equal(("Height", 2f), (FEATUREService.GetFeature(level).Name, FEATUREService.GetFeature(level).Minimum));
            // An unknown ID updates nothing and returns false.
            Assert.False(FEATUREService.ModifyFeature(new FEATURE { FeatureID = 999 }));

            // The problem value stored here for Level must disappear along with the feature;
            // GetValue then reports 0.
            Pro_FeaService.SaveProblemFeature(100, level, -1, 3);
            // Deleting a feature also removes its partitions, their course links and problem
            // values, as the next four checks show.
            Assert.True(FEATUREService.DelFeature(level));
            Assert.Null(FEATUREService.GetFeature(level));
            Assert.Empty(FEATUREPARTITIONService.GetFeaturePartitionsByFeatureID(level));
            Assert.False(Course_FeaService.CheckCourseFeaturePartitionExist(algebra, low));
            Assert.Equal(0, Pro_FeaService.GetValue(100, level));
        }

        [Fact]
        public void FeatureAndPartitionNamesClashOnlyWithOthers()
        {
            TestDb.Fresh();
            int format = Format();
            int level = Feature("Level", 1, format), size = Feature("Size", 1, format);
            // True means the name clashes with a feature other than the given ID, compared without
            // case: "level" clashes with Level when no ID is excluded.
            Assert.True(FEATUREService.CheckFeatureName("level", null));
            // A feature keeping its own name is no clash, but taking another feature's name is.
            Assert.False(FEATUREService.CheckFeatureName("Level", level.ToString()));
            Assert.True(FEATUREService.CheckFeatureName("Size", level.ToString()));
            int low = Partition(level, "low", 0, 5);
            Partition(level, "high", 5, 10);
            Partition(size, "small", 0, 5);
            // Partition names clash case-insensitively within one feature only, excluding the
            // given partition ID. "small" belongs to Size, so it is free under Level.
            Assert.True(FEATUREPARTITIONService.CheckFeaturePartitionName("LOW", null, level.ToString()));
            Assert.False(FEATUREPARTITIONService.CheckFeaturePartitionName("low", low.ToString(), level.ToString()));
            Assert.True(FEATUREPARTITIONService.CheckFeaturePartitionName("high", low.ToString(), level.ToString()));
            Assert.False(FEATUREPARTITIONService.CheckFeaturePartitionName("small", null, level.ToString()));
        }

        [Fact]
        public void J14_FeatureFormats()
        {
            TestDb.Fresh();
            int money = Format("money", "#,##0.00");
            int percent = Format("percent", "0%");
            // Formats come back in insert order.
            Assert.Equal(new[] { "money", "percent" }, FEATUREFORMATService.GetAllFeatureformats().Select(f => f.Name));
            Assert.Equal(new[] { "#,##0.00", "0%" }, FEATUREFORMATService.GetFeatureformats().Select(f => f.Format));
            FEATUREFORMAT read = FEATUREFORMATService.GetFeatureformat(percent);
            Assert.Equal(("percent", "0%", "d", new DateTime(2020, 1, 1)), (read.Name, read.Format, read.Description, read.Lastupdated));
            Assert.Null(FEATUREFORMATService.GetFeatureformat(999));
            // Returns the whole format object, not just a string, and null for an unknown ID.
            Assert.Equal("money", FEATUREFORMATService.GetFeatureFormatName(money).Name);
            Assert.Null(FEATUREFORMATService.GetFeatureFormatName(999));
            Assert.Equal("0%", FEATUREFORMATService.GetFormatByFeatureID(Feature("Share", 1, percent)));
            // An unknown feature gives an empty string rather than null.
            Assert.Equal("", FEATUREFORMATService.GetFormatByFeatureID(999));
            read.Format = "0.0%";
            Assert.True(FEATUREFORMATService.ModifyFeatureformat(read));
            // Modify stamps Lastupdated with the current time and ignores the fixed date held by
            // the object.
            Assert.True(FEATUREFORMATService.GetFeatureformat(percent).Lastupdated > DateTime.Now.AddMinutes(-1));
            Assert.False(FEATUREFORMATService.ModifyFeatureformat(new FEATUREFORMAT { FeatureformatID = 999, Format = "x" }));
            Assert.True(FEATUREFORMATService.DelFeatureformat(money));
            // A second delete of the same ID finds nothing and returns false.
            Assert.False(FEATUREFORMATService.DelFeatureformat(money));
            Assert.Equal(new[] { "0.0%" }, FEATUREFORMATService.GetAllFeatureformats().Select(f => f.Format));
        }

        [Fact]
        public void J15_FeaturePartitions()
        {
            TestDb.Fresh();
            int format = Format();
            int level = Feature("Level", 1, format, min: 2);
            // With no partitions, the result is 2, the feature's Minimum, not its Maximum of 10.
            // With partitions it is the highest partition maximum, 9.5, and an unknown feature
            // gives -1.
            Assert.Equal(2f, FEATUREPARTITIONService.GetMaximumValueByFeatureID(level));
            Assert.False(FEATUREPARTITIONService.GetHaspartitions(level));
            Assert.False(FEATUREPARTITIONService.CheckFeaturepartitionByFeaID(level));
            // Gives 0 while no partition exists; once partitions exist it gives the last partition
            // ID plus one.
            Assert.Equal(0, FEATUREPARTITIONService.GetFeaturePartitionNumber());
            int low = Partition(level, "low", 2, 5), high = Partition(level, "high", 5.5f, 9.5f);
            Assert.Equal(9.5f, FEATUREPARTITIONService.GetMaximumValueByFeatureID(level));
            Assert.Equal(-1f, FEATUREPARTITIONService.GetMaximumValueByFeatureID(999));
            Assert.True(FEATUREPARTITIONService.GetHaspartitions(level));
            Assert.True(FEATUREPARTITIONService.CheckFeaturepartitionByFeaID(level));
            Assert.Equal(high + 1, FEATUREPARTITIONService.GetFeaturePartitionNumber());

            Assert.Equal(new[] { "low", "high" }, FEATUREPARTITIONService.GetFeaturePartitionsByFeatureID(level).Select(p => p.Name));
            Assert.Equal(2, FEATUREPARTITIONService.GetAllFeaturePartitions().Count);
            FEATUREPARTITION read = FEATUREPARTITIONService.GetFeaturePartiton(high);
            Assert.Equal(("high", 5.5f, 9.5f, "high-ext", "Level"), (read.Name, read.Minimum, read.Maximum, read.ExtProperties, read.Feature.Name));
            Assert.Null(FEATUREPARTITIONService.GetFeaturePartiton(999));
            // Returns only partitions of type-1 features. It still returns just low and high after
            // the type-0 partition red is added further down.
            Assert.Equal(new[] { low, high }, FEATUREPARTITIONService.GetNumericPartID());
            // The non-numeric entry in the ID list is skipped.
            Assert.Equal(new[] { low, high }, FEATUREPARTITIONService.GetFPIDsByFeatureIDs(level + ",'x'"));
            // Lists partitions of feature 1 only, so it is empty until "single choice" and
            // "multiple choice" are added below.
            Assert.Empty(FEATUREPARTITIONService.GetFPIDs());
            Assert.Equal(new[] { "high" }, FEATUREPARTITIONService.GetPartitionsByPartitionIDs(high.ToString()).Select(p => p.Name));

            int colour = Feature("Colour", 0, format);
            // Null while only type-1 partitions exist; after the type-0 partition red is added,
            // red is returned.
            Assert.Null(FEATUREPARTITIONService.GetFirstFeaturepartiton());
            Partition(colour, "red", 1, 1);
            Assert.Equal("red", FEATUREPARTITIONService.GetFirstFeaturepartiton().Name);
            int algebra = COURSEService.AddCourse(new COURSE { Name = "Algebra" });
            Course_FeaService.AddCourseFeaturePartitions(algebra, high, 1);
            // Gives the partitions of the feature that are linked to the listed courses, skipping
            // the non-numeric entry. An empty list yields nothing.
            Assert.Equal(new[] { "high" }, FEATUREPARTITIONService.GetCommonFeaturePartiton(level, algebra + ",x").Select(p => p.Name));
            Assert.Empty(FEATUREPARTITIONService.GetCommonFeaturePartiton(level, ""));
            Assert.Equal(new[] { "high" }, FEATUREPARTITIONService.GetFeaturePartitionInfos(algebra, level).Select(p => p.Name));
            Assert.Empty(FEATUREPARTITIONService.GetFeaturePartitionInfos(algebra, colour));
            Assert.Equal(new[] { low, high }, FEATUREPARTITIONService.GetNumericPartID());

            // Both are point ranges of feature 1: single covers 1-1 and multiple covers 2-2.
            int single = Partition(1, "single choice", 1, 1), multiple = Partition(1, "multiple choice", 2, 2);
            Assert.Equal(new[] { single, multiple }, FEATUREPARTITIONService.GetFPIDs());
            Assert.Equal(new[] { "single choice-ext", "multiple choice-ext" }, FEATUREPARTITIONService.GetExtByFeaID().Values);
            // Problem 100 gets value 2 for feature 1, which falls in multiple's range. Problem 200
            // gets value 1, saved with a third argument of 3 instead of -1.
            Pro_FeaService.SaveProblemFeature(100, 1, -1, 2);
            Pro_FeaService.SaveProblemFeature(200, 1, 3, 1);
            // With true, the partition comes back with its ExtProperties as well.
            FEATUREPARTITION type = FEATUREPARTITIONService.GetFeaturepartitionByProID(100, true);
            Assert.Equal(("multiple choice", "multiple choice-ext"), (type.Name, type.ExtProperties));
            Assert.Equal("multiple choice", FEATUREPARTITIONService.GetFeaturepartitionByProID(100).Name);
            // Problem 200 was saved with the third argument 3, and no partition is found for it
            // here.
            Assert.Null(FEATUREPARTITIONService.GetFeaturepartitionByProID(200));
            // Called with 3, the lookup maps each listed problem to the partition holding its
            // value: 100 to multiple (value 2) and 200 to single (value 1). The non-numeric "x" is
            // skipped.
            var byProblem = FEATUREPARTITIONService.GetFeaIDProID(3, "100,200,x");
            Assert.Equal((multiple, single), (byProblem[100], byProblem[200]));

            read.Name = "upper";
            read.Minimum = 6;
            Assert.True(FEATUREPARTITIONService.ModifyFeaturePartition(read));
            Assert.Equal(("upper", 6f), (FEATUREPARTITIONService.GetFeaturePartiton(high).Name, FEATUREPARTITIONService.GetFeaturePartiton(high).Minimum));
            read.Name = "top";
            read.Minimum = 7;
            read.Lastupdated = new DateTime(2021, 1, 1);
            // ModifyPartition writes Name and Lastupdated but leaves Minimum at 6, while
            // ModifyFeaturePartition above also wrote Minimum.
            Assert.True(FEATUREPARTITIONService.ModifyPartition(read));
            Assert.Equal(("top", 6f, new DateTime(2021, 1, 1)), (FEATUREPARTITIONService.GetFeaturePartiton(high).Name, FEATUREPARTITIONService.GetFeaturePartiton(high).Minimum, FEATUREPARTITIONService.GetFeaturePartiton(high).Lastupdated));

            // Deleting a partition also removes its course links, so algebra is left with none.
            Assert.True(FEATUREPARTITIONService.DelFeaturePartition(high));
            Assert.Null(FEATUREPARTITIONService.GetFeaturePartiton(high));
            Assert.Empty(Course_FeaService.GetCourseFeaturePartitionsByCouID(algebra));
        }

        [Fact]
        public void GetFeaturePartitonByValueFindsTheRangeHoldingAValue()
        {
            TestDb.Fresh();
            int level = Feature("Level", 1, Format());
            int low = Partition(level, "low", 0, 4.5f), high = Partition(level, "high", 5, 10);
            // Both ends of a range match: 0 and 4.5 find low, and 5 and 10 find high. The gap
            // between 4.5 and 5, values above 10 and a feature without partitions all give null.
            Assert.Equal(low, FEATUREPARTITIONService.GetFeaturePartitonByValue(level, 0).FeaturepartitionID);
            Assert.Equal(low, FEATUREPARTITIONService.GetFeaturePartitonByValue(level, 4.5).FeaturepartitionID);
            Assert.Null(FEATUREPARTITIONService.GetFeaturePartitonByValue(level, 4.75));
            Assert.Equal(high, FEATUREPARTITIONService.GetFeaturePartitonByValue(level, 5).FeaturepartitionID);
            // The partition comes back with its Feature filled, including the name.
            Assert.Equal("Level", FEATUREPARTITIONService.GetFeaturePartitonByValue(level, 10).Feature.Name);
            Assert.Null(FEATUREPARTITIONService.GetFeaturePartitonByValue(level, 10.5));
            Assert.Null(FEATUREPARTITIONService.GetFeaturePartitonByValue(level + 1, 5));
        }

        [Fact]
        public void J16_CourseFeaturePartitionLinks()
        {
            TestDb.Fresh();
            int format = Format();
            int level = Feature("Level", 1, format), colour = Feature("Colour", 0, format);
            int low = Partition(level, "low", 0, 5), high = Partition(level, "high", 5.5f, 10), red = Partition(colour, "red", 1, 1);
            // Feature 2 is the built-in "Mark" feature.
            int mark = Partition(2, "full", 0, 100);
            int algebra = COURSEService.AddCourse(new COURSE { Name = "Algebra" }), geometry = COURSEService.AddCourse(new COURSE { Name = "Geometry" });
            // Returns true and stores the default weight 0.5.
            Assert.True(Course_FeaService.AddCourseFeaturePartitions(algebra, low, 0.5f));
            Course_FeaService.AddCourseFeaturePartitions(algebra, high, 1);
            Course_FeaService.AddCourseFeaturePartitions(algebra, red, 1);
            Course_FeaService.AddCourseFeaturePartitions(algebra, mark, 1);
            Course_FeaService.AddCourseFeaturePartitions(geometry, red, 2);

            Assert.Equal(5, Course_FeaService.GetAllCourseFeaturePartitions().Count);
            Assert.Equal(new[] { 0.5f, 1, 1, 1 }, Course_FeaService.GetCourseFeaturePartitionsByCouID(algebra).Select(l => l.Defaultweight));
            // The IDs are distinct, but the order is not fixed, so the check sorts them first.
            Assert.Equal(new[] { 2, level, colour }, Course_FeaService.GetFeatureIDsByCouID(algebra).OrderBy(i => i));
            Assert.Equal(new[] { algebra, geometry }, Course_FeaService.GetCourseDic(colour).OrderBy(i => i));
            // The type-0 feature Colour comes first; the order of the rest is not fixed.
            var byType = Course_FeaService.GetFeaturesByCouID(algebra);
            Assert.Equal("Colour", byType[0].Name);
            Assert.Equal(new[] { "Level", "Mark" }, byType.Skip(1).Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(new[] { low, high }, Course_FeaService.GetFeaturePartitionIDsByCouID(algebra, level));
            Assert.Equal(new[] { "low", "high" }, Course_FeaService.GetFeaturePartitionsByCouID(algebra, level).Select(p => p.Name));
            Assert.True(Course_FeaService.CheckCourseFeaturePartitionExist(algebra, red));
            Assert.False(Course_FeaService.CheckCourseFeaturePartitionExist(geometry, low));
            // The first argument lists partitions to leave out, skipping the non-numeric entry.
            // Mark's partition is absent from both results.
            Assert.Equal(new[] { high, red }, Course_FeaService.GetFeaturePartitionIDs(low + ",x", algebra));
            Assert.Equal(new[] { low, high, red }, Course_FeaService.GetFeaturePartitionIDs("", algebra));
            Assert.Equal(new[] { red }, Course_FeaService.GetFeaturePartitionIDsByFeatureType(algebra, 0));

            Assert.True(Course_FeaService.checkPartitionByCouID(algebra, 1));
            // Argument 1 removes only the red link, leaving low, high and mark; a repeat call
            // finds nothing and returns false.
            Assert.True(Course_FeaService.DelCou_ParByCouID(algebra, 1));
            Assert.Equal(new[] { low, high, mark }, Course_FeaService.GetCourseFeaturePartitionsByCouID(algebra).Select(l => l.FeaturepartitionID));
            Assert.False(Course_FeaService.checkPartitionByCouID(algebra, 1));
            Assert.False(Course_FeaService.DelCou_ParByCouID(algebra, 1));

            int content = CONTENTService.AddContent(new CONTENT { Course = new COURSE { CourseID = algebra }, Name = "a" });
            Pro_ConService.AddProblemContents(100, content);
            Pro_ConService.AddProblemContents(200, content);
            Pro_FeaService.SaveProblemFeature(100, level, -1, 3);
            Pro_FeaService.SaveProblemFeature(200, level, -1, 7);
            Pro_FeaService.SaveProblemFeature(300, level, -1, 3);
            // Clears only values of problems in algebra's content that fall in low's 0-5 range.
            // Problem 100 (value 3) drops to 0, problem 200 (value 7) and problem 300 (not in
            // algebra) keep theirs, and the low link itself goes too.
            Assert.True(Course_FeaService.DelProblemsFeaturesByFP(algebra, low));
            Assert.Equal((0f, 7f, 3f), (Pro_FeaService.GetValue(100, level), Pro_FeaService.GetValue(200, level), Pro_FeaService.GetValue(300, level)));
            Assert.False(Course_FeaService.CheckCourseFeaturePartitionExist(algebra, low));

            Assert.True(Course_FeaService.DelCourseFeaturePartitions(algebra, high));
            Assert.False(Course_FeaService.DelCourseFeaturePartitions(algebra, high));
            // Given red's partition ID, this removes the one link red still has, to geometry.
            Assert.True(Course_FeaService.DelCourseFeaturePartitionByFeaID(red));
            // Removes algebra's remaining link, mark; a repeat call returns false, and the link
            // table ends empty.
            Assert.True(Course_FeaService.DelCourseFeaturePartitionByCouID(algebra));
            Assert.False(Course_FeaService.DelCourseFeaturePartitionByCouID(algebra));
            Assert.Empty(Course_FeaService.GetAllCourseFeaturePartitions());
        }
    }
}
