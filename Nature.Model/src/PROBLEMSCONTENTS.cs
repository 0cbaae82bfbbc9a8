/*
 * Links a problem id to a content id with a Lastupdated time; the ids default to 0 and the time to
 * DateTime.MinValue until set, with no checks.
 */
using System;

namespace Nature.Model 
{
    /// <summary>
    /// PROBLEMSCONTENTS object for NATURE. 
    /// </summary>
    public class PROBLEMSCONTENTS
    {

        int problemID;

        int contentID;

        DateTime lastupdated;


        public int ProblemID
        {
            get { return problemID; }
            set { problemID = value; }
        }

        public int ContentID
        {
            get { return contentID; }
            set { contentID = value; }
        }

        public DateTime Lastupdated
        {
            get { return lastupdated; }
            set { lastupdated = value; }
        }
    }
}
