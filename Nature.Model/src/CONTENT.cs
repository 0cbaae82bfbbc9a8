/*
 * Holds one content record as mutable fields behind plain get/set properties, with no validation
 * or behavior; the record carries a reference to its COURSE object rather than a course id.
 */
using System;

namespace Nature.Model 
{
	/// <summary>
	/// CONTENT object for NATURE. 
	/// </summary>
    public class CONTENT
    {

        #region Members

        private int contentID;

        /// <summary>
        /// Holds the whole COURSE object, which stays null until assigned, so callers must check
        /// before reading its members.
        /// </summary>
        private COURSE course;

        /// <summary>
        /// Name and Description start as string.Empty, so an unset value reads as an empty string
        /// instead of null.
        /// </summary>
        private string name = string.Empty;

        private string description = string.Empty;

        private DateTime lastupdated;

        private int parentContentId;

        private int level;


        #endregion

        #region Public_Properties

        public int ContentID
        {
            get { return contentID; }
            set { contentID = value; }
        }

        public COURSE Course
        {
            get { return course; }
            set { course = value; }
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

        public int ParentContentId
        {
            get { return parentContentId; }
            set { parentContentId = value; }
        }

        public int Level
        {
            get { return level; }
            set { level = value; }
        }

        #endregion
    }
}
