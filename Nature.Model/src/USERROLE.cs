/*
 * Pairs a user ID with a role ID; both start at 0, and the properties only store what they are
 * given.
 */
using System;

namespace Nature.Model
{
	/// <summary>
	/// A user-to-role link table row.
	/// </summary>
	public class USERROLE
	{
        public USERROLE()
        {

        }
		public int UserID
		{
			get { return userID;  }
			set { userID = value; }
		}
		public int RoleID
		{
			get { return roleID;  }
			set { roleID = value; }
		}

		private int userID;
		private int roleID;
	}
}
