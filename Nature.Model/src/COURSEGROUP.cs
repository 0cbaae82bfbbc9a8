/*
 * Links a group id to a course id. Neither value is checked against existing groups or courses.
 */
namespace Nature.Model
{
	public class COURSEGROUP
	{
        public COURSEGROUP()
        {

        }
        public int GroupID
		{
			get { return groupID;  }
			set { groupID = value; }
		}
		public int CourseID
		{
			get { return courseID;  }
			set { courseID = value; }
		}

		private int groupID;
		private int courseID;
	}
}
