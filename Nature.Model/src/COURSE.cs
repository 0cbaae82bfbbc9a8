/*
 * Describes a course as mutable properties and defines value equality on its id and name, so code
 * that relies on Equals treats two separately built copies as the same course.
 */
using System;

namespace Nature.Model
{
	public class COURSE
	{
        public COURSE()
        {

        }
        /// <summary>
        /// Two courses are equal when CourseID and Name both match, using case-sensitive ordinal
        /// string comparison. Every other field is ignored, so CourseID 5 named "Math" equals
        /// another CourseID 5 "Math" with a different Description. A null or non-COURSE argument
        /// gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var course = obj as COURSE;
            if (course == null) return false;

            return (courseID == course.CourseID) && (name == course.Name);
        }
        public int CourseID
		{
			get { return courseID;  }
			set { courseID = value; }
		}
		public int KeySubjectID
		{
			get { return keySubjectID;  }
			set { keySubjectID = value; }
		}
		public int Subjectsensitive
		{
			get { return subjectsensitive;  }
			set { subjectsensitive = value; }
		}
		public int Multisubject
		{
			get { return multisubject;  }
			set { multisubject = value; }
		}
		public string Contenthieyarchy
		{
			get { return contentHierarchy;  }
			set { contentHierarchy = value; }
		}
		public string Name
		{
			get { return name;  }
			set { name = value; }
		}
		public string Description
		{
			get { return description;  }
			set { description = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}
		public string CourseCode
		{
			get { return courseCode;  }
			set { courseCode = value; }
		}
		public int CreateID
		{
			get { return createID;  }
			set { createID = value; }
		}
		public DateTime? Created
		{
			get { return created;  }
			set { created = value; }
		}

		private int courseID;
		private int keySubjectID;
		private int subjectsensitive;
		private int multisubject;
		/// <summary>
		/// Text fields start as string.Empty rather than null, while lastupdated reads as
		/// DateTime.MinValue and created as null until they are assigned.
		/// </summary>
		private string contentHierarchy = string.Empty;
		private string name = string.Empty;
		private string description = string.Empty;
		private DateTime lastupdated;
		private string courseCode = string.Empty;
		private int createID ;
		private DateTime? created = null;
	}
}
