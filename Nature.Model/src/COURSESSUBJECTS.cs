/*
 * Links a course id to a subject id with a last-update time. Lastupdated reads as
 * DateTime.MinValue until it is assigned, because it is not nullable.
 */
using System;

namespace Nature.Model
{
	public class COURSESSUBJECTS
	{
        public COURSESSUBJECTS()
        {

        }
        public int CourseID
		{
			get { return courseID;  }
			set { courseID = value; }
		}
		public int SubjectID
		{
			get { return subjectID;  }
			set { subjectID = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}

		private int courseID;
		private int subjectID;
		private DateTime lastupdated;
	}
}
