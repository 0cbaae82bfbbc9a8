/*
 * Links a group id to a role id as a settable pair. Neither id is validated here.
 */
namespace Nature.Model
{
	public class GROUPROLE
	{
        public GROUPROLE()
        {

        }
        public int GroupID
		{
			get { return groupID;  }
			set { groupID = value; }
		}
		public int RoleID
		{
			get { return roleID;  }
			set { roleID = value; }
		}

		private int groupID;
		private int roleID;
	}
}
