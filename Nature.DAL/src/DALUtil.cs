using System;
using System.Collections.Generic;


namespace Nature.DAL
{
    /// <summary>
    /// 数据库DAL
    /// </summary>
    public class DALUtil
    {
        /// <summary>
        /// Stands in for an id list that holds no id: a subquery with no rows, so "in (...)" matches
        /// nothing and "not in (...)" everything, where an empty "in ()" would not parse.
        /// </summary>
        public const string NoIDs = "select null where 1=0";

        public static string Join(int[] value)
        {
            return Join(",", value);
        }

        /// <summary>
        /// Example: separator "," with {1,2,3} gives "1,2,3", and an empty array gives "". A null
        /// array throws.
        /// </summary>
        public static string Join(string separator, int[] value)
        {
            string data = string.Empty;
            for (int i = 0; i < value.Length; i++)
            {
                data += (i == 0 ? "" : separator) + Convert.ToString(value[i]);
            }
            return data;
        }

        public static string Join<T>(string separator, List<T> value)
        {
            // Same output as the array overload; string concatenation in a loop grows in cost with
            // the length of the list.
            string data = string.Empty;
            for (int i = 0; i < value.Count; i++)
            {
                data += (i == 0 ? "" : separator) + Convert.ToString(value[i]);
            }
            return data;
        }
    }
}
