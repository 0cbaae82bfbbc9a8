/*
 * Holds one saved setting's row as plain properties with no checks: its own ID, the owning user's
 * ID, a name and the settings text.
 */
using System;

namespace Nature.Model
{
	/// <summary>
	/// A named text setting saved by a user.
	/// </summary>
	public class UserTextSetting
	{
        public UserTextSetting()
        {

        }
		public int Settingid
		{
			get { return settingid;  }
			set { settingid = value; }
		}
		public int Userid
		{
			get { return userid;  }
			set { userid = value; }
		}
		public string Name
		{
			get { return name;  }
			set { name = value; }
		}
		public string Settings
		{
			get { return settings;  }
			set { settings = value; }
		}

		private int settingid;
		private int userid;
		/// <summary>
		/// Name and Settings start empty, not null.
		/// </summary>
		private string name = string.Empty;
		private string settings = string.Empty;
	}
}
