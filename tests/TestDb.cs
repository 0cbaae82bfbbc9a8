using System.IO;
using Nature.DAL;
using Xunit;

// Every test works on the one database file that the Nature connection names, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nature.Tests
{
    /// <summary>Makes a new database, as a caller does: DBUpdater.UpgradeDatabase on an empty file.</summary>
    public static class TestDb
    {
        public const string File = "nature-tests.db";

        public static void Fresh()
        {
            foreach (string suffix in new[] { "", "-wal", "-shm" })
            {
                System.IO.File.Delete(File + suffix);
            }
            Assert.True(DBUpdater.UpgradeDatabase());
        }
    }
}
