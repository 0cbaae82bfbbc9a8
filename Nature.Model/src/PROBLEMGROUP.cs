/*
 * Holds a problem group's preamble, hierarchy text and scripts alongside an id and a last-update
 * time, as settable properties.
 */
using System;

namespace Nature.Model
{
	public class PROBLEMGROUP
	{
        public PROBLEMGROUP()
        {

        }
        public int Problemid
		{
			get { return problemid;  }
			set { problemid = value; }
		}
		public string Preamble
		{
			get { return preamble;  }
			set { preamble = value; }
		}
		public string Problemhierarchy
		{
			get { return problemhierarchy;  }
			set { problemhierarchy = value; }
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

		private int problemid ;
		/// <summary>
		/// Text fields start as string.Empty, so an unset Preamble, Problemhierarchy or Scripts
		/// reads as empty rather than null.
		/// </summary>
		private string preamble = string.Empty;
		private string problemhierarchy = string.Empty;
		private string scripts = string.Empty;
		private DateTime lastupdated;
	}
}
