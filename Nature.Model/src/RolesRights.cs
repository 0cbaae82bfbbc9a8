/*
 * Links a role id to a right item id as a plain settable pair with no checks.
 */
namespace Nature.Model
{
	public class RolesRights
	{
        public RolesRights()
        {

        }
        public int RoleID
		{
			get { return roleID;  }
			set { roleID = value; }
		}
		public int RightItemID
		{
			get { return rightItemID;  }
			set { rightItemID = value; }
		}

		private int roleID ;
		private int rightItemID ;
	}
}
