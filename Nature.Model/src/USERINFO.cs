/*
 * Describes a user account with an id, names, a user code, two password strings, a permission
 * string, default subject and course ids, audit fields, and two extra ids for a problem and a
 * student user. Every value is stored as set, and the class does no hashing, lookup or validation.
 */
using System;

namespace Nature.Model
{
	public class USERINFO
	{
        public USERINFO()
        {

        }
        public int UserID
		{
			get { return userID;  }
			set { userID = value; }
		}
		public string Name
		{
			get { return name;  }
			set { name = value; }
		}
		public string UserCode
		{
			get { return userCode;  }
			set { userCode = value; }
		}
		/// <summary>
		/// Pwd and Password are separate fields, so writing one leaves the other unchanged.
		/// </summary>
		public string Pwd
		{
			get { return pwd;  }
			set { pwd = value; }
		}
		public string Password
		{
			get { return password;  }
			set { password = value; }
		}
		public string ChineseName
		{
			get { return chineseName;  }
			set { chineseName = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}
		public string PermissionString
		{
			get { return permissionString;  }
			set { permissionString = value; }
		}
		public int DefaultSubjectID
		{
			get { return defaultSubjectID;  }
			set { defaultSubjectID = value; }
		}
		public int DefaultCourseID
		{
			get { return defaultCourseID;  }
			set { defaultCourseID = value; }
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


        /// <summary>
        /// ProblemId and StudentUserId sit beside the account fields, but no relation to UserID is
        /// enforced here, and both default to 0.
        /// </summary>
        public int ProblemId
        {
            get { return _problemid; }
            set { _problemid = value; }
        }
        public int StudentUserId
        {
            get { return _studentuserid; }
            set { _studentuserid = value; }
        }
		private int userID;
		/// <summary>
		/// The field userName is not exposed by any property.
		/// </summary>
		private string userName = string.Empty;
		private string name = string.Empty;
		private string pwd = string.Empty;
		private string password = string.Empty;
		private string chineseName = string.Empty;
		/// <summary>
		/// lastupdated reads as DateTime.MinValue until set, while created starts null.
		/// </summary>
		private DateTime lastupdated;
		private string permissionString = string.Empty;
		private string userCode = string.Empty;
		private int defaultSubjectID ;
		private int defaultCourseID ;
		private int createID ;
		private DateTime? created = null;
        private int _problemid;
        private int _studentuserid;
	}
}
