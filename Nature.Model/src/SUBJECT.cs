/*
 * Holds one subject as a mutable record whose properties read and write their fields directly.
 */
using System;

namespace Nature.Model 
{
	/// <summary>
	/// SUBJECT object for NATURE. 
	/// </summary>
    public class SUBJECT
    {
        #region Members

        private int subjectID;

        /// <summary>
        /// Name and Description start as string.Empty, so unset values read as empty strings rather
        /// than null.
        /// </summary>
        private string name = string.Empty;

        private string description = string.Empty;

        /// <summary>
        /// Lastupdated is a plain DateTime that reads DateTime.MinValue if never set, while Created
        /// is nullable and reads null; CreateID defaults to 0.
        /// </summary>
        private DateTime lastupdated;

        private int createID;

        private DateTime? created;
        #endregion

        #region Public_Properties

        public int SubjectID
        {
            get { return subjectID; }
            set { subjectID = value; }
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

        public DateTime Lastupdated
        {
            get { return lastupdated; }
            set { lastupdated = value; }
        }

        public int CreateID
        {
            get { return createID; }
            set { createID = value; }
        }

        public DateTime? Created
        {
            get { return created; }
            set { created = value; }
        }
        #endregion
    }
}
