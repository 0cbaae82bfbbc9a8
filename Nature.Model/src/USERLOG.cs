/*
 * Carries one user action record between the data layer and its callers. Each property only reads
 * or writes its backing field, so nothing checks or links values such as UserID and Name.
 */
using System;

namespace Nature.Model
{
	/// <summary>
	/// One logged user action; Name and ChineseName come from the user's UserInfo row when read with it.
	/// </summary>
	public class USERLOG
	{
        public USERLOG()
        {

        }
		public int LogID
		{
			get { return logID;  }
			set { logID = value; }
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
		public string ChineseName
		{
			get { return chineseName;  }
			set { chineseName = value; }
		}
		public string Action
		{
			get { return action;  }
			set { action = value; }
		}
		public DateTime ActionTime
		{
			get { return actionTime;  }
			set { actionTime = value; }
		}
		public string Ip
		{
			get { return ip;  }
			set { ip = value; }
		}
		public string Description
		{
			get { return description;  }
			set { description = value; }
		}

		private int logID;
		private int userID;
		/// <summary>
		/// Every string starts empty rather than null, and ActionTime and the IDs start at
		/// DateTime.MinValue and 0 until a setter runs.
		/// </summary>
		private string name = string.Empty;
		private string chineseName = string.Empty;
		private string action = string.Empty;
		private DateTime actionTime;
		private string ip = string.Empty;
		private string description = string.Empty;
	}
}
