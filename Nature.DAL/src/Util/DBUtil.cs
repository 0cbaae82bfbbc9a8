using System;
using System.Configuration;

namespace Nature.DAL.Util
{
    /// <summary>
    /// Base of the database helpers: hands out the helper for the configured database and turns
    /// values between .NET and database form.
    /// </summary>
    public class DBUtil
    {
        /// <summary>
        /// A new helper for the "Nature" connection in the calling program's config file:
        /// OracleHelper when its providerName is System.Data.OracleClient, else SqlHelper.
        /// </summary>
        public static IDBHelper GetInstance()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["Nature"];
            if (settings.ProviderName == "System.Data.OracleClient")
            {
                return new OracleHelper(settings.ConnectionString);
            }
            return new SqlHelper(settings.ConnectionString);
        }

        /// <summary>The value, or defaultValue when it is database NULL.</summary>
        public static object DB2Value(object value, object defaultValue)
        {
            return value == null || value is DBNull ? defaultValue : value;
        }

        /// <summary>Database NULL for null, else the value.</summary>
        public static object DB2Null(object value)
        {
            return value is DBNull ? null : value;
        }

        /// <summary>The value, or database NULL for null.</summary>
        public static object Null2DB(object value)
        {
            return value ?? DBNull.Value;
        }

        /// <summary>The value, or database NULL for 0.</summary>
        public static object Zero2DB(int value)
        {
            return value == 0 ? (object)DBNull.Value : value;
        }

        public static object GetNullZero(int value)
        {
            return Zero2DB(value);
        }

        /// <summary>The text, or database NULL when it is null or empty.</summary>
        public static object GetNullEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? (object)DBNull.Value : value;
        }

        /// <summary>The date, or null when it is database NULL.</summary>
        public static DateTime? DBDateTime2Null(object value)
        {
            return value == null || value is DBNull ? (DateTime?)null : Convert.ToDateTime(value);
        }
    }
}
