/*
 * Links a user id to a problem id with a favourite id, an int point value, a description and a
 * last-update time.
 */
using System;

namespace Nature.Model
{
	public class USERPROBLEM
	{

        public USERPROBLEM()
        {

        }
        public int UserID
		{
			get { return userID;  }
			set { userID = value; }
		}
		public int ProblemID
		{
			get { return problemID;  }
			set { problemID = value; }
		}
		public int FavoriteID
		{
			get { return favoriteID;  }
			set { favoriteID = value; }
		}
		/// <summary>
		/// Point is an int with no range enforced, and it defaults to 0.
		/// </summary>
		public int Point
		{
			get { return point;  }
			set { point = value; }
		}
		public string Description
		{
			get { return description;  }
			set { description = value; }
		}
		public DateTime LastUpdated
		{
			get { return lastUpdated;  }
			set { lastUpdated = value; }
		}

		private int userID ;
		private int problemID ;
		private int favoriteID ;
		private int point ;
		private string description = string.Empty;
		private DateTime lastUpdated;
	}
}
