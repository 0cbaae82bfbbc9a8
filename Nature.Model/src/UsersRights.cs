/*
 * Links a user id to a right item id as a plain settable pair with no checks.
 */
namespace Nature.Model
{
	public class UsersRights
	{
        public UsersRights()
        {

        }
        public int UserID
		{
			get { return userID;  }
			set { userID = value; }
		}
		public int RightItemID
		{
			get { return rightItemID;  }
			set { rightItemID = value; }
		}

		private int userID ;
		private int rightItemID ;
	}
}
