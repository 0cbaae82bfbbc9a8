/*
 * Describes a role with an int permission value, a permission string, a name, a description and
 * audit fields, all as settable properties.
 */
using System;

namespace Nature.Model
{
	public class ROLEADMIN
	{
        public ROLEADMIN()
        {

        }
        public int RoleID
		{
			get { return roleID;  }
			set { roleID = value; }
		}
		/// <summary>
		/// Permission and PermissionString are stored independently, so setting one does not update
		/// the other.
		/// </summary>
		public int Permission
		{
			get { return permission;  }
			set { permission = value; }
		}
		public string PermissionString
		{
			get { return permissionString;  }
			set { permissionString = value; }
		}
		public string RoleName
		{
			get { return roleName;  }
			set { roleName = value; }
		}
		public string Description
		{
			get { return description;  }
			set { description = value; }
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

		private int roleID;
		private int permission;
		private string permissionString = string.Empty;
		private string roleName = string.Empty;
		private string description = string.Empty;
		private int createID ;
		/// <summary>
		/// Created starts null until it is assigned.
		/// </summary>
		private DateTime? created = null;
	}
}
