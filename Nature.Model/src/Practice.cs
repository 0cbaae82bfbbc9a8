/*
 * Describes one practice session by a user on a content item: a title, a start and optional end
 * time, a duration, completion and type codes, and counts of problems and of correct objective
 * answers.
 */
using System;

namespace Nature.Model
{
	public class Practice
	{
        public Practice()
        {

        }
        public int PracticeID
		{
			get { return practiceID;  }
			set { practiceID = value; }
		}
		public int UserID
		{
			get { return userID;  }
			set { userID = value; }
		}
		public int ContentID
		{
			get { return contentID;  }
			set { contentID = value; }
		}
		public string PracticeTitle
		{
			get { return practiceTitle;  }
			set { practiceTitle = value; }
		}
		public DateTime StartTime
		{
			get { return startTime;  }
			set { startTime = value; }
		}
		/// <summary>
		/// EndTime is nullable and starts null, while StartTime is a non-nullable DateTime that
		/// reads as DateTime.MinValue until set.
		/// </summary>
		public DateTime? EndTime
		{
			get { return endTime;  }
			set { endTime = value; }
		}
		/// <summary>
		/// During is stored on its own and is not computed from StartTime and EndTime.
		/// </summary>
		public int During
		{
			get { return during;  }
			set { during = value; }
		}
		public int Finished
		{
			get { return finished;  }
			set { finished = value; }
		}
		public int PracticeType
		{
			get { return practiceType;  }
			set { practiceType = value; }
		}
		public int TotalCount
		{
			get { return totalCount;  }
			set { totalCount = value; }
		}
		public int ObjectiveCount
		{
			get { return objectiveCount;  }
			set { objectiveCount = value; }
		}
		/// <summary>
		/// The counts are independent ints, and nothing keeps ObjectiveRightCount within
		/// ObjectiveCount or ObjectiveCount within TotalCount. A ratio such as 7 right out of 10
		/// objective must be computed by callers, who must also guard against an ObjectiveCount of
		/// 0.
		/// </summary>
		public int ObjectiveRightCount
		{
			get { return objectiveRightCount;  }
			set { objectiveRightCount = value; }
		}

		private int practiceID;
		private int userID;
		private int contentID;
		private string practiceTitle = string.Empty;
		private DateTime startTime;
		private DateTime?endTime ;
		private int during ;
		private int finished ;
		private int practiceType ;
		private int totalCount ;
		private int objectiveCount ;
		private int objectiveRightCount ;
	}
}
