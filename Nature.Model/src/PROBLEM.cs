/*
 * Describes a single problem with its id, the id of its problem group, details and scripts text, a
 * code and audit fields, all as settable properties.
 */
using System;

namespace Nature.Model
{
	public class PROBLEM
	{
        public PROBLEM()
        {

        }
        public int Problemid
		{
			get { return problemid;  }
			set { problemid = value; }
		}
		/// <summary>
		/// Problemgroupid is a plain int with no link enforced, and it defaults to 0 until
		/// assigned.
		/// </summary>
		public int Problemgroupid
		{
			get { return problemgroupid;  }
			set { problemgroupid = value; }
		}
		public string Details
		{
			get { return details;  }
			set { details = value; }
		}
		public string Scripts
		{
			get { return scripts;  }
			set { scripts = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}
		public string ProblemCode
		{
			get { return problemCode;  }
			set { problemCode = value; }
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

		private int problemid ;
		private int problemgroupid ;
		private string details = string.Empty;
		private string scripts = string.Empty;
		private DateTime lastupdated;
		private string problemCode = string.Empty;
		private int createID ;
		/// <summary>
		/// Created is null until set, while Lastupdated reads as DateTime.MinValue, so the two need
		/// different checks to detect an unset value.
		/// </summary>
		private DateTime? created = null;
	}
}
