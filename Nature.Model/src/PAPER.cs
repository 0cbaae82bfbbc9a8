/*
 * Describes a paper as a flat mutable record: it carries its PAPERDESIGN object, a Problems
 * string, scheduling dates, several flags and integer codes, and creator data. Every property
 * reads or writes its backing field directly, with no checks or derived values, so any consistency
 * between fields, such as start before end, is left to callers.
 */
using System;

namespace Nature.Model 
{
    /// <summary>
    /// PAPER object for NATURE. 
    /// </summary>
    public class PAPER
    {
        #region Members

        int paperID;

        /// <summary>
        /// Null until assigned; the paper keeps the whole PAPERDESIGN object rather than an id.
        /// </summary>
        PAPERDESIGN paperDesign;

        /// <summary>
        /// Problems is held as one string, starting as string.Empty; this class does not split or
        /// parse it.
        /// </summary>
        string problems = string.Empty;

        /// <summary>
        /// These three dates are nullable, so null can mean not set, unlike LastUpdated, which
        /// reads DateTime.MinValue when never assigned.
        /// </summary>
        DateTime? dateUsed;
        DateTime? dateStarted;
        DateTime? dateEnded;

        bool randomTest;

        string name = string.Empty;

        /// <summary>
        /// Pwd starts as string.Empty and is returned exactly as stored.
        /// </summary>
        string pwd = string.Empty;

        string description = string.Empty;

        DateTime lastUpdated;

        bool multiTeacher;

        bool fixedTime;

        int teacherUserID;

        /// <summary>
        /// GradeType and AnswerType are bare ints defaulting to 0; any value is stored as given.
        /// </summary>
        int gradeType;

        int answerType;

        bool autoChange;

        /// <summary>
        /// Created is nullable while CreateID is a plain int, so an unset creator reads as 0, not
        /// null.
        /// </summary>
        DateTime? created;
        int createID;

        #endregion




        #region Public_Properties

        public int PaperID
        {
            set { paperID = value; }
            get { return paperID; }
        }

        public PAPERDESIGN PaperDesign
        {
            get { return paperDesign; }
            set { paperDesign = value; }
        }

        public string Problems
        {
            get { return problems; }
            set { problems = value; }
        }

        public DateTime? DateUsed
        {
            get { return dateUsed; }
            set { dateUsed = value; }
        }

        public DateTime? DateStarted
        {
            get { return dateStarted; }
            set { dateStarted = value; }
        }

        public DateTime? DateEnded
        {
            get { return dateEnded; }
            set { dateEnded = value; }
        }

        public bool RandomTest
        {
            get { return randomTest; }
            set { randomTest = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string Pwd
        {
            set { pwd = value; }
            get { return pwd; }
        }

        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set { lastUpdated = value; }
        }

        public bool MultiTeacher
        {
            set { multiTeacher = value; }
            get { return multiTeacher; }
        }

        public bool FixedTime
        {
            set { fixedTime = value; }
            get { return fixedTime; }
        }

        public int TeacherUserID
        {
            set { teacherUserID = value; }
            get { return teacherUserID; }
        }

        public int GradeType
        {
            set { gradeType = value; }
            get { return gradeType; }
        }

        public int AnswerType
        {
            set { answerType = value; }
            get { return answerType; }
        }

        public bool AutoChange
        {
            set { autoChange = value; }
            get { return autoChange; }
        }

        public DateTime? Created
        {
            set { created = value; }
            get { return created; }
        }

        public int CreateID
        {
            set { createID = value; }
            get { return createID; }
        }


        #endregion
    }
}
