using System;

namespace Nature.DAL
{
    /// <summary>
    /// One earlier answer to a problem and when its practice started, as GetHistoryAnswer lists it.
    /// </summary>
    public struct Data
    {
        public string result;
        public DateTime startTime;
    }
}
