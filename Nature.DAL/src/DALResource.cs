using System.IO;

namespace Nature.DAL
{
    /// <summary>
    /// Text resources of the DAL. upgrade2010 is the schema script that DBUpdater runs, embedded
    /// from upgrade2010.sql.
    /// </summary>
    internal class DALResource
    {
        internal static string upgrade2010
        {
            get
            {
                using (Stream stream = typeof(DALResource).Assembly.GetManifestResourceStream("Nature.DAL.upgrade2010.sql"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
