/*
 * Associates a CONTENT item with a SUBJECT and stores a default weight and a requirement value for
 * that pairing.
 */
using System;

namespace Nature.Model
{
	public class SYSLLABUS
	{
        public SYSLLABUS()
        {

        }
        /// <summary>
        /// Content and Subject are object references that both start null until assigned.
        /// </summary>
        public CONTENT Content
		{
			get { return content;  }
			set { content = value; }
		}
		public SUBJECT Subject
		{
			get { return subject;  }
			set { subject = value; }
		}
		public float Defaultweight
		{
			get { return defaultweight;  }
			set { defaultweight = value; }
		}
		public float Requirement
		{
			get { return requirement;  }
			set { requirement = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}

		private CONTENT content ;
		private SUBJECT subject ;
		private float defaultweight ;
		private float requirement ;
		private DateTime lastupdated;
	}
}
