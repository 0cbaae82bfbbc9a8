/*
 * Holds one format definition's row values as get-and-set properties over private fields, with no
 * checks or logic.
 */
using System;

namespace Nature.Model
{
	/// <summary>
	/// A format definition that features refer to; Format is the pattern text.
	/// </summary>
	public class FEATUREFORMAT
	{
        public FEATUREFORMAT()
        {

        }
		public int FeatureformatID
		{
			get { return featureformatID;  }
			set { featureformatID = value; }
		}
		public string Name
		{
			get { return name;  }
			set { name = value; }
		}
		public string Format
		{
			get { return format;  }
			set { format = value; }
		}
		public string Description
		{
			get { return description;  }
			set { description = value; }
		}
		public DateTime Lastupdated
		{
			get { return lastupdated;  }
			set { lastupdated = value; }
		}

		private int featureformatID;
		/// <summary>
		/// The text fields start as empty strings rather than null, and Lastupdated starts as
		/// DateTime.MinValue until it is set.
		/// </summary>
		private string name = string.Empty;
		private string format = string.Empty;
		private string description = string.Empty;
		private DateTime lastupdated;
	}
}
