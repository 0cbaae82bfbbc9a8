using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Nature.DAL;
using Nature.DAL.Util;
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

        /// <summary>A scalar through the helper a caller gets, with parameters given as name, value, name, value.</summary>
        public static object Scalar(string sql, params object[] nameValues)
        {
            IDBHelper db = DBUtil.GetInstance();
            return db.ExecuteScalar(sql, Enumerable.Range(0, nameValues.Length / 2).Select(i => db.MakeInParam((string)nameValues[2 * i], nameValues[2 * i + 1])).ToArray());
        }

        /// <summary>Names another provider for the Nature connection until the result is disposed.</summary>
        public static IDisposable Provider(string providerName)
        {
            string before = SetProvider(providerName);
            return new Restore(() => SetProvider(before));
        }

        private static string SetProvider(string providerName)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            ConnectionStringSettings nature = config.ConnectionStrings.ConnectionStrings["Nature"];
            string before = nature.ProviderName;
            nature.ProviderName = providerName;
            config.Save();
            ConfigurationManager.RefreshSection("connectionStrings");
            return before;
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action action;
            public Restore(Action action) { this.action = action; }
            public void Dispose() { action(); }
        }
    }
}
