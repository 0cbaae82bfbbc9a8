/*
 * Drives the subject service through one full cycle on a freshly built database. Two subjects are
 * added and listed in insertion order, then read back by id. Each one is checked for a name clash,
 * then modified and deleted.
 */
using System;
using System.Linq;
using Nature.DAL;
using Nature.Model;
using Xunit;

namespace Nature.Tests
{
    public class SubjectTests
    {
        [Fact]
        public void J06_SubjectsAreAddedReadCheckedModifiedAndDeleted()
        {
            TestDb.Fresh();
            int math = SUBJECTService.AddSubject(new SUBJECT { Name = "Math", Description = "numbers" });
            int art = SUBJECTService.AddSubject(new SUBJECT { Name = "Art" });
            Assert.Equal(new[] { "Math", "Art" }, SUBJECTService.GetAllSubjects().Select(s => s.Name));

            SUBJECT read = SUBJECTService.GetSubject(math);
            Assert.Equal("numbers", read.Description);
            Assert.Equal("", SUBJECTService.GetSubject(art).Description);
            Assert.Null(SUBJECTService.GetSubject(999));

            // The clash check is expected to ignore case and to skip the subject whose id is
            // passed as a string. So Math is found when nothing or art is excluded, but not when
            // math itself is excluded.
            Assert.True(SUBJECTService.CheckSubjectExist("math", null));
            Assert.False(SUBJECTService.CheckSubjectExist("Math", math.ToString()));
            Assert.True(SUBJECTService.CheckSubjectExist("Math", art.ToString()));

            read.Name = "Mathematics";
            read.Lastupdated = new DateTime(2020, 5, 6, 7, 8, 9);
            Assert.True(SUBJECTService.ModifySubject(read));
            Assert.Equal(read.Lastupdated, SUBJECTService.GetSubject(math).Lastupdated);
            Assert.False(SUBJECTService.ModifySubject(new SUBJECT { SubjectID = 999, Name = "x" }));

            Assert.True(SUBJECTService.DelSubject(art));
            Assert.Equal(new[] { "Mathematics" }, SUBJECTService.GetAllSubjects().Select(s => s.Name));
        }
    }
}
